/*
 * Fills the label with six barrel tags and turns one more into the exploded tag every timing
 * seconds, then plays a sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BarrelScroller : MonoBehaviour
{
    public UILabel targetLabel;
    public float timing = 0.44f;
    void Start()
    {
        StartCoroutine(DoABarrelRoll());
    }


    public IEnumerator DoABarrelRoll()
    {
        for (int i = 0; i < 6; i++)
        {
            string outString = string.Empty;

            for (int j = 0; j < 6; j++)
            {
                if (j != 0)
                {
                    outString += " ";
                }

                // On pass i the first i+1 barrels are exploded. For example, i = 2 gives three
                // exploded tags then three plain ones, and the last pass, i = 5, explodes all six.
                if (j <= i)
                {
                    outString += ":barrel_asplode:";
                }
                else
                {
                    outString += ":barrel:";
                }
            }

            targetLabel.text = outString;

            yield return new WaitForSeconds(timing);
        }

        SoundManager.Instance.PlaySound(SoundID.fancy2);
    }





}
