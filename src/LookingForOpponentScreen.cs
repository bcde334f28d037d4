/*
 * A screen whose transition overrides only call into ScreenBase, while OnAwake and OnShow are
 * overridden with empty bodies, so any base behavior of those two does not run.
 */
using CYVERA.Network;
using UnityEngine;

public class LookingForOpponentScreen : ScreenBase 
{
	#region Members
	#endregion

	#region Properties
	#endregion


	#region Methods
	public override void OnAwake()
	{

	}

	protected override void OnShow()
	{
	}
	
	public override void TransitionIn()
	{
		base.TransitionIn();
	}
	
	public override void TransitionInComplete()
	{
		base.TransitionInComplete();
	}

	public override void TransitionOut()
	{
		base.TransitionOut();
	}

	public override void TransitionOutComplete()
	{
		base.TransitionOutComplete();
	}
	#endregion
}
