/*
 * Turns one SmartFox ISFSObject user record into a UserTracker by copying each keyed value into a
 * property of matching type. All setters are private, so once CreateFromSFSObject returns, the
 * values can only be read. Counts come through GetInt and flags through GetBool. List-like data
 * such as owned items, shards, mode results, achievements and objectives stays as raw UTF strings
 * and is not parsed here. LegacyDataExists reports whether any of the four owned-equipment strings
 * holds data.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System;

namespace CYVERA.Network {
  public class UserTracker {
    /// <summary>
    /// Private setters mean values are assigned only inside this class, which here happens solely
    /// in the object initializer of CreateFromSFSObject.
    /// </summary>
    public int userTrackerID { get; private set; }
    public int cyveraUserID { get; private set; }
    public string uniqueUserID { get; private set; }
    public string fbEmail { get; private set; }
    public string fbID { get; private set; }
    public string cyveraEmail { get; private set; }
    public int userCoins { get; private set; }
    public int userSeltaLor { get; private set; }
    public int reimbCoins { get; private set; }
    public int reimbSeltaLor { get; private set; }
    public bool hackDetected { get; private set; }
    public int hackCode { get; private set; }
    public string playersOwned { get; private set; }
    public string batsOwned { get; private set; }
    public string glovesOwned { get; private set; }
    public string cleatsOwned { get; private set; }
    public int consumablesUnlocked { get; private set; }
    public string consumablesOwned { get; private set; }
    public string userShardData { get; private set; }
    public string itemData { get; private set; }
    public string stadiumsOwned { get; private set; }
    public string mp_arcade { get; private set; }
    public string sp_arcade { get; private set; }
    public string mp_authentic { get; private set; }
    public string sp_authentic { get; private set; }    
    public string record_mp_arcade { get; private set; }
    public string record_sp_arcade { get; private set; }
    public string record_mp_authentic { get; private set; }
    public string record_sp_authentic { get; private set; }
    public string achievements { get; private set; }
    public string objectives { get; private set; }

    /// <summary>
    /// True when at least one of playersOwned, batsOwned, glovesOwned or cleatsOwned is neither
    /// null nor empty. For example, all four null except cleatsOwned holding any text gives true,
    /// and all four null or empty gives false. Consumables, items, stadiums and shard data are not
    /// considered.
    /// </summary>
    public bool LegacyDataExists {
      get {
        return !String.IsNullOrEmpty(this.playersOwned) || 
               !String.IsNullOrEmpty(this.batsOwned)    || 
               !String.IsNullOrEmpty(this.glovesOwned)  || 
               !String.IsNullOrEmpty(this.cleatsOwned);
      }
    }

    /// <summary>
    /// sfsRep is dereferenced at once, so it must not be null. Several keys differ from the
    /// property names (ut_id, user_id, uu_id, items, user_seltalor), so renaming a property does
    /// not change which key is read; a key change has to be made in this initializer.
    /// </summary>
    public static UserTracker CreateFromSFSObject(ISFSObject sfsRep) {
      UserTracker userTracker = new UserTracker {
        userTrackerID = sfsRep.GetInt("ut_id"),
        cyveraUserID = sfsRep.GetInt("user_id"),
        fbID = sfsRep.GetUtfString("fb_id"),
        uniqueUserID = sfsRep.GetUtfString("uu_id"),
        fbEmail = sfsRep.GetUtfString("fb_email"),
        cyveraEmail = sfsRep.GetUtfString("cyvera_email"),
        userCoins = sfsRep.GetInt("user_coins"),
        userSeltaLor = sfsRep.GetInt("user_seltalor"),
        reimbCoins = sfsRep.GetInt("reimb_coins"),
        reimbSeltaLor = sfsRep.GetInt("reimb_seltalor"),
        hackDetected = sfsRep.GetBool("hack_detected"),
        hackCode = sfsRep.GetInt("hack_code"),
        playersOwned = sfsRep.GetUtfString("players_owned"),
        batsOwned = sfsRep.GetUtfString("bats_owned"),
        glovesOwned = sfsRep.GetUtfString("gloves_owned"),
        cleatsOwned = sfsRep.GetUtfString("cleats_owned"),
        consumablesUnlocked = sfsRep.GetInt("consumables_unlocked"),
        consumablesOwned = sfsRep.GetUtfString("consumables_owned"),
        userShardData = sfsRep.GetUtfString("user_shard_data"),
        itemData = sfsRep.GetUtfString("items"),
        stadiumsOwned = sfsRep.GetUtfString("stadiums_owned"),
        mp_arcade = sfsRep.GetUtfString("mp_arcade"),
        sp_arcade = sfsRep.GetUtfString("sp_arcade"),
        mp_authentic = sfsRep.GetUtfString("mp_authentic"),
        sp_authentic = sfsRep.GetUtfString("sp_authentic"),
        record_mp_arcade = sfsRep.GetUtfString("record_mp_arcade"),
        record_sp_arcade = sfsRep.GetUtfString("record_sp_arcade"),
        record_mp_authentic = sfsRep.GetUtfString("record_mp_authentic"),
        record_sp_authentic = sfsRep.GetUtfString("record_sp_authentic"),
        achievements = sfsRep.GetUtfString("achievements"),
        objectives = sfsRep.GetUtfString("objectives"),        
      };

      return userTracker;
    }
  }
}
