/*
 * Fills one stadium tile in the selection list from a StadiumDBData record and an owned flag. It
 * sets the name, backdrop color, logo sprite and preview texture, then either an OWNED checkmark
 * or a price with a lock icon or sale banner. A click plays a white flash and only afterwards
 * raises OnClick with the stored record, which the list uses to open the stadium preview.
 */
using UnityEngine;

public class StadiumEntry : MonoBehaviour
{
    public event System.Action<ObjectPersistence.StadiumDBData> OnClick;

    [SerializeField]
    private UISprite colorFade;

    [SerializeField]
    private UILabel stadiumNameLabel;

    [SerializeField]
    private UISprite asgLogo;

    [SerializeField]
    private UISprite checkLockSprite;

    [SerializeField]
    private UILabel infoLabel;

    [SerializeField]
    private UITexture previewTexture;

    [SerializeField]
    private SaleBlock saleBlock;

    [SerializeField]
    private ButtonFlash whiteFlash;

    private ObjectPersistence.StadiumDBData m_stadiumData;

    /// <summary>
    /// Can be called again on a reused tile: both branches set the lock sprite, info text and
    /// color, sale block and lock visibility, overwriting the previous build.
    /// </summary>
    public void BuildEntry(ObjectPersistence.StadiumDBData stadiumData, bool owned)
    {
        m_stadiumData = stadiumData;
        colorFade.color = m_stadiumData.BackdropColor;
        stadiumNameLabel.text = m_stadiumData.Name.ToUpper();
        SetASGLogo(Utilities.GetYearForStadium(m_stadiumData.Id), owned);

        FindAndSetTexture();

        if (!owned)
        {
            checkLockSprite.spriteName = "Lock"; 

            // A null or empty price string falls back to the fixed default.
            string price = Utilities.GetStadiumPriceString(m_stadiumData.Id);

            if (string.IsNullOrEmpty(price))
            {
                price = "$4.99"; // default price
            }

            infoLabel.text = price;

            Color col = GetComponent<ColorSettings>().GetColorByName("Green");
            infoLabel.color = col;

            // When LTOActive is set, the sale block shows the remaining minutes and the lock icon
            // is hidden in its place.
            if (m_stadiumData.LTOActive)
            {
                saleBlock.ShowSaleData
                (
                    m_stadiumData.GetLTOMinutesRemaining(),
                    "ON SALE!"
                );

                NGUITools.SetActive(checkLockSprite.gameObject, false);
            }
            else
            {
                saleBlock.Hide();
                NGUITools.SetActive(checkLockSprite.gameObject, true);
            }
        }
        else
        {
            checkLockSprite.spriteName = "Checkmark";
            infoLabel.text = "OWNED";
            infoLabel.color = Color.white;
            saleBlock.Hide();
            NGUITools.SetActive(checkLockSprite.gameObject, true);
        }
    }

    private void SetASGLogo(int year, bool owned)
    {
        string spriteName = string.Format("ASGLogo{0}", year);

        // Looks up the sprite built from the year, ASGLogo followed by the number, and uses
        // ASGLogoGeneric when the atlas has no such sprite.
        if(asgLogo.atlas.GetSprite(spriteName) != null)
        {
            asgLogo.spriteName = spriteName;
        }
        else
        {
            asgLogo.spriteName = "ASGLogoGeneric";
        }
    }

    private void FindAndSetTexture()
    {
        Texture2D texture = ContentManagementSystem.CMS_Stadium.GetStadiumTexture(m_stadiumData.Id, "preview");
        // When no preview texture is found, the widget keeps whatever texture it already had.
        if (texture != null)
        {
            previewTexture.mainTexture = texture;
        }
    }

    public void StadiumEntryClick()
    {
        // OnClick is raised inside the flash callback, after the flash plays, and only when a
        // handler is subscribed.
        whiteFlash.ShowFlash
        (
            () =>
            {
                if (OnClick != null)
                {
                    OnClick(m_stadiumData);
                }
            }
        );
    }
}
