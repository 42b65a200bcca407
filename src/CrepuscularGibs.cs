/*
 * Builds a fan of ray objects around this gib when gib mode starts. Each frame while the gib is
 * active, it turns the object toward the main camera and eases each ray's length toward the
 * distance a raycast along the ray's up axis hits, or toward maxLength when nothing is hit.
 * ActivateGibMode must run before Update has any rays to stretch, and RestoreObject destroys the
 * spawned copies. Explosion mode adds a short timed sequence of barrel explosion particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrepuscularGibs : GibBase {

    [Header("BillboardGib Public")]
    public GameObject sourceRay;
    /// <summary>
    /// This is a float, so the spawn loop's division gives fractional angles. A non-integer value
    /// such as 16.5 spawns 17 rays, because the loop runs while i &lt; numRays.
    /// </summary>
    public float numRays = 16;
    public float maxLength = 4;

    [Header("BillboardGib (Readonly)")]
    public List<GameObject> rays = new List<GameObject>();




    void Update() {

        if (myPhase == GibPhase.active) {
            transform.LookAt(Camera.main.transform.position);
            RaycastHit hit;
            foreach (GameObject ray in rays) {
                Ray r = new Ray(ray.transform.position, ray.transform.up);
                if (Physics.Raycast(r, out hit, maxLength)) {
                    float targVal = (hit.point - ray.transform.position).magnitude;

                    float currVal = ray.transform.localScale.y;
                    // This is an exponential ease in which each frame closes the gap by
                    // unscaledDeltaTime × 2. At 60 fps, a ray of length 1 aiming for 3 grows by
                    // about 0.067, and unscaled time keeps the easing independent of
                    // Time.timeScale.
                    currVal += (targVal - currVal) * Time.unscaledDeltaTime * 2;
                    ray.transform.localScale = new Vector3(1, currVal, 1);
                }
                else {
                    float currVal = ray.transform.localScale.y;
                    currVal += (maxLength - currVal) * Time.unscaledDeltaTime * 2;
                    ray.transform.localScale = new Vector3(1, currVal, 1);
                }
            }
        }

        if(myPhase == GibPhase.phase2) {
            // The scale is halved every frame while in phase2, so the object shrinks
            // geometrically: after 10 frames it is about 1/1024 of its size.
            transform.localScale *= 0.5f;
        }
    }

    public override void ActivateGibMode() {
        base.ActivateGibMode();
        rays = new List<GameObject>();
        // Scale is reset here, since halving in phase2 would otherwise leave the object shrunk.
        transform.localScale = Vector3.one;
        for(float i = 0; i < numRays; i++) {
            GameObject newRay = GameObject.Instantiate(sourceRay);
            // Each copy shares the template's parent and sits at its origin, so only the rotation
            // differs between rays.
            newRay.transform.parent = sourceRay.transform.parent;
            newRay.transform.localPosition = Vector3.zero;
            // Rays are spread evenly over 360 degrees around local Z; with 16 rays, ray i gets i ×
            // 22.5 degrees.
            newRay.transform.localEulerAngles = new Vector3(0, 0, (i / numRays) * 360);
            newRay.SetActive(true);
            rays.Add(newRay);
        }
    }

    public override void ActivateExplosionMode() {
        base.ActivateExplosionMode();
        StartCoroutine(MoreExplosions());
    }

    public IEnumerator MoreExplosions() {
        // The waits use real time, so the spacing holds under any time scale. The last burst is
        // scaled 2.8 times and spawns about 0.26 s after the call.
        yield return new WaitForSecondsRealtime(0.01f);
        ParticleManager.Instance.SpawnParticle(ExplosionGraphics.explosion_barrel_1, transform.position - Vector3.up * 0.5f );

        yield return new WaitForSecondsRealtime(0.01f);
        ParticleManager.Instance.SpawnParticle(ExplosionGraphics.explosion_barrel_2, transform.position - Vector3.up * 0.5f);

        yield return new WaitForSecondsRealtime(0.24f);
        ParticleManager.Instance.SpawnParticle(ExplosionGraphics.explosion_barrel_1, transform.position - Vector3.up * 0.5f).transform.localScale = Vector3.one * 2.8f;
    }

    public override void RestoreObject() {
        base.RestoreObject();
        // The loop walks backwards and skips entries already destroyed. DestroyImmediate removes
        // the rays at once rather than at the end of the frame.
        for(int i = rays.Count - 1; i >= 0; i--) {
            if(rays[i] != null)
                GameObject.DestroyImmediate(rays[i].gameObject);
        }
    }
}
