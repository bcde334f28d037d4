/*
 * A drop-down panel with one scene instance, hidden in Awake. The tab toggles it, and Show also
 * opens the leaderboards even when no instance exists.
 */
using UnityEngine;

public class RightDropDown : MonoBehaviour
{
	private static RightDropDown instance;

	public static bool IsOpen { get { return instance != null && instance.panel.activeSelf; } }

	[SerializeField] private GameObject panel;
	[SerializeField] private DropDownHelp help;

	private void Awake()
	{
		instance = this;
		panel.SetActive(false);
	}

	public static void Show()
	{
		if (instance != null)
		{
			instance.panel.SetActive(true);
			// The help content is refreshed each time the panel opens.
			instance.help.OnShowHelp();
		}
		// Runs whether or not an instance exists.
		DropDownLeaderboards.Show();
	}

	public static void Hide()
	{
		if (instance != null)
			instance.panel.SetActive(false);
	}

	public void OnTabClicked()
	{
		if (IsOpen)
			Hide();
		else
			Show();
	}
}
