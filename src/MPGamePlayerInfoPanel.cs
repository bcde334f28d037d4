/*
 * Player card for multiplayer screens, switched between a looking-for-opponent state (spinner and
 * text) and a filled state (name bar, stats, equipment and avatar). Content comes from either
 * SetLocalPlayerInfo, which reads the active user's chosen player, team and equipment, or
 * SetPlayerInfo, which reads a game player's data. Both routes go through SetCYVERAPlayerData,
 * which writes the uniform number, the name with its year, and the avatar texture to both the main
 * and shadow textures.
 */
using UnityEngine;

public class MPGamePlayerInfoPanel : MonoBehaviour {

    [SerializeField] private UILabel playerNumberLabel;
    [SerializeField] private UILabel playerNameLabel;
	[SerializeField] private UILabel userNameLabel;
	[SerializeField] private UILabel userGradeLabel;
	[SerializeField] private UILabel userRankLabel;
	[SerializeField] private UISprite userGradeChip;
	 
    [SerializeField] private GameObject playerTextureClip;
    [SerializeField] private UITexture playerAvatarTexture;
    [SerializeField] private UITexture playerAvatarTextureShadow;

    [SerializeField] private UITexture batTexture;
    [SerializeField] private UITexture gloveTexture;
    [SerializeField] private UITexture cleatTexture;
    

	[Header("Main Panels")]
    [SerializeField] private UIWidget playerNameBar;
	[SerializeField] private UIWidget bottomStats;
	[SerializeField] private UIWidget equipmentPanel;
    
	[Header("Looking For Opponent")]
	[SerializeField] private UISprite spinner;
	[SerializeField] private UILabel lookingText;
    
    public void ShowLookingPanel ()
    {
    	NGUITools.SetActive(playerNameBar.gameObject, false);
    	NGUITools.SetActive(bottomStats.gameObject, false);
		NGUITools.SetActive(equipmentPanel.gameObject, false);
    	NGUITools.SetActive(playerTextureClip, false);
    	NGUITools.SetActive(spinner.gameObject, true);
    	NGUITools.SetActive(lookingText.gameObject, true);
    }

    public void ShowPlayerInfo ()
    {
    	NGUITools.SetActive(playerNameBar.gameObject, true);
    	NGUITools.SetActive(bottomStats.gameObject, true);
    	NGUITools.SetActive(equipmentPanel.gameObject, true);
    	NGUITools.SetActive(playerTextureClip, true);
    	
    	// These null checks let cards built without the looking-state widgets still show player
    	// info.
    	if( spinner != null )
    	{
    		NGUITools.SetActive(spinner.gameObject, false);
    	}
    	
    	if( lookingText != null )
    	{
			NGUITools.SetActive(lookingText.gameObject, false);
    	}
    }
    
