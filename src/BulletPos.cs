/*
 * Publishes targetTransform's position as the global shader vector _BulletPos every frame, on
 * inspector edits, on reset and from the UpdateNow context menu.
 */
using UnityEngine;

public class BulletPos : MonoBehaviour
{
	public Transform targetTransform;

	[ContextMenu("UpdateNow")]
	public void SetPos()
	{
		if (targetTransform != null)
		{
			Shader.SetGlobalVector("_BulletPos", targetTransform.position);
		}
	}

	private void OnValidate()
	{
		SetPos();
	}

	private void Reset()
	{
		SetPos();
	}

	private void Update()
	{
		SetPos();
	}
}
