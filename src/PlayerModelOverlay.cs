/*
 * Acts as a static front for the single overlay in the scene, which Awake stores in instance;
 * every static member needs Awake to have run first. GetModel creates the player model from the
 * prefab on first use and parents it under the overlay. The other methods show or hide the model,
 * dress it and record a camera position name. They also toggle the preview panel and pass
 * animation speed through. ToString reports all of this state in one line.
 */
using System;
using ObjectPersistence;
using UnityEngine;

public class PlayerModelOverlay : MonoBehaviour
{
	public enum Position
	{
		LeftCloseup,
		LeftFirstPerson,
		RightFirstPerson
	}

	private static PlayerModelOverlay instance;

	public GameObject modelPrefab;
	public PlayerModelPreview preview;

	private PlayerModel model;
	private bool showing;
	private string cameraPosition = Position.LeftCloseup.ToString();
	private bool previewShowing = true;
	private float animationSpeed = 1f;

	/// <summary>
	/// Can be null until GetModel or one of the Show methods has created the model.
	/// </summary>
	public static PlayerModel PlayerModel { get { return instance.model; } }

	public static PlayerModelPreview ModelPreview { get { return instance.preview; } }

	private void Awake()
	{
		instance = this;
	}

	public static PlayerModel GetModel()
	{
		if (instance.model == null)
		{
			GameObject go = Instantiate(instance.modelPrefab);
			go.transform.SetParent(instance.transform, false);
			// A new model takes on the current shown state, so hiding before the model exists
			// still applies to it.
			go.SetActive(instance.showing);
			instance.model = go.GetComponent<PlayerModel>();
		}
		return instance.model;
	}

	/// <summary>Dresses the model as the active user's player.</summary>
	public static void UpdatePlayer()
	{
		GetModel().SetPlayer(DatabaseManager.ActiveUser.PlayerUsed);
	}

	/// <summary>Shows that player's model; onLoaded runs once the player's content is on it.</summary>
	public static void ShowPlayer(int playerId, Action onLoaded = null)
	{
		PlayerModel playerModel = GetModel();
		SetShowing(true);
		playerModel.SetPlayer(playerId);
		// Without a callback, the player is simply set and no load tracking happens.
		if (onLoaded == null)
			return;
		// If the content is already in place, the callback runs at once; otherwise it waits for
		// the model's load event.
		if (!playerModel.IsLoadingPlayer)
		{
			onLoaded();
			return;
		}
		// The delegate is declared first so the lambda can refer to itself and unsubscribe, which
		// means onLoaded runs once.
		Action<ObjectPersistence.Player> loaded = null;
		loaded = player =>
		{
			playerModel.CMSLoadCompleteCallback -= loaded;
			onLoaded();
		};
		playerModel.CMSLoadCompleteCallback += loaded;
	}

	public static void ShowCurrent(Position position)
	{
		ShowPlayer(DatabaseManager.ActiveUser.PlayerUsed);
		Show(position);
	}

	public static void Show(Position position)
	{
		GetModel();
		SetShowing(true);
		GoToPosition(position);
	}

	public static void Hide()
	{
		SetShowing(false);
	}

	public static void GoToPosition(Position position)
	{
		AnimateCameraPosition(position.ToString());
	}

	/// <summary>Moves the camera to one of its named spots (a close-up, the bat, the cleats).</summary>
	public static void AnimateCameraPosition(string positionName)
	{
		// Only the name is stored here, and ToString reads it back.
		instance.cameraPosition = positionName;
	}

	public static void MovePanelToPosition(PlayerModelPreview.PanelPosition position)
	{
		instance.preview.MoveToPosition(position);
	}

	public static void ShowPreviewTexture()
	{
		SetPreview(true);
		instance.preview.SetOpaque();
	}

	public static void HidePreviewTexture()
	{
		SetPreview(false);
	}

	public static void FadeInPreviewTexture()
	{
		// Fading in is the same as showing the preview at once, opaque.
		ShowPreviewTexture();
	}

	public static void FadeOutPreviewTexture()
	{
		// The panel is made transparent before it is deactivated.
		instance.preview.SetTranparent();
		SetPreview(false);
	}

	/// <summary>Back to the user's equipped bat, gloves and cleats after previewing others.</summary>
	public static void ResetEquipment()
	{
		if (instance.model != null)
			instance.model.ResetEquipment();
	}

	public static void ResetUniform()
	{
		if (instance.model != null)
			instance.model.ResetUniform();
	}

	public static void SetPantStyle(UniformData.PantStyle style)
	{
		DatabaseManager.ActiveUser.SetActivePantStyle(style);
		// The user list is saved before the uniform is reapplied from the user's data.
		DatabaseManager.UserDb.SaveList();
		ResetUniform();
	}

	public static void SetAnimationSpeed(float speed)
	{
		instance.animationSpeed = speed;
		if (instance.model != null)
			instance.model.SetAnimationSpeed(speed);
	}

	public static void DestroyModel()
	{
		if (instance.model != null)
			Destroy(instance.model.gameObject);
		// The reference is cleared even when no model exists, so the next GetModel builds a new
		// one.
		instance.model = null;
	}

	private static void SetShowing(bool show)
	{
		instance.showing = show;
		// While a player is loading, the model's active state is left alone and only the showing
		// flag is recorded.
		if (instance.model != null && !instance.model.IsLoadingPlayer)
			instance.model.gameObject.SetActive(show);
	}

	private static void SetPreview(bool show)
	{
		instance.previewShowing = show;
		instance.preview.gameObject.SetActive(show);
	}

	/// <summary>What the overlay shows: the player and what the model wears, the camera position and the preview panel.</summary>
	public override string ToString()
	{
		if (model == null || model.Player == null)
			return "no player";
		// Pants read as "Half" when any active renderer, searched among inactive children as well,
		// has a name containing PANTS_HALF; otherwise they read as "Full".
		return string.Format("{0} {1} ({2}{3}), {4}, {5}, {6}, uniform {7}, {8} pants, camera {9}, speed {10}, preview {11}",
			model.Player.Id, model.Player.Name, showing ? "shown" : "hidden", model.IsLoadingPlayer ? ", loading" : string.Empty,
			model.UsedBatName, model.UsedGlovesName, model.UsedCleatsName, model.currentUniform != null ? model.currentUniform.name : "none",
			Array.Exists(model.GetComponentsInChildren<Renderer>(true), r => r.gameObject.activeSelf && r.name.ToUpper().Contains("PANTS_HALF")) ? "Half" : "Full", cameraPosition, animationSpeed, previewShowing ? "shown" : "hidden");
	}
}
