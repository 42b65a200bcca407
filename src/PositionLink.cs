using UnityEngine;

public class PositionLink : MonoBehaviour
{
public Transform targetTransform;

    // Update is called once per frame
    void Update()
    {
        transform.position = targetTransform.position;
    }
}
