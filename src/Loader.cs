/*
 * Draws a full-screen splash through OnGUI. After it has been drawn at least once, the next Update
 * starts loading the DeviceCheck scene asynchronously. The loadCalled flag ensures this happens
 * only once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
	public Texture splashTexture;

	private Rect screenRect;

	private bool splashDrawn;

	private bool loadCalled;

	private void Awake()
	{
		// The screen size is read once, so later resolution changes are not picked up.
		this.screenRect = new Rect(0f, 0f, (float)Screen.width, (float)Screen.height);
	}

	private void Update()
	{
		if (this.splashDrawn && !this.loadCalled)
		{
			this.loadCalled = true;
			SceneManager.LoadSceneAsync("DeviceCheck");
		}
	}

	private void OnGUI()
	{
		GUI.DrawTexture(this.screenRect, this.splashTexture, ScaleMode.ScaleAndCrop);
		this.splashDrawn = true;
	}
}
