/*
 * Shows the detail view for one stadium: its name, preview texture, a trimmed description and year
 * logo. It also shows either a play button, or a purchase button with price and sale banner,
 * depending on whether the active user owns it. ClickPurchase refreshes the IAP list, finds the
 * stadium's item and starts a purchase. On success, UnlockStadium re-runs ShowStadium, loads the
 * stadium asset bundle when the CMS is in use, and raises OnStadiumPurchased. ShowStadium must run
 * first, because the purchase path reads the stadium it stored.
 */
using System;
using ObjectPersistence;
using UnityEngine;

public class StadiumPreview : MonoBehaviour
{
	[SerializeField] UILabel stadiumNameLabel;
	[SerializeField] UILabel stadiumDescriptionLabel;
	[SerializeField] UITexture stadiumPreview;
	[SerializeField] SaleBlock saleBlock;
	[SerializeField] UISprite asgLogo;
	
	[Header("Buttons")]
	[SerializeField] UIButton playButton;
	[SerializeField] UIButton purchaseButton;
	[SerializeField] UILabel purchaseLabel;

	private const string PURCHASE_STADIUM_TEMPLATE = "PURCHASE FOR {0}";
	
	StadiumDBData stadium;
	
	public event Action<StadiumDBData> OnStadiumPurchased;

	public void ShowStadium(StadiumDBData stadiumData)
	{
		stadium = stadiumData;

		stadiumNameLabel.text = stadium.Name.ToUpper();

		Texture2D tex = ContentManagementSystem.CMS_Stadium.GetStadiumTexture(stadium.Id, "full");
		if( tex != null )
		{
			stadiumPreview.mainTexture = tex;
		}
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder();		
		// Tabs are removed, the text is split on newlines, and blank lines are dropped. Each
		// remaining line is cut to start at its first hyphen, so "Capacity - 40,000" becomes "-
		// 40,000", while a line with no hyphen is kept whole.
		string desc = stadiumData.Desc.Replace("\t", string.Empty);

		string[] descriptionLines = desc.Split( new[] { "\n" }, StringSplitOptions.None );

		foreach( string line in descriptionLines )
		{
			if( string.IsNullOrEmpty(line) )
			{
				continue;
			}

			int index = line.IndexOf( "-" );			
			sb.AppendFormat( "\n{0}", index < 0 ? line : line.Substring(index));
		}

		// Every appended line starts with a newline, so Substring(1) drops the leading one; an
		// empty builder gives an empty label.
		stadiumDescriptionLabel.text = sb.Length > 0 ? sb.ToString().Substring(1) : string.Empty;

		bool purchased = DatabaseManager.ActiveUser.OwnsStadium(stadium.Id);

		if( !purchased )
		{
			StadiumItem stadiumItem = DatabaseManager.IAPManager.StadiumIAPs.StadiumItems.Find(si => si.StadiumID == stadium.Id);
			// A missing item and an item with no display price both fall back to the fixed "$4.99"
			// price.
			if( stadiumItem != null && stadiumItem.DisplayPrice != null )
			{
				if( stadiumItem.DisplayPrice != null )
				{
					purchaseLabel.text = string.Format( PURCHASE_STADIUM_TEMPLATE, stadiumItem.DisplayPrice);
				}
			}
			else
			{
				purchaseLabel.text = string.Format( PURCHASE_STADIUM_TEMPLATE, "$4.99");
			}
		}

		NGUITools.SetActive(playButton.gameObject, purchased);
		NGUITools.SetActive(purchaseButton.gameObject, !purchased);

		if( !purchased && stadium.LTOActive == true )
		{
			saleBlock.ShowSaleData( stadium.LTOTimeRemaining, "ON SALE!");
		}
		else
		{
			saleBlock.Hide();
		}
		
		SetASGLogo( Utilities.GetYearForStadium(stadium.Id), purchased );
		NGUITools.SetActive( gameObject, true );
	}
	
	void SetASGLogo( int year, bool owned )
	{
		string logoName = string.Format("ASGLogo{0}", year);
		if( asgLogo.atlas.GetSprite(logoName) != null ) 
		{
			asgLogo.spriteName = logoName;
		} 
		else 
		{
			asgLogo.spriteName = "ASGLogoGeneric";
		}
	}

	public void ClickPurchase()
	{
		// Runs once GetIAPs finishes; a failed refresh or a stadium with no matching IAP item ends
		// without starting a purchase.
		DatabaseManager.IAPManager.GetIAPs(
			delegate(bool success)
			{
				if( success == false ) 
				{
					return;  
				}

				ObjectPersistence.StadiumItem stadiumIAP = DatabaseManager.IAPManager.StadiumIAPs.StadiumItems.Find(si => si.StadiumID == stadium.Id);
				if( stadiumIAP == null ) 
				{
					return;
				}

				DatabaseManager.IAPManager.TriggerPurchaseIAP(stadiumIAP, UnlockStadium);
			}, true, false);
	}

	void UnlockStadium(bool success)
	{
		if( success == false )
		{ 
			return;
		}

		// Re-reads ownership from the active user, so the buttons and sale banner reflect whatever
		// OwnsStadium now reports.
		ShowStadium(stadium);
		
		if( ContentManagementSystem.CMS.Instance.UseCMS == true )
		{
			ContentManagementSystem.CMS.Instance.LoadStadiumAssetBundle( stadium.Id );
		}

		if( success == true && OnStadiumPurchased != null )
		{
			OnStadiumPurchased( stadium );
		}
	}
		
	public void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
