/*
 * Loads stadium 2 after the Loader's content is complete and checks that the stadium's GameModes
 * child named for the current mode is active and the other is not.
 */
using ContentManagementSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class JoinTests : GameTestBase
{
	public JoinTests()
	{
		Load("Loader", () => CMS.Instance != null && CMS.Instance.IsComplete, 300);
	}

	public override void Dispose()
	{
		// Resets the game mode before the base cleanup, so it does not carry into later tests.
		GameMode.Reset();
		base.Dispose();
	}

	[Theory]
	[InlineData(eGameMode.Arcade, "Arcade", "Authentic")]
	[InlineData(eGameMode.HeadToHead, "Authentic", "Arcade")]
	public void ALoadedStadiumWakesThePiecesOfTheGamesMode(eGameMode mode, string woken, string asleep)
	{
		GameMode.SetGameMode(mode);
		DatabaseManager.StadiumDB.StartCoroutine(DatabaseManager.StadiumDB.LoadStadium(2));
		PlayerLoop.RunFor(2f);

		Transform modes = GameObject.Find("/stadiumRoot").transform.Find("GameModes");
		Assert.True(modes.Find(woken).gameObject.activeSelf);
		Assert.False(modes.Find(asleep).gameObject.activeSelf);
		Assert.True(SceneManager.GetSceneByName("Stadium_0002").isLoaded);
	}
}
