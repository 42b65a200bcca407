/*
 * Editor context-menu action that logs a less-than lambda applied to (12, 11) and then (11, 12),
 * printing False then True.
 */
using UnityEngine;
using System;
public class lambdaTest : MonoBehaviour {
	private static Func<int,int,bool> rt;

	[ContextMenu("EditorTest")]
	public void editorTest(){
		Func<int,int,bool> test = (x,y) => {return (x<y);};
		Debug.Log(test.Invoke(12,11));
		Debug.Log(test.Invoke(11,12));
	}
}
