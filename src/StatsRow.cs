/*
 * One stats table row with a title, a value and optional units.
 */
using UnityEngine;

public class StatsRow : MonoBehaviour
{
	[SerializeField]
	private UILabel statsTitle;
	[SerializeField]
	private UILabel statsValue;
	[SerializeField]
	private UILabel statsValueUnits;

	public void setUp(string title, string val, bool isOddRow)
	{
		statsTitle.text = title;
		statsValue.text = val;
		if (isOddRow)
		{
			// Odd rows tint the first child UISprite gray for striping. Even rows leave its colour
			// unchanged.
			base.transform.GetComponentInChildren<UISprite>().color = Color.gray;
		}
	}

	public void setUnits(string units)
	{
		statsValueUnits.text = units;
		// The units label is shown only after units are set.
		statsValueUnits.gameObject.SetActive(value: true);
	}
}
