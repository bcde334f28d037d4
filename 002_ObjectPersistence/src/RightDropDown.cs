using UnityEngine;

// The drop-down panel on the right of the front end (help and leaderboards), opened and closed from its tab.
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
			instance.help.OnShowHelp();
		}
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
