/*
 * Tints a banner sprite by rarity using colours set in the inspector, and writes the uppercased
 * rarity name on its label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ShardData = ObjectPersistence.ShardData;

[Serializable]
public class RarityColor
{
	public Color color;
	public ShardData.RarityType rarity;
}

public class RarityBanner : MonoBehaviour
{
	[SerializeField]
	private List<RarityColor> colors;
	[SerializeField]
	private UILabel label;

	public void SetRarity(ShardData.RarityType rarity)
	{
		GetComponent<UISprite>().color = GetRarityColor(rarity);
		label.text = rarity.ToString().ToUpper();
	}

	/// <summary>
	/// Searches the list in order and returns the first colour whose rarity matches. A rarity with
	/// no entry gets white.
	/// </summary>
	private Color GetRarityColor(ShardData.RarityType rarity)
	{
		for (int i = 0; i < colors.Count; i++)
		{
			if (colors[i].rarity == rarity)
			{
				return colors[i].color;
			}
		}

		return Color.white;
	}
}
