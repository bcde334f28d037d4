// The points of the new user's tutorial flow (Inventory.TutorialState) that other screens wait for.
public static class OnboardingFlowState
{
	public const Inventory.TutorialState ReadyForBattle = Inventory.TutorialState.FirstGame;
}
