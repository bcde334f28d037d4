/*
 * Loading overlay that shows a stadium name, given directly or looked up by ID, and a download
 * progress value passed straight to an NGUI progress bar.
 */
using UnityEngine;

public class StadiumLoadingPanel : MonoBehaviour {

	[SerializeField] private UIProgressBar progressBar;
	[SerializeField] private UILabel stadiumName;

	public void SetStadiumName(string stadium) {
		stadiumName.text = stadium;
	}

	public void SetStadiumName(int stadiumId) {
		stadiumName.text = DatabaseManager.StadiumDB.GetStadiumNameFromID(stadiumId);
	}

	public void SetDownloadProgress(float progress) {
		progressBar.value = progress;
	}

	public void Show() {
		NGUITools.SetActive(gameObject, true);
	}

	public void Hide() {
		NGUITools.SetActive(gameObject, false);
	}
}
