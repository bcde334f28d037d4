/*
 * Fills a pack detail popup from a market pack and its pack data, then shows it. ShowPack stores
 * both objects, which ClickOddsLink and ClickPurchaseButton later read, so it must run before
 * either. Purchase clicks are passed on through OnPurchaseClick with the stored pack. The odds
 * table is hidden on each ShowPack, opened by ClickOddsLink and closed by CloseOdds.
 */
using System;
using UnityEngine;

public class PackDetailPopup : MonoBehaviour
{
	[SerializeField]
	private CardPack cardPack;

	[SerializeField]
	private UILabel packTitleLabel;

	[SerializeField]
	private UILabel priceLabel;

	[SerializeField]
	private SaleBlock saleBlock;

	[Header("Card Counts")]
	[SerializeField]
	private GameObject cardTotalsWidget;

	[SerializeField]
	private GameObject coinTotalWidget;

	[SerializeField]
	private UITable guaranteedDescriptionTable;

	[SerializeField]
	private UITable cardTotalsTable;

	[SerializeField]
	private UILabel totalCardLabel;

	[SerializeField]
	private UILabel totalCoinLabel;

	[SerializeField]
	private GameObject totalRareIcon;

	[SerializeField]
	private UILabel totalRareLabel;

	[SerializeField]
	private GameObject totalEpicIcon;

	[SerializeField]
	private UILabel totalEpicLabel;

	[SerializeField]
	private GameObject totalLegendaryIcon;

	[SerializeField]
	private UILabel totalLegendaryLabel;

	[SerializeField]
	private GameObject totalClassicIcon;

	[SerializeField]
	private UILabel totalClassicLabel;

	[Header("Description")]
	[SerializeField]
	private GameObject descriptionWidget;

	[SerializeField]
	private UILabel descriptionLabel;

	[Header("Odds")]
	[SerializeField]
	private GameObject oddsLink;

	[SerializeField]
	private PackOddsTable oddsTable;

	/// <summary>
	/// Set by ShowPack; until then ClickPurchaseButton does nothing.
	/// </summary>
	private ObjectPersistence.MarketPack displayedPack;

	private ObjectPersistence.PackData displayedPackData;

	/// <summary>
	/// Multiplier format; for example, a count of 3 shows as "x3".
	/// </summary>
	private static readonly string X_FORMAT = "x{0}";

	public event Action<ObjectPersistence.MarketPack> OnPurchaseClick;

	public void ShowPack(ObjectPersistence.MarketPack marketPack, ObjectPersistence.PackData packData)
	{
		displayedPack = marketPack;
		displayedPackData = packData;
		cardPack.SetPackData(packData);
		packTitleLabel.text = packData.PackName;
		totalCardLabel.text = string.Format(X_FORMAT, packData.totalNumber);
		totalCoinLabel.text = packData.CoinRange();
		// The coin widget is hidden only when CoinRange returns exactly "0".
		NGUITools.SetActive(coinTotalWidget, totalCoinLabel.text != "0");
		
		int rareCount = packData.GuaranteedCount(ObjectPersistence.ShardData.RarityType.Rare);
		int epicCount = packData.GuaranteedCount(ObjectPersistence.ShardData.RarityType.Epic);
		int legendCount = packData.GuaranteedCount(ObjectPersistence.ShardData.RarityType.Legend);
		int classicCount = packData.GuaranteedCount(ObjectPersistence.ShardData.RarityType.Classic);
		
		// The totals block shows when at least one rarity has a guarantee, and each icon is then
		// toggled on its own. For example, rare 2 and the rest 0 shows only the rare icon, with
		// "x2". Labels for zero counts are still written as "x0".
		if (rareCount > 0 || epicCount > 0 || legendCount > 0 || classicCount > 0)
		{
			NGUITools.SetActive(cardTotalsWidget, true);
			NGUITools.SetActive(totalRareIcon.gameObject, rareCount > 0);
			NGUITools.SetActive(totalEpicIcon.gameObject, epicCount > 0);
			NGUITools.SetActive(totalLegendaryIcon.gameObject, legendCount > 0);
			NGUITools.SetActive(totalClassicIcon.gameObject, classicCount > 0);
			totalRareLabel.text = string.Format(X_FORMAT, rareCount);
			totalEpicLabel.text = string.Format(X_FORMAT, epicCount);
			totalLegendaryLabel.text = string.Format(X_FORMAT, legendCount);
			totalClassicLabel.text = string.Format(X_FORMAT, classicCount);
			// Asks the table to lay out its rows again, since icon visibility may have changed.
			cardTotalsTable.repositionNow = true;
		}
		else
		{
			NGUITools.SetActive(cardTotalsWidget, false);
		}
		
		if (!string.IsNullOrEmpty(marketPack.Description))
		{
			NGUITools.SetActive(descriptionWidget, true);
			descriptionLabel.text = marketPack.Description;
		}
		else
		{
			NGUITools.SetActive(descriptionWidget, false);
		}
		// Runs after the totals and description widgets are toggled, so the layout reflects which
		// of them are active.
		guaranteedDescriptionTable.Reposition();
		// "N0" adds group separators and drops decimals; for example, 12500 becomes "12,500" under
		// an English culture.
		priceLabel.text = marketPack.PurchasePrice().ToString("N0");
		
		// A sale takes precedence over a limited-time offer; when neither applies, the sale block
		// is hidden.
		if (marketPack.IsOnSale())
		{
			saleBlock.ShowSaleData(marketPack.Sale.TimeRemaining, "ON SALE!");
		}
		else if (marketPack.IsLTO)
		{
			saleBlock.ShowSaleData(marketPack.LTOTimeRemaining, "Limited Time Only!");
		}
		else
		{
			saleBlock.Hide();
		}
		// Shows the popup and resets the odds table and link to hidden, so odds from a previous
		// pack do not stay open.
		NGUITools.SetActive(base.gameObject, true);
		NGUITools.SetActive(oddsTable.gameObject, false);
		NGUITools.SetActive(oddsLink, false);
		NGUITools.SetActive(oddsLink, false);
	}

	public void CloseOdds()
	{
		NGUITools.SetActive(oddsTable.gameObject, false);
	}

	/// <summary>
	/// Rebuilds the rows from the pack data stored by the latest ShowPack before showing the table.
	/// </summary>
	public void ClickOddsLink()
	{
		oddsTable.ShowOdds(displayedPackData);
		NGUITools.SetActive(oddsTable.gameObject, true);
	}

	public void ClickPurchaseButton()
	{
		if (displayedPack != null)
		{
			this.OnPurchaseClick(displayedPack);
		}
	}

	/// <summary>
	/// Only deactivates the popup; the stored pack and data are kept.
	/// </summary>
	public void Hide()
	{
		NGUITools.SetActive(base.gameObject, false);
	}
}
