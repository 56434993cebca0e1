/*
 * Deactivates the animator's game object when it leaves the state this behaviour is attached to.
 */
using UnityEngine;

public class AnimationBehaviour : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.SetActive(false);
    }
}
