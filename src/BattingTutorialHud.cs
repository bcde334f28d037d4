/*
 * Shows and hides a tutorial message label and three icon objects, all assigned in the inspector,
 * by toggling whether each is active. The timed message and the release icon hide themselves after
 * a delay through coroutines, so this component's GameObject has to stay active until each wait
 * ends.
 */
using System.Collections;
using UnityEngine;

public class BattingTutorialHud : MonoBehaviour
{
	[SerializeField] private UILabel m_message;
	[SerializeField] private GameObject m_pressIcon;
	[SerializeField] private GameObject m_arrowIcon;
	[SerializeField] private GameObject m_releaseIcon;

	public void ShowMessage(string message)
	{
		m_message.text = message;
		m_message.gameObject.SetActive(true);
	}

	public void HideMessage()
	{
		m_message.gameObject.SetActive(false);
	}

	/// <summary>
	/// This is a coroutine, so the caller has to run it with StartCoroutine; a plain call runs none
	/// of its body.
	/// </summary>
	public IEnumerator ShowMessageForSeconds(string message, float seconds)
	{
		ShowMessage(message);
		yield return new WaitForSeconds(seconds);
		HideMessage();
	}

	public void ShowPressIcon() { m_pressIcon.SetActive(true); }
	public void HidePressIcon() { m_pressIcon.SetActive(false); }
	public void ShowArrowIcon() { m_arrowIcon.SetActive(true); }
	public void HideArrowIcon() { m_arrowIcon.SetActive(false); }

	/// <summary>
	/// The icon hides one second later, and each call starts its own timer.
	/// </summary>
	public void ShowReleaseIcon()
	{
		m_releaseIcon.SetActive(true);
		StartCoroutine(HideAfter(m_releaseIcon, 1.0f));
	}

	private IEnumerator HideAfter(GameObject icon, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		icon.SetActive(false);
	}
}
