/*
 * Moves its object along its own forward axis at forwardSpeed units per second.
 */
using UnityEngine;

public class ShootForward : MonoBehaviour
{
    [Header("Public Members")]
    public float forwardSpeed = 20;

    public void Update ()
    {
        transform.position += transform.forward * forwardSpeed * Time.deltaTime;
    }
}
