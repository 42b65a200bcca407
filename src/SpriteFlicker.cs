/*
 * Toggles between two objects at a fixed interval, so that after each toggle exactly one of them
 * is active.
 */
using UnityEngine;




public class SpriteFlicker : MonoBehaviour
{
	public GameObject obj1;
	public GameObject obj2;

	public float flickerTime = 0.255f;

	public bool currentState = true;

	void Start()
	{
        // The first toggle comes after flickerTime, then one every flickerTime seconds; the string
        // must match the method name.
        InvokeRepeating("Invokable_Flicker", flickerTime, flickerTime);
    }

    void Invokable_Flicker()
	{
		currentState = !currentState;

	    obj1.gameObject.SetActive(currentState);
        obj2.gameObject.SetActive(!currentState);

    }

}
