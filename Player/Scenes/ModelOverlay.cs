// The player model overlay of the Master scene: the batter prefab it copies (content's model rig, dressed as a UI player,
// kept under an inactive holder) and the preview panel the model's camera renders into.
using UnityEngine;

public static partial class Scenes
{
	static partial void BuildPlayerModelOverlay()
	{
		PlayerModelOverlay overlay = new GameObject("PlayerModelOverlay").AddComponent<PlayerModelOverlay>();
		GameObject holder = Child(overlay.gameObject, "Prefabs");
		holder.SetActive(false);
		GameObject model = Child(holder, "UIPlayer");
		Set(PlayerModelRig(model), "m_UIPlayer", true);
		overlay.modelPrefab = model;
		overlay.preview = ModelPreview(overlay.gameObject, "ModelPreview");
	}

	/// <summary>A preview panel: its widget, the texture that shows the model camera's render texture, and that camera.</summary>
	private static PlayerModelPreview ModelPreview(GameObject parent, string path)
	{
		GameObject go = Child(parent, path);
		PlayerModelPreview preview = go.AddComponent<PlayerModelPreview>();
		Set(preview, "widget", go.AddComponent<UIWidget>());
		Set(preview, "texture", Child(go, "Texture").AddComponent<UITexture>());
		Set(preview, "centerContainer", Child(go, "Center").AddComponent<UIWidget>());
		Camera camera = Child(go, "ModelCamera").AddComponent<Camera>();
		camera.targetTexture = new RenderTexture(512, 512, 16);
		Set(preview, "textureSetter", camera.gameObject.AddComponent<RenderTextureSetter>());
		return preview;
	}
}
