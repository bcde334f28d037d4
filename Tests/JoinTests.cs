using System;
using System.IO;
using ContentManagementSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class JoinTests : IDisposable
{
	private readonly string dataPath = Path.Combine(Path.GetTempPath(), "hrd-join-tests-" + Guid.NewGuid().ToString("N"));
	private readonly string previousPath = Environment.GetEnvironmentVariable("HRD_DATA_PATH");

	public JoinTests()
	{
		Environment.SetEnvironmentVariable("HRD_DATA_PATH", dataPath);
		Scenes.Register();
		SceneManager.Build("Loader", LoadSceneMode.Single);
		for (int i = 0; i < 300 && !(CMS.Instance != null && CMS.Instance.IsComplete); i++)
			PlayerLoop.RunFrame();
	}

	public void Dispose()
	{
		GameMode.Reset();
		SceneManager.RegisterScene("JoinTestsEmpty", () => { });
		SceneManager.Build("JoinTestsEmpty", LoadSceneMode.Single);
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (root != null && root.parent == null) UnityEngine.Object.DestroyImmediate(root.gameObject);
		Environment.SetEnvironmentVariable("HRD_DATA_PATH", previousPath);
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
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
