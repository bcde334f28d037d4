/*
 * On the OnClick message, plays audioID through AudioController if enabled and audioID is not
 * empty.
 */
using UnityEngine;

public class UIAudioSFX : MonoBehaviour
{
	public string audioID = "UI_Click";

	private void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(audioID))
			AudioController.Play(audioID);
	}
}
