/*
 * Destroys the animated GameObject as soon as the state carrying this behaviour is entered.
 */
using UnityEngine;

public class ScoreDisappear : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Destroy(animator.gameObject);
    }
}
