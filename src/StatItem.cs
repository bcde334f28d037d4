/*
 * A name and value label pair for one stat, with setters for the text and the horizontal position.
 */
using UnityEngine;

public class StatItem : MonoBehaviour
{
	public UILabel statsName;
	public UILabel statsValue;

	public void setUp(string val)
	{
		statsValue.text = val;
	}

	public void setUp(string name, string val)
	{
		statsName.text = name;
		statsValue.text = val;
	}

	/// <summary>
	/// Only x changes, so both labels line up on xpos and keep their own y and z.
	/// </summary>
	public void Reposition(float xpos)
	{
		Vector3 namePosition = statsName.gameObject.transform.localPosition;
		Vector3 valuePosition = statsValue.gameObject.transform.localPosition;
		namePosition.x = xpos;
		valuePosition.x = xpos;
		statsName.gameObject.transform.localPosition = namePosition;
		statsValue.gameObject.transform.localPosition = valuePosition;
	}
}
