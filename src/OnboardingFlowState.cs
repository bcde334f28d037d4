/// <summary>
/// Names the tutorial state FirstGame as the one where play is ready.
/// </summary>
public static class OnboardingFlowState
{
	public const Inventory.TutorialState ReadyForBattle = Inventory.TutorialState.FirstGame;
}
