/*
 * Stretches this sprite horizontally to a quarter of the scene loader's target load percent each
 * frame.
 */
using UnityEngine;

public class LoadPercent : MonoBehaviour
{
	public LoadPercent ()
	{
	}

	private void Update ()
	{
		float barWidth = SceneLoader.Instance.targLoadPercent * 0.25f;
		base.GetComponent<SpriteRenderer> ().transform.localScale = new Vector3 (1f * barWidth, 1f, 1f);
	}
}
