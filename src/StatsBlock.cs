/*
 * Rebuilds a titled block of stats. The old items are destroyed and one StatItem is added per
 * label. Each value is formatted, and the items are laid out around the centre of the backing.
 * setModeIcon sets the mode sprite and toggles the "vs" visuals separately.
 */
using UnityEngine;

public class StatsBlock : MonoBehaviour
{
	[SerializeField]
	private StatItem statItemPrefab;
	[SerializeField]
	private UILabel blockTitle;
	[SerializeField]
	private global::UnityEngine.GameObject statsContainer;
	[SerializeField]
	private UISprite modeIconPrefab;
	[SerializeField]
	private UILabel vsLabel;
	[SerializeField]
	private UISprite vsSprite;
	[SerializeField]
	private global::UnityEngine.GameObject statsContainerBacking;

	public void setUp(string title, string[] labels, float[] vals)
	{
		blockTitle.text = title;
		// Children are removed from the last index down, so destroying one does not shift the
		// indices still to visit.
		for (int childIndex = statsContainer.gameObject.transform.childCount - 1; childIndex >= 0; childIndex--)
		{
			NGUITools.Destroy(statsContainer.gameObject.transform.GetChild(childIndex).gameObject);
		}
		float centerX = statsContainerBacking.transform.localScale.x / 2f;
		float firstWidth = 53;
		// vals is read at the same index as labels, so it must have at least as many entries.
		for (int i = 0; i < labels.Length; i++)
		{
			global::UnityEngine.GameObject statObject = NGUITools.AddChild(statsContainer, statItemPrefab.gameObject);
			statObject.transform.localScale = Vector3.one;
			StatItem statItem = (StatItem)statObject.GetComponent(typeof(StatItem));
			string label = labels[i];
			string valueText = vals[i].ToString();
			// A value with a fractional part is treated as a ratio, so 0.275 becomes "27.5%". The
			// "LONGEST HR" label then overrides this with a feet suffix.
			if (vals[i] % 1f != 0f)
			{
				valueText = (vals[i] * 100d).ToString("#.0") + "%";
			}
			if (label == "LONGEST HR")
			{
				valueText = vals[i].ToString() + "ft";
			}
			statItem.setUp(label, valueText);
			if (i == 0)
			{
				firstWidth = statItem.statsName.relativeSize.x;
				statItem.Reposition(centerX);
			}
			else if (i == 1)
			{
				// The second item goes left of the first, with a 50-unit gap between label edges.
				// With centerX 200, a first width of 60 and this width of 40, x = 200 − 30 − 50 −
				// 20 = 100.
				statItem.Reposition(centerX - firstWidth / 2f - 50f - statItem.statsName.relativeSize.x / 2f);
			}
			else
			{
				// Every item after the second uses this right-hand slot, so a fourth item lands at
				// the same x as the third.
				statItem.Reposition(centerX + firstWidth / 2f + 50f + statItem.statsName.relativeSize.x / 2f);
			}
		}
	}

	public void setModeIcon(string iconName, bool vsEnabled)
	{
		modeIconPrefab.spriteName = iconName;
		vsLabel.enabled = vsEnabled;
		vsSprite.enabled = vsEnabled;
	}
}
