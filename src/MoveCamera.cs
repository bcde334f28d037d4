/*
 * Sets up the stadium camera for the current game mode. InitCameras finds the StadiumCamera, picks
 * the arcade or authentic settings and records the game pose. UpdateCameraValues then applies the
 * start pose, mirrored for the batter's side, toggles the mode containers and takes over the audio
 * listener. UpdateCamera switches to a numbered preset or falls back to the recorded game pose,
 * and does nothing before InitCameras has run. OnDisable hands the audio listener back.
 */
using System;
using UnityEngine;

public class MoveCamera : MonoBehaviour
{
	[Serializable]
	public class TweakableCamera
	{
		public Vector3 cameraPos;

		public Vector3 cameraRot;

		public float fieldOfView;
	}

	[Serializable]
	public class Tweakables
	{
		public Vector3 m_cameraPosGame;

		public Vector3 m_cameraRotGame;

		public float m_fieldOfViewGame;

		public Vector3 m_cameraPosStart;

		public Vector3 m_cameraRotStart;

		public float m_fieldOfViewStart;

		public MoveCamera.TweakableCamera[] tweakableCameras;
	}

	public MoveCamera.Tweakables tweakablesAuth;

	public MoveCamera.Tweakables tweakablesArcade;

	public GameObject m_arcadeContainer;

	public GameObject m_authenticContainer;

	private MoveCamera.Tweakables tweakables;

	private Vector3 m_cameraPos;

	private Vector3 m_cameraRot;

	private float m_fieldOfView;

	private StadiumCamera m_stadiumCamera;

	private PlayerDB m_playerDB;

	public float FieldOfView
	{
		get
		{
			return this.m_fieldOfView;
		}
	}

	public Vector3 CameraPos
	{
		get
		{
			return this.m_cameraPos;
		}
	}

	public Vector3 CameraRot
	{
		get
		{
			return this.m_cameraRot;
		}
	}

	public void InitCameras()
	{
		// Takes the first StadiumCamera found in the scene and initialises it before any pose is
		// applied.
		this.m_stadiumCamera = (UnityEngine.Object.FindObjectOfType(typeof(StadiumCamera)) as StadiumCamera);
		this.m_stadiumCamera.Init();
		eGameMode gameMode = GameMode.GetGameMode();
		if (gameMode == eGameMode.Arcade)
		{
			this.tweakables = this.tweakablesArcade;
		}
		else
		{
			this.tweakables = this.tweakablesAuth;
		}
		this.m_playerDB = DatabaseManager.PlayerDb;
		this.m_cameraPos = this.tweakables.m_cameraPosGame;
		this.m_cameraRot = this.tweakables.m_cameraRotGame;
		this.m_fieldOfView = this.tweakables.m_fieldOfViewGame;
		this.UpdateCameraValues();
	}

	private void UpdateCameraValues()
	{
		// A left-batting player gets the start pose as authored. Otherwise the position is
		// mirrored on x.
		if (DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed).ShouldBatLeft)
		{
			this.m_stadiumCamera.UpdateCameraPosition(this.tweakables.m_cameraPosStart);
			this.m_stadiumCamera.UpdateCameraRotation(this.tweakables.m_cameraRotStart);
		}
		else
		{
			Vector3 cameraPosStart = this.tweakables.m_cameraPosStart;
			// Only the x position is negated and the rotation is left as is. For example, x 2.5
			// becomes -2.5.
			cameraPosStart.x *= -1f;
			Vector3 cameraRotStart = this.tweakables.m_cameraRotStart;
			this.m_stadiumCamera.UpdateCameraPosition(cameraPosStart);
			this.m_stadiumCamera.UpdateCameraRotation(cameraRotStart);
		}
		this.m_stadiumCamera.UpdateCameraFieldOfView(this.tweakables.m_fieldOfViewStart);
		if (GameMode.GetGameMode() == eGameMode.Arcade)
		{
			this.m_stadiumCamera.DisablePitchersCage();
			this.m_arcadeContainer.SetActive(true);
			this.m_authenticContainer.SetActive(false);
		}
		else
		{
			this.m_stadiumCamera.EnablePitchersCage();
			this.m_arcadeContainer.SetActive(false);
			this.m_authenticContainer.SetActive(true);
		}
		// Paired with RevertListener in OnDisable.
		AudioListenerManager.OverrideListener(this.m_stadiumCamera.GetComponent<AudioListener>());
	}

	public void UpdateCamera(int cameraIndex)
	{
		if (this.m_stadiumCamera != null)
		{
			// Indexes are 1-based: 1 selects tweakableCameras[0]. Zero, negative or too large
			// values fall back to the game pose.
			if (cameraIndex - 1 >= 0 && cameraIndex - 1 < this.tweakables.tweakableCameras.Length)
			{
				MoveCamera.TweakableCamera tweakableCamera = this.tweakables.tweakableCameras[cameraIndex - 1];
				this.m_stadiumCamera.UpdateCameraPosition(tweakableCamera.cameraPos);
				this.m_stadiumCamera.UpdateCameraRotation(tweakableCamera.cameraRot);
				this.m_stadiumCamera.UpdateCameraFieldOfView(tweakableCamera.fieldOfView);
			}
			else
			{
				this.m_stadiumCamera.UpdateCameraPosition(this.m_cameraPos);
				this.m_stadiumCamera.UpdateCameraRotation(this.m_cameraRot);
				this.m_stadiumCamera.UpdateCameraFieldOfView(this.m_fieldOfView);
			}
		}
	}

	private void OnDisable()
	{
		AudioListenerManager.RevertListener();
	}
}
