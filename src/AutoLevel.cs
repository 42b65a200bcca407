using UnityEngine;

public class AutoLevel : MonoBehaviour
{

    // Use this for initialization
    public void Start()
    {
    }



}
