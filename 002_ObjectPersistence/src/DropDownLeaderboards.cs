using UnityEngine;

// The leaderboards panel of the right drop-down.
public class DropDownLeaderboards : MonoBehaviour
{
	private static DropDownLeaderboards instance;

	private void Awake()
	{
		instance = this;
	}

	public static void Show()
	{
		if (instance != null)
			instance.gameObject.SetActive(true);
	}

	public static void Hide()
	{
		if (instance != null)
			instance.gameObject.SetActive(false);
	}
}
