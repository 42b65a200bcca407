/*
 * Animator state behaviour holding a PatrolPath reference; its OnStateEnter override does nothing.
 */
using UnityEngine;

public class SoldierLowerNotify : StateMachineBehaviour {

	public PatrolPath		myPatrolPath;

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{

	}
}
