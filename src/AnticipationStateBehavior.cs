using UnityEngine;

public class AnticipationStateBehavior : StateMachineBehaviour
{
	public string m_speedMultiplierParameter = "AnticSpeed";
	public float m_optimalSpeed = 3.3f;
	
	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Only clips shorter than 98% of m_optimalSpeed set the multiplier, e.g. 1.65 / 3.3 = 0.5.
		if (stateInfo.length < m_optimalSpeed*0.98)
		{
			animator.SetFloat(m_speedMultiplierParameter, stateInfo.length / m_optimalSpeed);
		}
	}
};
