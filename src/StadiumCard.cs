/*
 * Fills one stadium card from a StadiumDBData entry and an ownership flag, and raises OnCardClick
 * with that entry when clicked. BuildEntry stores the data that GetStadiumID and StadiumEntryClick
 * read later, so it must run before either of them. Owned cards show the color fade, the
 * full-color preview and a SELECT label. Unowned cards show the lock, the gray preview and price
 * text, plus a sale banner while a limited-time offer is active.
 */
using System;
using ObjectPersistence;
using UnityEngine;
public class StadiumCard : MonoBehaviour
{
	[SerializeField] UISprite colorFade;
	[SerializeField] UILabel stadiumNameLabel;
	[SerializeField] UISprite asgLogo;
	[SerializeField] UISprite lockSprite;
	[SerializeField] UISprite bottomGlow;
	[SerializeField] UILabel bottomLabel;
	[SerializeField] SaleBlock saleBlock;

	[Header("Textures")]
	[SerializeField] UITexture previewTexture;
	[SerializeField] UITexture previewTextureGray;

	StadiumDBData m_stadiumData;

	public event Action<StadiumDBData> OnCardClick;

	public int GetStadiumID()
	{
		return m_stadiumData.Id;
	}

	public void BuildEntry( StadiumDBData stadiumData, bool owned)
	{
		m_stadiumData = stadiumData;

		colorFade.color = m_stadiumData.BackdropColor;

		stadiumNameLabel.text = m_stadiumData.Name.ToUpper();
		SetASGLogo( Utilities.GetYearForStadium( m_stadiumData.Id ), owned );

		FindAndSetTexture();
		NGUITools.SetActive( colorFade.gameObject, owned );

		if( !owned )
		{
			NGUITools.SetActive( lockSprite.gameObject, true );
			NGUITools.SetActive( bottomGlow.gameObject, false );
			NGUITools.SetActive( previewTexture.gameObject, false);
			NGUITools.SetActive( previewTextureGray.gameObject, true );

			string bottomLabelString = Utilities.GetStadiumPriceString( m_stadiumData.Id );

			// A null or empty price string falls back to the fixed "$4.99" text.
			if( string.IsNullOrEmpty( bottomLabelString ) == true )
			{
				bottomLabelString = "$4.99";
			}

			bottomLabel.text = bottomLabelString;
			
			if(m_stadiumData.LTOActive == true)
			{
				saleBlock.ShowSaleData(m_stadiumData.LTOTimeRemaining, "ON SALE!");
			} else
			{
				saleBlock.Hide();
			}
		}
		else
		{
			NGUITools.SetActive( lockSprite.gameObject, false );
			NGUITools.SetActive( bottomGlow.gameObject, true );
			NGUITools.SetActive( previewTexture.gameObject, true);
			NGUITools.SetActive( previewTextureGray.gameObject, false );
			
			bottomLabel.text = "SELECT";
			saleBlock.Hide();
		}
	}

	void SetASGLogo( int year, bool owned )
	{
		string logoName = string.Format("ASGLogo{0}", year);
		// Looks for a year-specific sprite in the atlas; for example, year 2017 gives
		// "ASGLogo2017", and a missing sprite falls back to the generic logo.
		if( asgLogo.atlas.GetSprite(logoName) != null ) 
		{
			asgLogo.spriteName = logoName;
		} 
		else 
		{
			asgLogo.spriteName = "ASGLogoGeneric";
		}
	}

	void FindAndSetTexture()
	{
		Texture2D tex = ContentManagementSystem.CMS_Stadium.GetStadiumTexture( m_stadiumData.Id, "full");
		// With no texture returned, both previews keep whatever texture they already had.
		if( tex != null ) 
		{ 
			previewTexture.mainTexture = tex;
			previewTextureGray.mainTexture = tex;
		}
	}

    public void StadiumEntryClick()
    {
		if( OnCardClick != null )
		{
			OnCardClick(m_stadiumData);
		}
	}
}
