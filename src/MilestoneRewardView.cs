/*
 * Renders one season milestone reward slot. SetReward hides every child widget, then turns on only
 * the widgets that fit the reward's type (packs, coins, bucks, shards or a stadium) and its
 * collect status, and keeps the reward for later. ShowRewardInfo builds a readable description of
 * that kept reward and fades a tooltip in. It then schedules CloseRewardInfo by name two seconds
 * later to fade the tooltip out and hide it. Pack slots draw the first pack on the serialized
 * template and clone it for each extra pack.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ObjectPersistence;

public class MilestoneRewardView : MonoBehaviour
{
    /// <summary>
    /// Template pack preview: the first pack name is drawn on this object, and each further name
    /// gets a clone of it added as a child of this view.
    /// </summary>
    [SerializeField] private CardPack packTexture;
    [SerializeField] private UISprite buckIcon;
    [SerializeField] private UISprite coinIcon;
    /// <summary>
    /// Shared count label for coin, buck and shard rewards; SetReward hides it again for collected
    /// and unlocked slots.
    /// </summary>
    [SerializeField] private UILabel amountLabel;
    [SerializeField] private PlayerButtonCard playerCard;
    [SerializeField] private EquipmentCard equipmentCard;
    [SerializeField] private BoostCard boostCard;
    [SerializeField] private JerseyItemCard uniformCard;
    [SerializeField] private GameObject stadiumPreview;
    [SerializeField] private UITexture stadiumPreviewImage;
    [SerializeField] private UILabel stadiumName;
    [SerializeField] private GameObject lockIcon;
    [SerializeField] private GameObject checkmarkIcon;
    [SerializeField] private GameObject collectButton;
    [SerializeField] private GameObject flare;
    [SerializeField] private GameObject rewardInfoObject;
    [SerializeField] private UILabel rewardInfoLabel;
    /// <summary>
    /// Reward from the last non-null SetReward call, which ShowRewardInfo describes; while it is
    /// null the info tap does nothing.
    /// </summary>
    private SeasonReward currentReward;

    public void SetReward(SeasonReward reward, SeasonEarnedMilestone.RewardStatus status)
    {
        // Hide everything first so widgets from a previously shown reward do not linger when the
        // view is reused; a null reward leaves the slot blank.
        TurnOffAllObjects();
        if( reward == null )
        {
            return;
        }

        currentReward = reward;

        if( reward.rewardType == SeasonReward.RewardType.Pack )
        {
            BuildPackPreviews( reward.PackStrings() );
        }
        else if( reward.rewardType == SeasonReward.RewardType.Coin )
        {
            coinIcon.gameObject.SetActive( true );
            amountLabel.gameObject.SetActive( true );
            // The n0 format adds group separators and no decimals, so 12500 coins show as x12,500
            // under an English culture.
            amountLabel.text = string.Format( "x{0}", reward.coins.ToString( "n0" ) );
        }
        else if( reward.rewardType == SeasonReward.RewardType.MLBuck )
        {
            buckIcon.gameObject.SetActive( true );
            amountLabel.gameObject.SetActive( true );
            amountLabel.text = string.Format( "x{0}", reward.seltalor.ToString( "n0" ) );
        }
        else if( reward.rewardType == SeasonReward.RewardType.Shard )
        {
            SetShardData( reward.shardType, reward.shardId, reward.shards );
        }
        else if( reward.rewardType == SeasonReward.RewardType.Stadium )
        {
            SetStadiumInfo( reward.stadiumId );
        }

        // Status is applied after the reward branch because it may hide the amount label the
        // branch just showed. Collected dims the slot to half alpha with a checkmark, Unlocked
        // shows the collect button and flare, and any other status shows the lock and keeps the
        // amount visible.
        if( status == SeasonEarnedMilestone.RewardStatus.Collected )
        {
            checkmarkIcon.SetActive( true );
            amountLabel.gameObject.SetActive( false );
            GetComponent<UIWidget>().alpha = 0.5f;
        }
        else if( status == SeasonEarnedMilestone.RewardStatus.Unlocked )
        {
            collectButton.SetActive( true );
            flare.SetActive( true );
            amountLabel.gameObject.SetActive( false );
            GetComponent<UIWidget>().alpha = 1.0f;
        }
        else
        {
            lockIcon.SetActive( true );
            GetComponent<UIWidget>().alpha = 1.0f;
        }
        // Only an unlocked slot is enlarged, to 1.15 times normal scale; every other status resets
        // to 1 so a reused view does not keep the enlarged size.
        transform.localScale = ( status == SeasonEarnedMilestone.RewardStatus.Unlocked ) ? Vector3.one * 1.15f : Vector3.one;
    }

    public void ShowRewardInfo()
    {
        if( currentReward == null )
        {
            return;
        }
        string s = System.String.Empty;

        if( currentReward.rewardType == SeasonReward.RewardType.Pack )
        {
            // Counts packs by their configured PackName rather than by the raw name string; names
            // with no config are skipped.
            Dictionary<string, int> dict = new Dictionary<string, int>();
            foreach( string name in currentReward.PackStrings() )
            {
                PackData pack = CardPackManager.Instance.GetPackConfigByName( name );
                if( pack == null )
                {
                    continue;
                }

                if( dict.ContainsKey( pack.PackName ) )
                {
                    dict[pack.PackName]++;
                }
                else
                {
                    dict.Add( pack.PackName, 1 );
                }
            }

            foreach( KeyValuePair<string, int> pair in dict )
            {
                if( pair.Value > 1 )
                {
                    // Repeated packs get a count and a plural s, single packs just the name, each
                    // followed by a comma; two Gold packs and one Silver give text such as 2
                    // Golds,Silver once the last comma is cut.
                    s += string.Format( "{0} {1}s,", pair.Value, pair.Key );
                }
                else
                {
                    s += string.Format( "{0},", pair.Key );
                }
            }
            // Drops the trailing comma; the length check stops Substring from getting a negative
            // length when no pack resolved and the string is empty.
            if( s.Length > 0 )
            {
                s = s.Substring( 0, s.Length - 1 );
            }
        }
        else if( currentReward.rewardType == SeasonReward.RewardType.Coin )
        {
            s = string.Format( "{0} Coins", currentReward.coins.ToString( "n0" ) );
        }
        else if( currentReward.rewardType == SeasonReward.RewardType.MLBuck )
        {
            s = string.Format( "{0} SeltaLor", currentReward.seltalor.ToString( "n0" ) );
        }
        else if( currentReward.rewardType == SeasonReward.RewardType.Shard )
        {
            // Each shard kind looks up its item to name it and falls back to a generic word when
            // the lookup returns null; the result reads like 25 <name> cards.
            string shardName = string.Empty;
            if( currentReward.shardType == ShardData.ShardType.Player )
            {
                Player player = DatabaseManager.PlayerDb.GetPlayer( currentReward.shardId );
                shardName = player == null ? "player" : player.Name;
            }
            else if( ShardData.IsEquipmentType( currentReward.shardType ) )
            {
                EquipmentStore.eEquipmentType type = ShardManager.ShardToEquipmentTypeConversion( currentReward.shardType );
                IEquipment equi = DatabaseManager.EquipmentDb.GetEquipmentByType( currentReward.shardId, type );
                // Equipment names have the equipment type appended, and without a match the shard
                // type's name is used instead.
                shardName = equi == null ? currentReward.shardType.ToString() : string.Format( "{0} {1}", equi.Name, type.ToString() );
            }
            else if( currentReward.shardType == ShardData.ShardType.Boost )
            {
                IConsumable con = DatabaseManager.ConsumableDb.GetConsumable( currentReward.shardId );
                shardName = con == null ? "boost" : string.Format( "{0} boost", con.Name );
            }
            else if( currentReward.shardType == ShardData.ShardType.Uniform )
            {
                UniformData uni = UniformDataManager.Instance.GetUniformById( currentReward.shardId );
                if( uni == null )
                {
                    shardName = "uniform";
                }
                else if( uni.IsTeamUniform )
                {
                    // Team uniforms are named from the team plus the uniform's spaced name; other
                    // uniforms use their plain name.
                    Team team = DatabaseManager.PlayerDb.TeamStore.GetTeamById( uni.teamId );
                    shardName = string.Format( "{0} {1} Uniform", team.Name, uni.SpacedName );
                }
                else
                {
                    shardName = uni.name;
                }
            }
            s = string.Format( "{0} {1} cards", currentReward.shards, shardName );
        }
        else if( currentReward.rewardType == SeasonReward.RewardType.Stadium )
        {
            StadiumDBData stadium = DatabaseManager.StadiumDB.GetStadiumById( currentReward.stadiumId );
            // Same fallback text as SetStadiumInfo when the stadium id has no database entry.
            s = stadium == null ? "Free Stadium" : string.Format( "Unlock {0}", stadium.Name );
        }

        rewardInfoLabel.text = s;

        FadeInRewardInfo();
        // Unity's Invoke finds CloseRewardInfo by its name string, so renaming that method would
        // silently stop the automatic close after two seconds.
        Invoke( "CloseRewardInfo", 2f );
    }

    private void FadeInRewardInfo()
    {
        UIWidget w = rewardInfoObject.GetComponent<UIWidget>();
        rewardInfoObject.SetActive( true );
        // Resetting alpha to zero before tweening makes the fade always start from transparent,
        // even if the tooltip was already partly visible.
        w.alpha = 0.0f;
        DG.Tweening.DOTween.To( () => { return w.alpha; }, x => { w.alpha = x; }, 1, 0.25f );
    }

    public void CloseRewardInfo()
    {
        // Only fades when the tooltip is showing; the object is deactivated when the 0.25 second
        // fade-out completes, not when it starts.
        if( rewardInfoObject.activeSelf )
        {
            UIWidget w = rewardInfoObject.GetComponent<UIWidget>();
            DG.Tweening.DOTween.To( () => { return w.alpha; }, x => { w.alpha = x; }, 0, 0.25f ).OnComplete( () => rewardInfoObject.SetActive( false ) );
        }
    }

    private void SetStadiumInfo( int stadiumId )
    {
        StadiumDBData stadiumData = DatabaseManager.StadiumDB.GetStadiumById( stadiumId );
        // The preview texture is requested by id whether or not the database has data for the
        // stadium; only the name text falls back.
        stadiumPreviewImage.mainTexture = ContentManagementSystem.CMS_Stadium.GetStadiumTexture( stadiumId, "full" );
        stadiumPreview.SetActive( true );
        stadiumName.text = stadiumData == null ? "Free Stadium" : stadiumData.Name;
    }

    private void BuildPackPreviews( string[] packNames )
    {
        for( int i = 0; i < packNames.Length; i++ )
        {
            PackData data = CardPackManager.Instance.GetPackConfigByName( packNames[i] );
            // A name without config is logged, and its null data is still handed to the pack
            // preview below.
            if( data == null )
                Debug.Log( "***NULL: " + packNames[i] );
            // Index 0 reuses the serialized template; later indices clone it under this view and
            // copy the template's rotation onto the clone.
            GameObject pack = packTexture.gameObject;
            if( i == 0 )
            {
                packTexture.SetPackData( data );
                packTexture.gameObject.SetActive( true );
            }
            else
            {
                pack = NGUITools.AddChild( gameObject, packTexture.gameObject );
                pack.GetComponent<CardPack>().SetPackData( data );
                pack.transform.localRotation = packTexture.transform.localRotation;
            }

            pack.SetActive( true );
            float offset = 5.0f;
            // Packs are spaced 5 units apart and shifted left by half the count times the spacing:
            // with three names, x is -7.5, -2.5 and 2.5.
            float x = (i * offset) - (packNames.Length / 2.0f * offset);
            Vector3 v = new Vector3( x, 0, 0 );
            pack.transform.localPosition = v;
        }
    }

    private void SetShardData( ShardData.ShardType shardType, int shardId, int shardAmount )
    {
        // At most one card is shown per shard type; a type matching none of these branches shows
        // no card but still shows the count.
        if( shardType == ShardData.ShardType.Player )
        {
            playerCard.gameObject.SetActive( true );
            Player player = DatabaseManager.PlayerDb.GetPlayer( shardId );
            playerCard.SetPlayerData( player );
        }
        else if( ShardData.IsEquipmentType( shardType ) )
        {
            equipmentCard.gameObject.SetActive( true );
            EquipmentStore.eEquipmentType type = ShardManager.ShardToEquipmentTypeConversion( shardType );
            IEquipment eqi = DatabaseManager.EquipmentDb.GetEquipmentByType( shardId, type );
            equipmentCard.SetEquipmentData( eqi );
        }
        else if( shardType == ShardData.ShardType.Boost )
        {
            boostCard.gameObject.SetActive( true );
            IConsumable consumable = DatabaseManager.ConsumableDb.GetConsumable( shardId );
            // The second argument is true when ConsumableDb reports the boost as not currently
            // active.
            boostCard.SetConsumableData( consumable, !DatabaseManager.ConsumableDb.IsActive( shardId ), false );
        }
        else if( shardType == ShardData.ShardType.Uniform )
        {
            uniformCard.gameObject.SetActive( true );
            UniformData uniData = UniformDataManager.Instance.GetUniformById( shardId );
            uniformCard.SetJerseyData( uniData );
        }

        // The amount label is turned on here for every shard type; SetReward may hide it again
        // depending on status.
        amountLabel.gameObject.SetActive( true );
        amountLabel.text = string.Format( "x{0}", shardAmount.ToString( "n0" ) );
    }

    /// <summary>
    /// Resets the serialized widgets that SetReward and ShowRewardInfo turn on, so each SetReward
    /// starts from a blank slot.
    /// </summary>
    private void TurnOffAllObjects()
    {
        packTexture.gameObject.SetActive( false );
        buckIcon.gameObject.SetActive( false );
        coinIcon.gameObject.SetActive( false );
        amountLabel.gameObject.SetActive( false );
        playerCard.gameObject.SetActive( false );
        equipmentCard.gameObject.SetActive( false );
        boostCard.gameObject.SetActive( false );
        uniformCard.gameObject.SetActive( false );
        stadiumPreview.SetActive( false );
        rewardInfoObject.SetActive( false );
        lockIcon.SetActive( false );
        checkmarkIcon.SetActive( false );
        collectButton.SetActive( false );
        flare.SetActive( false );
    }
}
