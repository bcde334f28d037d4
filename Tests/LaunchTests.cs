/*
 * Checks the Loader's first two frames and the rotating mesh components without GameTestBase, and
 * the assembly attribute turns off parallel runs for every test class.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests
{
	[Fact]
	public void SplashAsksForDeviceCheckAfterItsFirstDrawnFrame()
	{
		Scenes.Register();
		var logs = new List<string>();
		Application.LogCallback listen = (text, stack, type) => logs.Add(text);
		Application.logMessageReceived += listen;
		try
		{
			SceneManager.Build("Loader", LoadSceneMode.Single);
			PlayerLoop.RunFrame();
			Assert.Contains(GUI.Drawn, d => d.StartsWith("texture 'splashTexture'"));
			Assert.DoesNotContain(logs, l => l.Contains("'DeviceCheck'"));
			// The splash draws on the first frame, and the device check is requested only on the
			// second.
			PlayerLoop.RunFrame();
			Assert.Contains(logs, l => l.Contains("'DeviceCheck'"));
		}
		finally { Application.logMessageReceived -= listen; }
	}

	[Fact]
	public void RotatingMeshesTurnAboutZAtTheirRatePerSecondOfGameTime()
	{
		var slow = new GameObject("slow").AddComponent<RotateMeshZ2>();
		var fast = new GameObject("fast").AddComponent<RotateMeshZ20>();
		PlayerLoop.RunFor(3f);
		// After 3 seconds, a rate of 0.001 gives 0.003 about Z and a rate of 0.1 gives 0.3, with x
		// left at 0.
		Assert.Equal(0.001f * 3f, slow.transform.eulerAngles.z, 4);
		Assert.Equal(0.1f * 3f, fast.transform.eulerAngles.z, 3);
		Assert.Equal(0f, fast.transform.eulerAngles.x, 3);
	}
}
