/*
 * Every two seconds, restarts the "change_weapon" state on the attached Animator and then starts a
 * two-second crossfade into that same state.
 */
using UnityEngine;

public class AnimationTest : MonoBehaviour
    {
    public float lastAnimationTime = 0;

    void Start()
        {

        }

    // Update is called once per frame
    void Update()
        {
        if (Time.time > lastAnimationTime + 2)
            {
            GetComponent<Animator>().Play("change_weapon");
            GetComponent<Animator>().CrossFadeInFixedTime("change_weapon", 2f);
            lastAnimationTime = Time.time;
            }
        }
    }
