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

	public void Reposition(float xpos)
	{
		Vector3 localPosition = statsName.gameObject.transform.localPosition;
		Vector3 localPosition2 = statsValue.gameObject.transform.localPosition;
		localPosition.x = xpos;
		localPosition2.x = xpos;
		statsName.gameObject.transform.localPosition = localPosition;
		statsValue.gameObject.transform.localPosition = localPosition2;
	}
}
