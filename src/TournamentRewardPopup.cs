/*
 * Fills a tournament reward popup from a reward item. It hides every reward icon, shows only the
 * one matching the reward type and copies its texture or sprite from the given item. Then it
 * enables the OK button and shows the reward name in upper case. A reward type without a branch
 * shows no icon.
 */
using UnityEngine;
using ObjectPersistence;

public class TournamentRewardPopup : MonoBehaviour 
{
    public UILabel rewardDescription;
    public TournamentRewardItem tournamentRewardItem;
    public UISprite ticketsIcon;
    public UISprite coinsIcon;
    public UISprite seltalorIcon;
    public UITexture playerIcon;
    public UISprite equipmentIcon;
    public UITexture stadiumPreview;
    public UIButton okButton;

    /// <summary>
    /// Any earlier icon is hidden first, so reusing the popup for another reward leaves only the
    /// new icon visible.
    /// </summary>
    public void SetupRewardPopup(TournamentRewardItem tournamentRewardItemToUse)
    {
        tournamentRewardItem = tournamentRewardItemToUse;
        
        ticketsIcon.gameObject.SetActive(false);
        coinsIcon.gameObject.SetActive(false);
        seltalorIcon.gameObject.SetActive(false);
        playerIcon.gameObject.SetActive(false);
        equipmentIcon.gameObject.SetActive(false);
        stadiumPreview.gameObject.SetActive(false);

        if (tournamentRewardItem.rewardItem.rewardType == RewardItem.RewardType.Tickets)
        {
            ticketsIcon.gameObject.SetActive(true);
        }
        else if (tournamentRewardItem.rewardItem.rewardType == RewardItem.RewardType.Coins)
        {
            coinsIcon.gameObject.SetActive(true);
        }
        else if (tournamentRewardItem.rewardItem.rewardType == RewardItem.RewardType.SeltaLor)
        {
            seltalorIcon.gameObject.SetActive(true);
        }
        else if (tournamentRewardItem.rewardItem.rewardType == RewardItem.RewardType.Player)
        {
           // The player texture is read from the UITexture on the item's player icon object.
           UITexture playerIconToUse = tournamentRewardItem.iconPlayer.GetComponent<UITexture>();
            playerIcon.mainTexture = playerIconToUse.mainTexture;
            playerIcon.gameObject.SetActive(true);
        }
        else if (tournamentRewardItem.rewardItem.rewardType == RewardItem.RewardType.Bat
                 || tournamentRewardItem.rewardItem.rewardType == RewardItem.RewardType.Cleats
                 || tournamentRewardItem.rewardItem.rewardType == RewardItem.RewardType.Gloves)
        {
            // Equipment covers the Bat, Cleats and Gloves types, which all share one sprite icon
            // by copying its sprite name.
            equipmentIcon.spriteName = tournamentRewardItem.itemIcon.spriteName;
            equipmentIcon.gameObject.SetActive(true);
        }
        else if (tournamentRewardItem.rewardItem.rewardType == RewardItem.RewardType.Ballpark)
        {
            stadiumPreview.gameObject.SetActive(true);
            stadiumPreview.mainTexture = tournamentRewardItem.stadiumPreview.mainTexture;
        }

        okButton.isEnabled = true;
        okButton.gameObject.SetActive(true);
        // The name is shown in upper case whatever the reward type.
        rewardDescription.text = tournamentRewardItem.rewardItem.rewardItemName.ToUpper();
    }

    public void OnTournamentRewardCollected()
    {
    }
}
