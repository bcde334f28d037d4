/*
 * Fills a uniform card: the preview shows the uniform, the label its short name, and the banner
 * its rarity.
 */
using UnityEngine;

using ObjectPersistence;

public class JerseyItemCard : MonoBehaviour
{
	[SerializeField]
	private JerseyPreview preview;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private RarityBanner rarityBanner;

	public void SetJerseyData(UniformData uniform)
	{
		preview.ShowUniform(uniform);
		nameLabel.text = uniform.ShortName;
		rarityBanner.SetRarity(uniform.rarity);
	}
}
