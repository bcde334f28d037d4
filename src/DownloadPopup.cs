/*
 * Popup that shows a download's text, its progress as a bar and a percentage, and an optional
 * slow-connection warning. Close destroys the whole popup object.
 */
using UnityEngine;

public class DownloadPopup : MonoBehaviour
{
	public UILabel textLabel;
	public UILabel progressLabel;
	public UILabel slowWarningLabel;
	public UIProgressBar progressBar;
	public string slowWarningText = "Your connection seems slow. Please wait...";

	private float progress;

	public string Text { get { return textLabel.text; } set { textLabel.text = value; } }

	public float Progress
	{
		get { return progress; }
		set
		{
			// Clamped to 0..1 before use. For example, 0.456 sets the bar to 0.456 and the label
			// to "46%", and 1.3 becomes 1 and "100%".
			progress = Mathf.Clamp01(value);
			progressBar.value = progress;
			progressLabel.text = Mathf.RoundToInt(progress * 100f) + "%";
		}
	}

	public void ShowSlowWarning(string text)
	{
		// A null or empty argument falls back to the default slowWarningText.
		slowWarningLabel.text = string.IsNullOrEmpty(text) ? slowWarningText : text;
		slowWarningLabel.gameObject.SetActive(true);
	}

	public void HideSlowWarning()
	{
		slowWarningLabel.gameObject.SetActive(false);
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
