/*
 * Scales a fill sprite's width to a clamped fraction of the bar sprite's width, which is read and
 * cached on first use.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {

	[SerializeField] private UISprite fill;
	float fillPercent;
	float maxWidth;

	float MaxWidth {
		get {
			if(maxWidth == 0)
				maxWidth = GetComponent<UISprite>().width;
			return maxWidth;
		}
	}

	public void SetFill(float perc) {
		perc = perc > 1f ? 1f : perc;
		perc = perc < 0f ? 0f : perc;
		fill.width = Mathf.RoundToInt(perc * MaxWidth);
	}
}
