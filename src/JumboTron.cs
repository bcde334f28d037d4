/*
 * Drives a stadium big screen: two cameras render into a render texture that is shown on a mesh.
 * The second camera tracks a follow object and slowly narrows its view.
 */
using UnityEngine;

public class JumboTron : MonoBehaviour
{
	public MeshRenderer jumboTronVideo;

	public Camera jumboTronCamera1;

	public Camera jumboTronCamera2;

	public GameObject cameraFollowObject;

	public Material renderTextureMaterial;

	public Material renderTextureMaterialAndroid;

	public RenderTexture renderTexture;

	public RenderTexture renderTextureAndroid;

	private void Awake()
	{
		// When active, the Android material and texture are assigned whatever the platform.
		if (base.gameObject.activeSelf)
		{
			this.jumboTronVideo.material = this.renderTextureMaterialAndroid;
			this.jumboTronCamera1.targetTexture = this.renderTextureAndroid;
			this.jumboTronCamera2.targetTexture = this.renderTextureAndroid;
		}
		this.jumboTronCamera1.renderingPath = RenderingPath.UsePlayerSettings;
		this.jumboTronCamera2.renderingPath = RenderingPath.UsePlayerSettings;
	}

	private void Update()
	{
		if (this.jumboTronCamera2.gameObject.activeSelf && this.cameraFollowObject != null)
		{
			this.jumboTronCamera2.transform.LookAt(this.cameraFollowObject.transform);
			// Narrows by 0.001 degrees per frame, so the zoom speed depends on frame rate.
			// ResetHitCameraFieldOfView sets it back to 40.
			this.jumboTronCamera2.fieldOfView -= 0.001f;
		}
	}

	public void ResetHitCameraFieldOfView()
	{
		this.jumboTronCamera2.fieldOfView = 40f;
	}
}
