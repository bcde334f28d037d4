/*
 * Decodes one reward code, whose first two digits give the reward type and whose remaining digits
 * give either an amount or an item id. It then looks up a display name in the DatabaseManager
 * stores and reads from PlayerPrefs whether the reward was already collected.
 */
using System;
using UnityEngine;
using CYVERA.Network;

namespace ObjectPersistence
{
	public class RewardItem
	{
        /// <summary>
        /// The numbers matter: ProcessReward casts the code's type digits straight to this enum.
        /// </summary>
        public enum RewardType
        {
            None = 0,
            Ballpark = 1,
            Player = 2,
            Bat = 3,
            Cleats = 4,
            Gloves = 5,
            SeltaLor = 6,
            Coins = 7,
            Tickets = 8
        }

        public RewardType rewardType;
        /// <summary>
        /// Stays 1 for item rewards; only SeltaLor, Coins and Tickets overwrite it.
        /// </summary>
        public int rewardQuantity = 1; //seltalor,coins and tickets;
        public string rewardString;
        
        public int rewardItemId;
        public string rewardItemTypeName;
        public string rewardItemName;
        /// <summary>
        /// Must be set before ProcessReward, which builds the collected key from it.
        /// </summary>
        public int rewardIndex;
        public bool collected;


        public IEquipment equipmentItem;
        
        public void ProcessReward(string rewardStringValue) {
            rewardString = rewardStringValue;
            string rewardTypeString = rewardString.Substring(0, 2);
            string rewardTypeItemString = rewardString.Substring(2);
            
            // Integer division drops the second digit. For example, "70500" gives 70 / 10 = 7,
            // which is Coins, with quantity 500 and the name "500 Coins"; "3012" gives Bat with
            // item id 12. Both parts go through Convert.ToInt16, so values above 32767 throw.
            rewardType = (RewardType)(Convert.ToInt16(rewardTypeString) / 10);
            
            rewardItemTypeName = rewardType.ToString();

            if (rewardType == RewardType.SeltaLor || rewardType == RewardType.Coins || rewardType == RewardType.Tickets) {
                    rewardQuantity =  Convert.ToInt16(rewardTypeItemString);
                    rewardItemName = rewardQuantity.ToString() + " " + rewardItemTypeName;
            } else {
                rewardItemId = Convert.ToInt16(rewardTypeItemString);
                if (rewardType == RewardType.Bat || rewardType == RewardType.Cleats || rewardType == RewardType.Gloves)
                {
                    EquipmentStore.eEquipmentType type = EquipmentStore.eEquipmentType.Bat;
                    if (rewardType == RewardType.Cleats) 
                        type = EquipmentStore.eEquipmentType.Cleat;
                    else if (rewardType == RewardType.Gloves) 
                        type = EquipmentStore.eEquipmentType.Glove;
                    
                    // The name stays null when no equipment of that type has the id.
                    equipmentItem = DatabaseManager.EquipmentDb.GetAllEquipmentByType(type).Find(e => e.Id == rewardItemId);
                    if (equipmentItem != null) {
                        rewardItemName =  equipmentItem.Name;
                    }
                } else if (rewardType == RewardType.Ballpark) {
                    rewardItemName = DatabaseManager.StadiumDB.GetStadiumNameFromID(rewardItemId).ToUpper();
                } else if (rewardType == RewardType.Player) {
                    rewardItemName = DatabaseManager.PlayerDb.GetPlayerName(rewardItemId).ToUpper();
                }
            }
            // The key depends only on the index, so items at the same position in different
            // rewards read the same flag. A missing key, or any stored value other than 1, leaves
            // collected false.
            string prefKey = "TournamentRewardCollected" + rewardIndex.ToString();
            if (PlayerPrefs.HasKey(prefKey) && PlayerPrefs.GetInt(prefKey) == 1) {
                collected = true;
            }
          }
        
        public override string ToString() {
            return string.Format("rewardString: {0}, rewardType: {1}, rewardQuantity: {2}, rewardItemId: {3}, rewardItemName: {4}, rewardindex: {5}", rewardString, rewardType, rewardQuantity, rewardItemId, rewardItemName, rewardIndex);
        }
	}
}
