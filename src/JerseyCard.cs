/*
 * Shows one uniform as a card with its name, a rendered preview, a rarity frame and a bottom tab
 * chosen by ownership and equipped state, plus shard progress when the uniform is locked.
 * SetUniformData stores the uniform and does all of the drawing; Refresh reruns it on the stored
 * data, and ClickUniform passes the stored uniform to OnUniformClick listeners. A uniform counts
 * as owned when the user has it or when it is the default uniform of the player in use.
 */
using ObjectPersistence;
using System;
using UnityEngine;
public class JerseyCard : MonoBehaviour
{
    [SerializeField]
    private UILabel uniformName;

    [SerializeField]
    private UILabel uniformNameBar;

    [SerializeField]
    private JerseyPreview preview;

    [SerializeField]
    private SaleBlock saleBlock;

    // full size tabs at the bottom for when this is the only item that can be selected
    [SerializeField]
    private GameObject equippedTab;

    [SerializeField]
    private GameObject normalTab;

    [SerializeField]
    private GameObject priceTab;

    [SerializeField]
    private UILabel tabText;

    [SerializeField]
    private UILabel priceLabel;

    // sprite reference for the rarity border of the bat card
    [SerializeField]
    private UISprite rarityFrame;

    [SerializeField]
    private UISprite rarityFrameBackground;

    [SerializeField]
    protected UILabel progressLabel;

    [SerializeField]
    protected UISprite progressPillGlow;

    [SerializeField]
    protected UISlider progressBar;

    // equipment specific elements
    private UniformData m_uniformData;



    public event Action<UniformData> OnUniformClick;
    // methods
    public void SetUniformData(UniformData uniformData, bool hideAllTabs = false)
    {
        m_uniformData = uniformData;
        uniformName.text = m_uniformData.ShortName;

        if (uniformNameBar != null)
        {
            uniformNameBar.text = m_uniformData.ShortName;
            // The bar copy of the name starts hidden; SetLevelInfo swaps it in for uniformName
            // when the uniform is owned.
            uniformNameBar.gameObject.SetActive(false);
        }

        preview.ShowUniform(m_uniformData);

        var currPlayer = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);
        bool hasUniform = DatabaseManager.ActiveUser.OwnsUniform(m_uniformData) || UniformDataManager.Instance.GetDefaultUniformForPlayer(currPlayer).Matches(m_uniformData);
        bool equipped = DatabaseManager.ActiveUser.GetActiveUniform().Matches(m_uniformData);


        // Exactly one tab is active: the price tab when not owned, the equipped tab when owned and
        // worn, and the normal tab when owned but not worn.
        priceTab.SetActive(!hasUniform);
        equippedTab.SetActive(hasUniform && equipped);
        normalTab.SetActive(hasUniform && !equipped);
        if (tabText != null)
        {
            tabText.text = "SELECT";
        }

        // hideAllTabs overrides the choice above and hides all three tabs.
        if (hideAllTabs)
        {
            priceTab.SetActive(false);
            equippedTab.SetActive(false);
            normalTab.SetActive(false);
        }

        SetRarity(m_uniformData.rarity);
        // Runs after the tabs are set, so for a locked uniform with enough shards it can replace
        // the price tab with an UNLOCK! normal tab.
        SetLevelInfo(m_uniformData, hasUniform, hideAllTabs);
        saleBlock.Hide();
    }

    public void SetEmpty()
    {
        // not Shown
    }

    /// <summary>
    /// Returns at once when the card has no progress bar. Owned uniforms hide the bar; locked ones
    /// show progress toward the shard count needed, and with no shard record that is 0 of the first
    /// level's requirement.
    /// </summary>
    protected void SetLevelInfo(UniformData uniformData, bool isOwned, bool hideAllTabs)
    {
        if (progressBar == null)
        {
            return;
        }
        if (isOwned)
        {
            progressBar.gameObject.SetActive(false);
            if (uniformNameBar != null)
            {
                uniformNameBar.gameObject.SetActive(true);
                uniformName.gameObject.SetActive(false);
            }
        }
        else
        {
            progressBar.gameObject.SetActive(true);

            var shardData = ShardManager.Instance.GetShardByTypeAndId(ShardData.ShardType.Uniform, uniformData.id);
            int fullNum;
            if (shardData == null)
            {
                SetProgress(0, ShardManager.Instance.GetNextCardLevel(ShardData.ShardType.Uniform, uniformData.rarity, 0).shards, true);
            }
            else
            {
                fullNum = ShardManager.Instance.ShardsNeededForUpgrade(shardData);
                // Enough shards turns the price tab into a bold UNLOCK! tab, but not when all tabs
                // are hidden.
                if (shardData.Shards >= fullNum && !hideAllTabs)
                {
                    priceTab.SetActive(false);
                    normalTab.SetActive(true);
                    if (tabText != null)
                    {
                        tabText.text = "UNLOCK!";
                    }
                    if (tabText != null)
                    {
                        tabText.fontStyle = FontStyle.Bold;
                    }
                }
                SetProgress(shardData.Shards, fullNum, true);
            }

        }
    }

    /// <summary>
    /// The glow shows only when currentNum is above 0 and at least fullNum: 3/5 gives a value of
    /// 0.6 and no glow, 5/5 gives 1 and a glow. A fullNum of 0 gives 0, not a division.
    /// </summary>
    protected void SetProgress(int currentNum, int fullNum, bool locked)
    {
        NGUITools.SetActive(progressPillGlow.gameObject, !(currentNum <= 0 || currentNum < fullNum));
        progressLabel.text = string.Format("{0}/{1}", currentNum, fullNum);
        progressBar.value = fullNum > 0 ? (float)currentNum / (float)fullNum : 0;
    }

    /// <summary>
    /// Keeps everything from the first "-" of the current frame sprite name and puts the rarity in
    /// front, so "legend-frame" with Epic becomes "epic-frame". The name must contain "-" or
    /// Substring throws. Legend and Classic reuse the epic background.
    /// </summary>
    private void SetRarity(ShardData.RarityType rarity)
    {
        var str = rarityFrame.spriteName;
        str = str.Substring(str.IndexOf("-"));
        str = rarity.ToString().ToLower() + str;
        var bgstr = string.Format("{0}-bg", rarity.ToString().ToLower());
        if (rarity == ShardData.RarityType.Legend || rarity == ShardData.RarityType.Classic)
        {
            bgstr = string.Format("{0}-bg", ShardData.RarityType.Epic.ToString().ToLower());
        }
        rarityFrame.spriteName = str;
        rarityFrameBackground.spriteName = bgstr;
    }


    /// <summary>
    /// Uses the default hideAllTabs of false, so tabs come back even on a card first built with
    /// them hidden.
    /// </summary>
    public void Refresh()
    {
        SetUniformData(m_uniformData);
    }

    public void ClickUniform()
    {
        // Does nothing when there are no listeners.
        if (OnUniformClick != null) OnUniformClick(m_uniformData);
    }
}
