/*
 * Displays one tournament reward. SetupRewardItem stores the reward, resets the background and
 * hides every icon, then shows the icon for the reward type. For stadiums it loads a preview
 * texture; for players it loads a player bundle and applies its jumbotron image when the load
 * callback fires. SetupEmptyReward instead shows a placeholder on a dim, translucent background,
 * while ShowEquipment and ShowTickets fill the name and stat labels directly. RewardCollected
 * records collection in PlayerPrefs under a key built from the reward index and disables the
 * collect button.
 */
using System;
using UnityEngine;
using ObjectPersistence;
using ContentManagementSystem;

public class TournamentRewardItem : MonoBehaviour {
    public enum TapAction {
        Equip,                  // We tapped on an already-owned item to equip it
        Unequip,                // We tapped on an equipped item to unequip it
        Purchase,               // We tapped on an unpurchased item
        None,                   // We do nothing when tapping items
    }

    [SerializeField] private UISprite backgroundSprite;
    [SerializeField] private UILabel itemName;
    [SerializeField] private UILabel itemDescription;
    [SerializeField] private GameObject headerRoot;
    [SerializeField] private GameObject contactLabelRoot;
    [SerializeField] private UILabel contactLabel;
    [SerializeField] private GameObject powerLabelRoot;
    [SerializeField] private UILabel powerLabel;
    [SerializeField] public UISprite itemIcon;
    [SerializeField] private UIButton collectButton;
    [SerializeField] private UILabel collectButtonLabel;

    private IEquipment equipment;
    public RewardItem rewardItem;
    public GameObject iconEquipment;
    public GameObject iconTickets;
    public GameObject iconSeltaLor;
    public GameObject iconCoins;
    public GameObject iconPlayer;
    public GameObject iconStadium;
    public GameObject iconEmpty;
    public UITexture stadiumPreview;

    private void Start() {
        // The collect button is hidden when the item starts.
        collectButton.gameObject.SetActive(false);
    }
    /// <summary>
    /// Redraws only when an equipment item was shown before; otherwise it does nothing.
    /// </summary>
    public void Refresh() {
        if(this.equipment != null) {
            ShowEquipment(this.equipment);
        }
        else {
        }
    }

    private void RefreshAndEquip() {
        if(this.equipment != null) {
            ShowEquipment(this.equipment);
        }
        else {
        }
    }

    public void ShowEquipment(IEquipment equipment) {
        this.equipment = equipment;
        this.itemName.text = equipment.Name.ToUpper();

        // The stats header is hidden when both stats are zero. Otherwise each stat shows only if
        // nonzero, so Contact 0 with Power 5 shows the header with only the power value.
        if(equipment.Contact == 0 && equipment.Power == 0) {
            headerRoot.SetActive(false);
        }
        else {
            headerRoot.SetActive(true);
            if(equipment.Contact == 0) {
                contactLabelRoot.SetActive(false);
            }
            else {
                contactLabelRoot.SetActive(true);
                contactLabel.text = equipment.Contact.ToString();
            }

            if(equipment.Power == 0) {
                powerLabelRoot.SetActive(false);
            }
            else {
                powerLabelRoot.SetActive(true);
                powerLabel.text = equipment.Power.ToString();
            }
        }

        switch(equipment.Type) {
            case EquipmentStore.eEquipmentType.Bat:
                break;
            case EquipmentStore.eEquipmentType.Cleat:
                break;
            case EquipmentStore.eEquipmentType.Glove:
                break;
            default:
                break;
        }
    }

    public void ShowTickets(int numTickets) {
        // Example: 5 gives "5 TICKETS".
        this.itemName.text = numTickets.ToString() + " TICKETS";
    }