    public void SetPlayerInfo ( HeadToHeadGamePlayer player )
    {
    	// Looked up locally by the id the game player carries; a null result is handled by the
    	// check below, whose || stops before Active is read.
    	ObjectPersistence.Player cyveraPlayer = DatabaseManager.PlayerDb.GetPlayer ( player.GetCyveraPlayer().id );
    	
    	// Check that the player is active or owned
    	if( ( cyveraPlayer == null ) || ( cyveraPlayer.Active == false && ObjectPersistence.ShardManager.Instance.IsItemOwned( ObjectPersistence.ShardData.ShardType.Player, cyveraPlayer.Id) == false ) )
		{
    		// A random active player is substituted and stored back on the game player with
    		// SetCYVERAPlayer, so later uses of that game player see the same substitute as this
    		// card.
    		cyveraPlayer = DatabaseManager.PlayerDb.GetRandomActivePlayer();
		    
    		player.SetCYVERAPlayer( cyveraPlayer.Id );
		}
    	
    	SetCYVERAPlayerData ( cyveraPlayer );

		userNameLabel.text = player.nickname;
		// The rating drives three displays: a grade string, a chip colour and the raw number.
		userGradeLabel.text = Utilities.GetRatingGrade ( player.rating );
		userGradeChip.color = Utilities.GetRatingColor ( player.rating );
		userRankLabel.text = player.rating.ToString ();
		
		// Equipment textures are looked up by the ids of the game player's bat, glove and cleat.
		batTexture.mainTexture = ContentManagementSystem.TextureLibrary.GetBatTexture( player.GetBat().id );
		gloveTexture.mainTexture = ContentManagementSystem.TextureLibrary.GetGloveTexture( player.GetGlove().id );
		cleatTexture.mainTexture = ContentManagementSystem.TextureLibrary.GetCleatTexture( player.GetCleat().id ); 
		
    }
    
    
    public void SetLocalPlayerInfo()
    {
    	// Starts from the player's default card texture and uniform number, then replaces both
    	// with the alternate team's versions when the user is using an alternate team.
    	ObjectPersistence.Player cyveraPlayer = DatabaseManager.PlayerDb.GetPlayer ( DatabaseManager.ActiveUser.PlayerUsed );
    	Texture2D tx = ContentManagementSystem.TextureLibrary.GetPlayerCardTexture ( cyveraPlayer.Id ) as Texture2D;
    	int number = cyveraPlayer.GetUniformNumber();
    	
    	if( DatabaseManager.ActiveUser.IsUsingAltTeam() == true )
    	{
    		tx = ContentManagementSystem.TextureLibrary.GetPlayerCardTexture( DatabaseManager.ActiveUser.PlayerUsed, DatabaseManager.ActiveUser.AltTeam ) as Texture2D;
    		number = cyveraPlayer.GetUniformNumber( DatabaseManager.ActiveUser.AltTeam );
    	}
    	
    	SetCYVERAPlayerData( cyveraPlayer, tx, number );
    	
       	// Name and rating come from the network user, not from the player record.
       	userNameLabel.text = DerbyNetwork.Instance.User.CyveraNickname;
       	userGradeLabel.text = Utilities.GetRatingGrade ( DerbyNetwork.Instance.User.Rating );
		userGradeChip.color = Utilities.GetRatingColor ( DerbyNetwork.Instance.User.Rating );
       	userRankLabel.text = DerbyNetwork.Instance.User.Rating.ToString ();
    	
		// EquipmentUsed is indexed by equipment type, cast from the enum to int, to get each
		// equipped item's id.
		batTexture.mainTexture = ContentManagementSystem.TextureLibrary.GetBatTexture(DatabaseManager.ActiveUser.EquipmentUsed[(int)ObjectPersistence.EquipmentStore.eEquipmentType.Bat] );
		gloveTexture.mainTexture = ContentManagementSystem.TextureLibrary.GetGloveTexture(DatabaseManager.ActiveUser.EquipmentUsed[(int)ObjectPersistence.EquipmentStore.eEquipmentType.Glove] );
		cleatTexture.mainTexture = ContentManagementSystem.TextureLibrary.GetCleatTexture(DatabaseManager.ActiveUser.EquipmentUsed[(int)ObjectPersistence.EquipmentStore.eEquipmentType.Cleat] ); 
    }
    
    /// <summary>
    /// Overload that uses the player's default card texture and uniform number.
    /// </summary>
    public void SetCYVERAPlayerData( ObjectPersistence.Player cyveraPlayer )
    {
    	Texture2D tx = ContentManagementSystem.TextureLibrary.GetPlayerCardTexture ( cyveraPlayer.Id ) as Texture2D;
    	SetCYVERAPlayerData( cyveraPlayer, tx, cyveraPlayer.GetUniformNumber () );
    }

	public void SetCYVERAPlayerData( ObjectPersistence.Player cyveraPlayer, Texture2D playerTexture, int uniformNumber)
    {
    	playerNumberLabel.text = uniformNumber.ToString ();
		// A name A with year string B reads "A (B)".
		playerNameLabel.text = string.Format ("{0} ({1})", cyveraPlayer.Name, cyveraPlayer.YearString );
    	playerAvatarTexture.mainTexture = playerTexture;
		// The same texture goes to the avatar and its shadow so the two always match.
		playerAvatarTextureShadow.mainTexture = playerTexture;
    }
}
