using UnityEngine;

/// <summary>
/// TextureFlipper subclass that refreshes the NGUI panel when the texture changes
/// </summary>
public class NGUITextureFlipper : TextureFlipper {

	private Texture currentTexture;

	protected override void Update () {

		base.Update();

		// The cached reference limits the panel refresh to frames where base.Update actually
		// changed the texture, not every frame.
		if (material.mainTexture != currentTexture) {
			currentTexture = material.mainTexture;
			// refresh panel
			GetComponent<UIWidget>().panel.Refresh();
		}

	}

}
