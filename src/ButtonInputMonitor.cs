/*
 * Lazily created singleton that exposes the GameObject of the NGUI button currently being handled,
 * or null when there is none.
 */
using UnityEngine;

public class ButtonInputMonitor : MonoBehaviour
{
	private static ButtonInputMonitor instance;

	public static ButtonInputMonitor Instance
	{
		get
		{
			if (instance == null)
				instance = new GameObject("ButtonInputMonitor").AddComponent<ButtonInputMonitor>();
			return instance;
		}
	}

	public GameObject CurrentButton { get { return UIButton.current != null ? UIButton.current.gameObject : null; } }

	private void Awake()
	{
		// Awake records this component as the instance, so a copy placed in the scene replaces a
		// lazily created one.
		instance = this;
	}
}
