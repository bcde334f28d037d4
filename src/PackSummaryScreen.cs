/*
 * Builds the pack summary. For each card in the pack it adds a tile from the prefab that matches
 * the card's type, places the tiles in rows of five, centres the first row, and shows the screen.
 * HideSummary raises OnSummaryComplete after a 0.25 second wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ObjectPersistence;
using ShardType = ObjectPersistence.ShardData.ShardType;
using UnityEngine;

public class PackSummaryScreen : MonoBehaviour
{
	[SerializeField]
	private UIButton completeButton;
	[SerializeField]
	private GameObject cardContainer;

	[Header("Card Prefabs")]
	[SerializeField]
	private GameObject playerCardPrefab;
	[SerializeField]
	private GameObject equipmentCardPrefab;
	[SerializeField]
	private GameObject boostCardPrefab;
	[SerializeField]
	private GameObject currencyCardPrefab;

	public event Action OnSummaryComplete;

	public void ShowSummary(ShardCardPack cardPack)
	{
		List<GameObject> cardItems = new List<GameObject>();

		foreach (ShardCardData shardCard in cardPack.shardCards)
		{
			GameObject newCard = null;

			// Any type that is not Player, Boost, Coins or SeltaLor falls through to the equipment
			// prefab.
			if (shardCard.type == ShardData.ShardType.Player)
			{
				newCard = NGUITools.AddChild(cardContainer, playerCardPrefab);
				PackSummaryCardPlayer reveal = newCard.GetComponent<PackSummaryCardPlayer>();
				reveal.SetShardData(shardCard);
			}
			else if (shardCard.type == ShardType.Boost)
			{
				newCard = NGUITools.AddChild(cardContainer, boostCardPrefab);
			    PackSummaryCardBoost reveal = newCard.GetComponent<PackSummaryCardBoost>();
			    reveal.SetShardData(shardCard);
			}
			else if (shardCard.type == ShardType.Coins || shardCard.type == ShardType.SeltaLor)
			{
				newCard = NGUITools.AddChild(cardContainer, currencyCardPrefab);
				PackSummaryCardCurrency reveal = newCard.GetComponent<PackSummaryCardCurrency>();
				reveal.SetShardData(shardCard);
			}
			else
			{
				newCard = NGUITools.AddChild(cardContainer, equipmentCardPrefab);
				PackSummaryCardEquipment reveal = newCard.GetComponent<PackSummaryCardEquipment>();
				reveal.SetShardData(shardCard);
			}

			cardItems.Add(newCard);
		}

		// The first five tiles sit at y 0 and x i*95. After that, integer division picks the row.
		// For i=7 the tile goes to y -95 and x 190. For i=10 it goes to y -190 and x 0.
		int cardDisplayCount = cardItems.Count;
		int firstColCount = 5;
		float equalSpace = 95;
		float totalHorizontal = 0;

		for (int i = 0; i < cardDisplayCount; ++i)
		{
			Vector3 cardPosition = Vector3.zero;
			if (i < firstColCount)
			{
				cardPosition.x = i * equalSpace;
				// Only the first row sets the width. Five tiles give 380, so the container moves
				// left by 190. Three tiles give 190, so it moves by 95.
				totalHorizontal = Mathf.Max(cardPosition.x, totalHorizontal);
			}
			else
			{
				cardPosition.y = -equalSpace * ((i - firstColCount) / firstColCount + 1);
				cardPosition.x = (i % firstColCount) * equalSpace;
			}

			cardItems[i].transform.localPosition = cardPosition;
		}

		Vector3 containerPosition = cardContainer.transform.localPosition;
		// The offset is subtracted from the container's current position, not from a fixed origin.
		containerPosition.x -= totalHorizontal / 2f;
		cardContainer.transform.localPosition = containerPosition;

		NGUITools.SetActive(gameObject, true);
		NGUITools.SetActive(completeButton.gameObject, true);
	}

	/// <summary>
	/// Uses the same type-to-prefab mapping as ShowSummary.
	/// </summary>
	private GameObject GetCardPrefabByType(ShardData.ShardType shardType)
	{
		if (shardType == ShardData.ShardType.Player)
		{
			return playerCardPrefab;
		}
		else if (shardType == ShardType.Boost)
		{
			return boostCardPrefab;
		}
		else if (shardType == ShardType.Coins || shardType == ShardType.SeltaLor)
		{
			return currencyCardPrefab;
		}
		else
			return equipmentCardPrefab;
	}

	public void HideSummary()
	{
		Debug.Log("HideSummary");
		StartCoroutine(Complete());
	}

	/// <summary>
	/// Waits 0.25 seconds before telling listeners the summary is done.
	/// </summary>
	private IEnumerator Complete()
	{
		yield return new WaitForSeconds(0.25f);
		if (OnSummaryComplete != null)
		{
			OnSummaryComplete();
		}
	}
}
