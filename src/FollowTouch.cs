/*
 * While a touch is held, moves this object each frame to the pointer position mapped through the
 * UI camera.
 */
using UnityEngine;

public class FollowTouch : MonoBehaviour
{
	private Camera uICamera;

	private Hud hud;

	private Vector3 pos;

	private void Awake()
	{
		uICamera = BallBase.Instance.UICameraReference.GetUICamera();
		hud = ScreenManager.GetLoadedScreen<Hud>("Hud");
	}

	private void Update()
	{
		if (TouchManager.Instance.Touching)
		{
			pos = uICamera.ScreenToWorldPoint(Input.mousePosition);
			base.transform.position = pos;
		}
	}
}
