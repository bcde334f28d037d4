/*
 * Holds settings for one player shadow and sets up its render texture camera. In the editor
 * outside play mode, the target name becomes ShadowTestPlayer.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlayerShadow : MonoBehaviour {
	public Camera renderTextureCamera;
	public GameObject shadowPlaneContainer;
	public bool autoLookAtPlayer;
	public bool autoRotateShadow;
	public bool autoScaleShadow;
	public Vector3 lookAtOffset;
	public Vector3 shadowPlaneScaleOffset;
	string playerObjectName = "Player";

	void Start()
	{
		if(Application.isEditor && !Application.isPlaying)
			playerObjectName = "ShadowTestPlayer";

		// Start overwrites any Inspector value for lookAtOffset.
		lookAtOffset = new Vector3(0, -.2f, 0);
		renderTextureCamera.targetTexture.format = RenderTextureFormat.ARGB32;
	}

	bool CheckRenderTextureFormat(RenderTextureFormat renderTextureFormat)
	{
		return SystemInfo.SupportsRenderTextureFormat(renderTextureFormat) ? true : false;
	}
}
