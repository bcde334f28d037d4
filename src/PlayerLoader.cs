/*
 * Loads a player onto this model and forwards uniform, equipment and quality changes to sibling
 * components. LoadPlayer requests the player's bundle from CMS_Player. ProcessLoadedHeadBundle
 * then applies the head, handedness, animation overrides, default uniform and jumbotron images.
 * After that it destroys the bundle root and calls the stored completion callback. Equipment
 * setters look ids up in DatabaseManager and pass the result to PlayerEquipmentManager.
 */
using UnityEngine;
using System;
using ObjectPersistence;
using ContentManagementSystem;

[RequireComponent(typeof(PlayerModelSkinner))]
public class PlayerLoader : MonoBehaviour {

    private Player m_currentPlayer;
    private UniformData m_currentUniform;

    /// <summary>
    /// Single slot, so a second LoadPlayer before the bundle arrives replaces the first callback.
    /// </summary>
    private Action onPlayerLoadComplete;

    public void LoadPlayer(int playerId, System.Action onLoadComplete = null) {

        var playerData = DatabaseManager.PlayerDb.GetPlayer(playerId);

        LoadPlayer(playerData, onLoadComplete);
    }

    public void LoadPlayer(Player player, System.Action onLoadComplete = null) {
        // A reference match means the same player is already loaded, so the callback runs at once
        // and no bundle is requested.
        if (player == m_currentPlayer) {
            if (onLoadComplete != null) {
                onLoadComplete();
            }
            return;
        }

        onPlayerLoadComplete = onLoadComplete;

        // Set before the request so that LoadUniform's player check compares against this player
        // when the bundle is processed.
        m_currentPlayer = player;

        CMS_Player.LoadPlayerBundle(player, ProcessLoadedHeadBundle);
    }

    public void ProcessLoadedHeadBundle(GameObject playerRoot, Player player) {
        // Footstep audio cue and signature animation clips are currently played via animation events
        PlayerData headMetaData = playerRoot.transform.GetComponentInChildren<PlayerData>();

        GetComponent<PlayerModelSkinner>().ApplyLoadedHeadFromBundle(playerRoot, player);
        GetComponent<PlayerEquipmentManager>().SetHandedness(player.ShouldBatLeft);
        GetComponent<PlayerAnimationManager>().SetupPlayerOverrides(player, headMetaData);

        var uniformData = UniformDataManager.Instance.GetDefaultUniformForPlayer(player);
        LoadUniform(uniformData, player);

        //Add this players photo for presentation
        PlayerBundleAssets.AddJumbotronImage(player.Id, player.Team.Id, headMetaData.PlayerHeadTex);

        //Add player team images for when player is being traded
        foreach(AltTeamHeadTexture altTexture in headMetaData.altTeamHeadTextures) {
            // Each alternative team id gets the same head texture; pairs already stored keep their
            // first texture.
            PlayerBundleAssets.AddJumbotronImage(player.Id, altTexture.teamId, headMetaData.PlayerHeadTex);
        }

        //cleanup bundle
        Destroy(playerRoot);
        Resources.UnloadUnusedAssets();

        // The callback runs only after the bundle root has been destroyed and unused assets have
        // been unloaded.
        if (onPlayerLoadComplete != null) {
            onPlayerLoadComplete();
        }
    }

    #region Uniform
    
    public void LoadUniform(UniformData uniformData) {
        LoadUniform(uniformData, m_currentPlayer);
    }

    public void LoadUniform(UniformData uniformData, Player player) {
        // Skips the work when the uniform matches the current one and the player id is unchanged.
        if (uniformData.Matches(m_currentUniform) && player.Id == m_currentPlayer.Id) {
            return;
        }

        m_currentUniform = uniformData;
        TeamUniformAsset newUniform = TextureLibrary.GetUniformAsset(uniformData);
        GetComponent<UniformComponent>().SetUniformAssetData(newUniform, player);
    }

    public void ResetUniform() {
        var user = DatabaseManager.ActiveUser;
        var initialUni = user.GetActiveUniform();
        var initialResources = TextureLibrary.GetUniformAsset(initialUni);
        GetComponent<UniformComponent>().SetUniformAssetData(initialResources, m_currentPlayer);
    }
    #endregion

    #region Equipment
    public void SetEquipment(IEquipment equipment) {
        // Equipment of any other type is ignored.
        if(equipment.Type == EquipmentStore.eEquipmentType.Bat) {
            SetBat(equipment);
        }else
        if (equipment.Type == EquipmentStore.eEquipmentType.Glove) {
            SetGlove(equipment);
        }else
        if (equipment.Type == EquipmentStore.eEquipmentType.Cleat) {
            SetCleat(equipment);
        }
    }

    public void SetBat(int id) {
        // The id overloads look the item up in the equipment database and reuse the IEquipment
        // path.
        SetBat(DatabaseManager.EquipmentDb.GetBat(id));
    }

    public void SetBat(IEquipment bat) {
        GetComponent<PlayerEquipmentManager>().SetBat(bat);
    }

    public void SetGlove(int id) {
        SetGlove(DatabaseManager.EquipmentDb.GetGlove(id));
    }

    public void SetGlove(IEquipment glove) {
        GetComponent<PlayerEquipmentManager>().SetGlove(glove);
    }

    public void SetCleat(int id) {
        SetCleat(DatabaseManager.EquipmentDb.GetCleat(id));
    } 

    public void SetCleat(IEquipment cleat) {
        GetComponent<PlayerEquipmentManager>().SetCleat(cleat);
    }

    #endregion
    #region display settings

    public void SetLowQuality() {
        GetComponent<PlayerModelSkinner>().SetLowQuality();
    }

    public void SetHighQuality() {
        GetComponent<PlayerModelSkinner>().SetHighQuality();
    }
    #endregion
}
