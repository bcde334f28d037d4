/*
 * Copies the source label's text into this object's UILabel once at Start. Later changes to the
 * source are not mirrored.
 */
using UnityEngine;

public class MatchNumberNGUI : MonoBehaviour
{
	[SerializeField]
	private UILabel SourceLabel;

	private UILabel HiLiteLabel;

	private void Start()
	{
		this.HiLiteLabel = base.GetComponent<UILabel>();
		this.HiLiteLabel.text = this.SourceLabel.text;
	}
}
