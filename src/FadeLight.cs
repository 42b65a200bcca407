/*
 * Fades a light's intensity toward zero each frame using unscaled time, so pausing time does not
 * stop it.
 */
using UnityEngine;

public class FadeLight : MonoBehaviour
{
    [Header("Public Members")]
    public Light myLight;

    public void Update()
    {
        float decayTime = 2.0f;
        myLight.intensity += (0.0f - myLight.intensity) * Time.unscaledDeltaTime * decayTime;
    }
}