    public void SetupRewardItem(RewardItem rewardItemToUse) {
        this.rewardItem = rewardItemToUse;
        // The background goes back to white because SetupEmptyReward tints it. All icons are
        // hidden so that only the one for this type is left on.
        backgroundSprite.color = Color.white;

        itemName.gameObject.SetActive(true);
        iconEquipment.SetActive(false);
        iconTickets.SetActive(false);
        iconSeltaLor.SetActive(false);
        iconCoins.SetActive(false);
        iconPlayer.SetActive(false);
        iconStadium.SetActive(false);
        iconEmpty.SetActive(false);
        //Set the icon display                       

        if(rewardItem.rewardType == RewardItem.RewardType.Bat || rewardItem.rewardType == RewardItem.RewardType.Gloves || rewardItem.rewardType == RewardItem.RewardType.Cleats) {
            iconEquipment.SetActive(true);
        }
        else if(rewardItem.rewardType == RewardItem.RewardType.Tickets) {
            iconTickets.SetActive(true);
        }
        else if(rewardItem.rewardType == RewardItem.RewardType.SeltaLor) {
            iconSeltaLor.SetActive(true);
        }
        else if(rewardItem.rewardType == RewardItem.RewardType.Coins) {
            iconCoins.SetActive(true);
        }
        else if(rewardItem.rewardType == RewardItem.RewardType.Ballpark) {
            // A missing stadium leaves the preview texture unchanged, but the stadium icon is
            // still shown.
            StadiumDBData stadium = DatabaseManager.StadiumDB.GetStadiumById(rewardItem.rewardItemId);
            if(stadium != null)
                stadiumPreview.mainTexture = stadium.GetTexture(StadiumDBData.eTextureType.Preview);
            iconStadium.SetActive(true);
        }
        else if(rewardItem.rewardType == RewardItem.RewardType.Player) {
            // The id is zero-padded to four digits, so 42 gives "player_0042".
            string bundleName = "player_" + rewardItem.rewardItemId.ToString("D4");
            AssetBundle ab = CMS.Instance.GetAssetBundle(bundleName);
            // The player icon is turned on only in CMSLoadComplete, after the bundle load calls
            // back.
            LoadPlayer(rewardItem.rewardItemId);
        }
        else if(rewardItem.rewardType == RewardItem.RewardType.None) {
            iconEmpty.SetActive(true);
        }

        // A type matched by no branch leaves every icon hidden. The uppercased name is set for
        // every type.
        itemName.text = rewardItem.rewardItemName.ToUpper();
    }

    public void SetupEmptyReward() {
        itemName.gameObject.SetActive(false);
        iconEquipment.SetActive(false);
        iconTickets.SetActive(false);
        iconSeltaLor.SetActive(false);
        iconCoins.SetActive(false);
        iconPlayer.SetActive(false);
        iconStadium.SetActive(false);
        iconEmpty.SetActive(true);

        // Dark gray at 41/255 per channel, with an alpha of 110/255, about 43 percent opacity.
        backgroundSprite.color = new Color(41f / 255f, 41f / 255f, 41f / 255f, 110f / 255f);
    }

    private void LoadPlayer(int playerId) {
        Player player = DatabaseManager.PlayerDb.GetPlayer(playerId);
        // CMSLoadComplete is passed as the callback that receives the loaded root and the player.
        CMS_Player.LoadPlayerBundle(player, CMSLoadComplete);
    }

    private void CMSLoadComplete(GameObject playerRoot, Player player) {
        PlayerModel.DebugPrint("CMSLoadComplete");
        // These lines only log; the texture work below depends on playerRoot alone.
        if(playerRoot == null) {
            PlayerModel.DebugPrint("playerRoot == null");
        }
        else {
            PlayerModel.DebugPrint("playerRoot: " + playerRoot.ToString());
        }
        if(player == null) {
            PlayerModel.DebugPrint("player == null");
        }
        else {
            PlayerModel.DebugPrint("player: " + player.ToString());
        }
        if(playerRoot != null) {
            PlayerData pd = playerRoot.transform.GetComponentInChildren<PlayerData>();
            PlayerModel.DebugPrint("CMSLoadComplete: Loading player from CMS GameObject");
            // Only a Texture2D result replaces the icon texture. The loaded root is then
            // destroyed, since only the image is kept.
            Texture2D tex = pd.GetJumbotronImage(-1) as Texture2D;
            if(tex != null) {
                UITexture iconPlayerTexture = iconPlayer.GetComponent<UITexture>();
                iconPlayerTexture.mainTexture = tex;
            }
            GameObject.Destroy(playerRoot);
        }
        // The icon is shown even when nothing loaded, keeping whatever texture it already had.
        iconPlayer.SetActive(true);

        if(TournamentScreen.Instance != null) {
        }
    }

    public void ShowCollectButton() {
    }

    public void HideCollectButton() {
    }

    public void RewardCollected() {
        this.rewardItem.collected = true;
        // The key is the fixed prefix plus the reward index, so index 3 gives
        // "TournamentRewardCollected3", stored as 1.
        string playerPrefKey = "TournamentRewardCollected" + this.rewardItem.rewardIndex.ToString();
        PlayerPrefs.SetInt(playerPrefKey, 1);
        // The button is disabled and relabeled rather than hidden.
        this.collectButton.isEnabled = false;
        this.collectButtonLabel.text = "COLLECTED";
    }

    public void RefreshItem() {
        // MarkAsChanged makes NGUI redraw both widgets on its next update.
        backgroundSprite.MarkAsChanged();
        itemIcon.MarkAsChanged();
    }
}
