/*
 * Runs a card-pack opening popup as a small state machine driven by one "next" button. ShowPack
 * records each card's pre-pack balance, queues the pack's cards, hides the reveal templates and
 * subscribes the handlers. HandleNextClick then starts or skips the pack animation, or forwards
 * the tap to the card on screen. Each card is a clone of a template reveal whose
 * PackRevealAnimation reports reveal and leave, and the leave handler shows the next card or, once
 * the queue is empty, saves every card and closes. A rewarded-video or premium-plus upgrade can
 * add bonus cards to the pack and to the queue before they are shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CYVERA.Analytics;
using ObjectPersistence;
using DG.Tweening;

public class PackOpenPopup : MonoBehaviour
{
	/// <summary>
	/// States run in declaration order, and HandleNextClick and HandleLeaveComplete branch on them,
	/// so the order of transitions matters.
	/// </summary>
	private enum PackOpenState
	{
		Intro,
		PackOpen,
		ShowCards,
		CardSummary,
		Outro
	}

	/// <summary>
	/// Raised by ClosePopup just before this popup's GameObject is destroyed.
	/// </summary>
	public event Action OnComplete;

	[SerializeField]
	private UILabel buttonText;

	[Header("Pack Images")]
	[SerializeField]
	private UITexture packTopHalf;
	[SerializeField]
	private UITexture packBottomHalf;
	[SerializeField]
	private CardPack packImage;

	[Header("Buttons")]
	[SerializeField]
	private GameObject nextCardButton;
	[SerializeField]
	private GameObject upgradePackButton;
	[SerializeField]
	private SeasonPassTicketView premiumPlusIsActiveIcon;

	[SerializeField]
	private SeasonPassTicketView premiumPlusIncentive;

	[Header("Reveal Prefabs")]
	[SerializeField]
	private PlayerCardReveal playerReveal;
	[SerializeField]
	private EquipmentCardReveal equipmentReveal;
	[SerializeField]
	private BoostCardReveal boostReveal;
	[SerializeField]
	private CurrencyCardReveal currencyReveal;
	[SerializeField]
    private JerseyCardReveal jerseyReveal;

	[Header("Animators")]
	[SerializeField]
	private CardPackAnim cardPackAnim;
	[SerializeField]
	private PackRevealAnimation playerCardAnimator;
	[SerializeField]
	private PackRevealAnimation equipmentCardAnimator;
	[SerializeField]
	private PackRevealAnimation boostCardAnimator;
	[SerializeField]
	private PackRevealAnimation jerseyCardAnimator;
	[SerializeField]
	private PackRevealAnimation currencyCardAnimator;
	[SerializeField]
	private PackUpgradeFX packUpgradeEffects;
	/// <summary>
	/// Animator of the cloned card currently on screen; null until the first card is shown, which
	/// HandleNextClick checks before forwarding a tap.
	/// </summary>
	private PackRevealAnimation currentRevealingAnimator;

	[Header("Summary")]
	[SerializeField]
	private PackSummaryScreen summaryScreen;

	/// <summary>
	/// Cards not yet shown; UpgradePack enqueues new bonus cards here, so bonus cards appear only
	/// if added before the queue runs out.
	/// </summary>
	private Queue<ShardCardData> currentCards;
	private PackData currentPackData;
	private ShardCardPack currentCardPack;
	private ShardCardData currentCardData;
	private ICardReveal currentReveal;
	/// <summary>
	/// Set to Intro by ShowPack, PackOpen by FirePackOpenAnimation, ShowCards after the pack
	/// animation, CardSummary when the last card is revealed, and Outro by ShowSummary.
	/// </summary>
	private PackOpenState packOpenState;

	[Header("Sound")]
	[SerializeField]
	private string packInitSFX = "SFX_TargetMultiplier5";

	/// <summary>
	/// Entry point; must be called before any click handler, because they all read the fields set
	/// here.
	/// </summary>
	public void ShowPack(PackData packData, ShardCardPack cardPack)
	{
		currentPackData = packData;
		currentCardPack = cardPack;
		
		// Stores each card's balance before the pack is applied: user coins or SeltaLor for
		// currency cards, otherwise the shard count from ShardManager; a card whose shard lookup
		// returns null keeps its existing start value.
		foreach (ShardCardData data in currentCardPack.shardCards)
		{
			if (data.type == ShardData.ShardType.Coins)
			{
				data.itemShardStart = DatabaseManager.ActiveUser.Coins;
			}
			else if (data.type == ShardData.ShardType.SeltaLor)
			{
				data.itemShardStart = DatabaseManager.ActiveUser.SeltaLor;
			}
			else
			{
				ShardData shardData = ShardManager.Instance.GetShardByTypeAndId(data.type, data.id);
				if (shardData != null)
				{
					data.itemShardStart = shardData.Shards;
				}
			}
		}

		// The queue holds the same card objects that were just given start values, so reveals see
		// those values.
		currentCards = new Queue<ShardCardData>(cardPack.shardCards);

		// The reveal objects are templates that are cloned per card, so they stay hidden.
		NGUITools.SetActive(playerReveal.gameObject, false);
		NGUITools.SetActive(equipmentReveal.gameObject, false);
		NGUITools.SetActive(boostReveal.gameObject, false);
		NGUITools.SetActive(jerseyReveal.gameObject, false);
        NGUITools.SetActive(currencyReveal.gameObject, false);
		NGUITools.SetActive(summaryScreen.gameObject, false);

		SetPackImages(packData);

		cardPackAnim.SetAnimTier(packData.level);
		NGUITools.SetActive(packImage.gameObject, true);

		NGUITools.SetActive(nextCardButton, true);

		packOpenState = PackOpenState.Intro;

		// Handlers are added with += on every ShowPack call, so calling it twice on one popup
		// subscribes them twice.
		cardPackAnim.OnPackOpenAnimComplete += PackOpenAnimComplete;

		playerCardAnimator.OnRevealComplete += HandleRevealComplete;
		equipmentCardAnimator.OnRevealComplete += HandleRevealComplete;
		boostCardAnimator.OnRevealComplete += HandleRevealComplete;
		currencyCardAnimator.OnRevealComplete += HandleRevealComplete;
		jerseyCardAnimator.OnRevealComplete += HandleRevealComplete;

		playerCardAnimator.OnLeaveComplete += HandleLeaveComplete;
		equipmentCardAnimator.OnLeaveComplete += HandleLeaveComplete;
		boostCardAnimator.OnLeaveComplete += HandleLeaveComplete;
		currencyCardAnimator.OnLeaveComplete += HandleLeaveComplete;
		jerseyCardAnimator.OnLeaveComplete += HandleLeaveComplete;

		// The summary screen's completion goes through the same leave handler, so it is routed by
		// packOpenState.
		summaryScreen.OnSummaryComplete += HandleLeaveComplete;

		buttonText.text = "OPEN PACK!";

		AudioController.Play(packInitSFX);
		
		// Runs last because it reads currentCardPack.upgraded, which is set above.
		SetUpUpgrade();
	}

	/// <summary>
	/// Dispatch order matters: Coins, SeltaLor and Boost are checked before IsEquipment, then
	/// Uniform, and any card type not matched is shown as a player card.
	/// </summary>
	private void ShowCardData(ShardCardData cardData)
	{
		currentCardData = cardData;
		

		NGUITools.SetActive(playerReveal.gameObject, false);
		NGUITools.SetActive(equipmentReveal.gameObject, false);
		NGUITools.SetActive(boostReveal.gameObject, false);
		NGUITools.SetActive(jerseyReveal.gameObject, false);
        NGUITools.SetActive(currencyReveal.gameObject, false);

		if (cardData.type == ShardData.ShardType.Coins)
		{
			ShowCurrencyCard(cardData, Currency.Type.Coins);
			return;
		}
		else if (cardData.type == ShardData.ShardType.SeltaLor)
		{
			ShowCurrencyCard(cardData, Currency.Type.SeltaLor);
			return;
		}
        else if (cardData.type == ShardData.ShardType.Boost)
		{
			ShowBoostCard(cardData);
			return;
		}
		else if (cardData.IsEquipment())
		{
			ShowEquipmentCard(cardData);
			return;
        }
        else if (cardData.type == ShardData.ShardType.Uniform)
        {
            ShowJerseyCard(cardData);
            return;
        }
		else
		{
			ShowPlayerCard(cardData);
		}
	}

	private void SetPackImages(PackData packData)
	{
		packImage.SetPackData(packData);

		packTopHalf.mainTexture = CardPack.GetPackTexture(packData.packIcon, CardPack.TOP);
		packBottomHalf.mainTexture = CardPack.GetPackTexture(packData.packIcon, CardPack.BOTTOM);
	}

	private void ShowCurrencyCard(ShardCardData cardData, Currency.Type currencyType)
	{
		// Clones the template as a child of this popup at the template's local position and
		// activates the clone, since the template itself is hidden.
		GameObject cardDataGO = NGUITools.AddChild( gameObject, currencyReveal.gameObject );
		cardDataGO.transform.localPosition = currencyReveal.transform.localPosition;

		NGUITools.SetActive( cardDataGO, true);

		CurrencyCardReveal cardReveal = cardDataGO.GetComponent<CurrencyCardReveal>();
		cardReveal.SetCurrencyData(currencyType, cardData.shards);

		// The clone's animator becomes the current one so HandleNextClick taps reach it, and its
		// reveal and leave events drive the flow.
		currentRevealingAnimator = cardReveal.GetComponent<PackRevealAnimation>();
		currentRevealingAnimator.OnRevealComplete += HandleRevealComplete;
		currentRevealingAnimator.OnLeaveComplete += HandleLeaveComplete;
		currentRevealingAnimator.StartRevealAnimationSequence();

		currentReveal = cardReveal;
	}

	private void ShowPlayerCard(ShardCardData cardData)
	{
		GameObject cardDataGO = NGUITools.AddChild( gameObject, playerReveal.gameObject );
		cardDataGO.transform.localPosition = playerReveal.transform.localPosition;

		NGUITools.SetActive( cardDataGO, true);

		PlayerCardReveal cardReveal = cardDataGO.GetComponent<PlayerCardReveal>();
		cardReveal.SetIncomingCardData(cardData);
		// The player is looked up by the card's id in the player database.
		cardReveal.SetPlayerData(DatabaseManager.PlayerDb.GetPlayer(cardData.id), false, false);

		currentRevealingAnimator = cardReveal.GetComponent<PackRevealAnimation>();
		currentRevealingAnimator.OnRevealComplete += HandleRevealComplete;
		currentRevealingAnimator.OnLeaveComplete += HandleLeaveComplete;
		currentRevealingAnimator.StartRevealAnimationSequence();

		currentReveal = cardReveal;
	}
    
    private void ShowJerseyCard(ShardCardData cardData)
	{
		GameObject cardDataGO = NGUITools.AddChild( gameObject, jerseyReveal.gameObject );
		cardDataGO.transform.localPosition = jerseyReveal.transform.localPosition;

		NGUITools.SetActive( cardDataGO, true);

		JerseyCardReveal cardReveal = cardDataGO.GetComponent<JerseyCardReveal>();
		cardReveal.SetIncomingCardData(cardData);
		// The uniform is looked up by the card's id.
		cardReveal.SetUniformData(ObjectPersistence.UniformDataManager.Instance.GetUniformById(cardData.id), false, false);

		currentRevealingAnimator = cardReveal.GetComponent<PackRevealAnimation>();
		currentRevealingAnimator.OnRevealComplete += HandleRevealComplete;
		currentRevealingAnimator.OnLeaveComplete += HandleLeaveComplete;
		currentRevealingAnimator.StartRevealAnimationSequence();

		currentReveal = cardReveal;
	}


	private void ShowEquipmentCard(ShardCardData cardData)
	{
		GameObject cardDataGO = NGUITools.AddChild( gameObject, equipmentReveal.gameObject );
		cardDataGO.transform.localPosition = equipmentReveal.transform.localPosition;

		NGUITools.SetActive( cardDataGO, true);

		EquipmentCardReveal cardReveal = cardDataGO.GetComponent<EquipmentCardReveal>();
		cardReveal.SetIncomingCardData(cardData);
		// Equipment is looked up by id plus the equipment type that ShardManager derives from the
		// card's shard type.
		cardReveal.SetEquipmentData(DatabaseManager.EquipmentDb.GetEquipmentByType(cardData.id, ShardManager.ShardToEquipmentTypeConversion(cardData.type)), false, false);

		currentRevealingAnimator = cardReveal.GetComponent<PackRevealAnimation>();
		currentRevealingAnimator.OnRevealComplete += HandleRevealComplete;
		currentRevealingAnimator.OnLeaveComplete += HandleLeaveComplete;
		currentRevealingAnimator.StartRevealAnimationSequence();

		currentReveal = cardReveal;
	}

	private void ShowBoostCard(ShardCardData cardData)
	{
		GameObject cardDataGO = NGUITools.AddChild( gameObject, boostReveal.gameObject );
		cardDataGO.transform.localPosition = boostReveal.transform.localPosition;

		NGUITools.SetActive( cardDataGO, true);

		BoostCardReveal cardReveal = cardDataGO.GetComponent<BoostCardReveal>();
		cardReveal.SetIncomingCardData(cardData);

		IConsumable boost = DatabaseManager.ConsumableDb.GetConsumable(cardData.id);
		// The second argument is true only when the consumable's type is Passive.
		cardReveal.SetConsumableData(boost, boost.Type == ConsumableStore.eType.Passive);

		currentRevealingAnimator = cardReveal.GetComponent<PackRevealAnimation>();
		currentRevealingAnimator.OnRevealComplete += HandleRevealComplete;
		currentRevealingAnimator.OnLeaveComplete += HandleLeaveComplete;
		currentRevealingAnimator.StartRevealAnimationSequence();

		currentReveal = cardReveal;
	}

	/// <summary>
	/// Hides the next, upgrade and premium-plus controls, so the upgrade can no longer be started
	/// once the pack opens.
	/// </summary>
	private void FirePackOpenAnimation()
	{
		packOpenState = PackOpenState.PackOpen;

		NGUITools.SetActive(nextCardButton, false);
		NGUITools.SetActive(upgradePackButton, false);
		NGUITools.SetActive(premiumPlusIsActiveIcon.gameObject, false);

		cardPackAnim.RunPackOpenAnimation();
	}

	private void SkipPackOpenAnimation()
	{
		cardPackAnim.SkipPackOpenAnim();
	}

	/// <summary>
	/// Subscribed to the pack animation's completion in ShowPack; switches to ShowCards and shows
	/// the first card.
	/// </summary>
	public void PackOpenAnimComplete()
	{
		Debug.Log("PackOpenAnimComplete");

		packOpenState = PackOpenState.ShowCards;
		buttonText.text = "NEXT";
		ShowNextCard();
	}

	/// <summary>
	/// Dequeue throws on an empty queue, so this must run only while cards remain;
	/// HandleLeaveComplete calls it only in ShowCards, and the state leaves ShowCards once the
	/// queue empties.
	/// </summary>
	private void ShowNextCard()
	{
		ShardCardData currentCardData = currentCards.Dequeue();

		ShowCardData(currentCardData);

		// The pack image is hidden once the last card has been taken from the queue.
		if (currentCards.Count == 0)
		{
			NGUITools.SetActive(packImage.gameObject, false);
		}
	}

	/// <summary>
	/// Brings the next button back and, for currency cards, bumps the displayed balance with the
	/// Fake methods. The flag passed to UpdateStats is true when the reveal was not skipped. When
	/// no cards remain it switches to CardSummary, so the next leave ends the sequence.
	/// </summary>
	private void HandleRevealComplete(bool skipped)
	{
		NGUITools.SetActive(nextCardButton, true);

		
		if (currentCardData.type == ShardData.ShardType.Coins)
		{
			DatabaseManager.ActiveUser.FakeCoinIncrease(currentCardData.shards);
		}
		else if (currentCardData.type == ShardData.ShardType.SeltaLor)
		{
			DatabaseManager.ActiveUser.FakeBuckIncrease(currentCardData.shards);
		} 

		if (currentCardData != null)
		{
			currentReveal.UpdateStats(!skipped);
		}

		if (currentCards.Count <= 0)
		{
			packOpenState = PackOpenState.CardSummary;
		}

		if (skipped)
		{
			currentReveal.SetSkipped();
		}
	}

	/// <summary>
	/// Called when a card leaves or the summary completes: ShowCards shows another card,
	/// CardSummary saves and closes, and Outro closes.
	/// </summary>
	private void HandleLeaveComplete()
	{
		if (packOpenState == PackOpenState.ShowCards)
		{
			ShowNextCard();
		}
		else if (packOpenState == PackOpenState.CardSummary)
		{
			ShowSummary();
		}
		else if (packOpenState == PackOpenState.Outro)
		{
			ClosePopup();
		}
	}
 
	/// <summary>
	/// Persists every card and then closes the popup; the summary screen is never activated on this
	/// path.
	/// </summary>
	private void ShowSummary()
	{
		SaveAllCardDataToDisk();

		ClosePopup();

		packOpenState = PackOpenState.Outro;
	}

	/// <summary>
	/// Iterates currentCardPack.shardCards, which also includes bonus cards added by UpgradePack.
	/// Each card's shards and objectives are recorded, the pack is removed from the unopened list,
	/// and the user list is saved; tracker data is sent only when online.
	/// </summary>
	private void SaveAllCardDataToDisk()
	{
		foreach (ShardCardData cardData in currentCardPack.shardCards)
		{
			ShardManager.Instance.AddShardsSilent(cardData);
			ObjectivesManager.Instance.CollectCards(cardData);
		}

		ObjectivesManager.Instance.OpenPack(currentCardPack.packName);

		CardPackManager.Instance.ClearUnopenedPack(currentCardPack);

		DatabaseManager.UserDb.SaveList();

		if (DerbyNetwork.Instance.HasInternetConnection())
		{
			DerbyNetwork.Instance.UpdateUserTrackerData();
		}
	}

	private void ClosePopup()
	{
		if (this.OnComplete != null)
		{
			this.OnComplete();
		}

		// Destroying the popup ends the sequence, so OnComplete listeners must not rely on this
		// object afterwards.
		Destroy( this.gameObject);
	}

	public void OnPremiumIncentiveClick()
	{
		string body = Localization.instance.Get("$SeasonPass_PackIncentive");
		string title = Localization.instance.Get("$SeasonPass_PackIncentive_Title");

		ModalPopup popup = PopupFactory.CreateModalPopup(body, title, PopupButtons.OK);
		popup.GetResult(result => popup.Close());
	}

	public void OnPremiumBonusClick()
	{
		// Rounds up the scaled card count; for example, a totalNumber of 5 with a modifier of 0.5
		// gives 2.5, which becomes 3.
		int numCards = Mathf.CeilToInt(currentPackData.totalNumber * CardPackManager.Instance.GetPackUpgradeModifier(currentPackData.level));

		string title = Localization.instance.Get("$SeasonPass_PackReward_Title");
		string body = string.Format(Localization.instance.Get("$SeasonPass_PackReward"), numCards);

		ModalPopup popup = PopupFactory.CreateModalPopup(body, title, PopupButtons.OK);
		popup.GetResult(result => popup.Close());
	}

	/// <summary>
	/// Fades the premium-plus icon in over 0.25s after a 0.25s delay, pulses it, then upgrades the
	/// pack automatically unless it is already upgraded.
	/// </summary>
	private void ShowSeasonPassPlusBonus()
	{
		var widget = premiumPlusIsActiveIcon.GetComponent<UIWidget>();
		widget.alpha = 0f;
		NGUITools.SetActive(premiumPlusIsActiveIcon.gameObject, true);

		var sequence = DOTween.Sequence();
		sequence.SetDelay(0.25f);
		DG.Tweening.TweenSettingsExtensions.Append(sequence, DOTween.To(() => widget.alpha, (float alpha) => widget.alpha = alpha, 1f, 0.25f));
		// Scales the icon to 1.5 times its size over 0.1s with two yoyo loops, so it grows once
		// and returns to its original size.
		DG.Tweening.TweenSettingsExtensions.Append(sequence, DG.Tweening.TweenSettingsExtensions.SetLoops(DG.Tweening.TweenSettingsExtensions.SetEase(DG.Tweening.ShortcutExtensions.DOScale(premiumPlusIsActiveIcon.transform, premiumPlusIsActiveIcon.transform.localScale * 1.5f, 0.1f), DG.Tweening.Ease.InOutSine), 2, DG.Tweening.LoopType.Yoyo));
		DG.Tweening.TweenSettingsExtensions.AppendCallback(sequence, () =>
		{
			if (!currentCardPack.upgraded)
			{
				int numCards = Mathf.CeilToInt(currentPackData.totalNumber * CardPackManager.Instance.GetPackUpgradeModifier(currentPackData.level));
				UpgradePack(numCards);
			}
		});
		sequence.Play();
	}

	/// <summary>
	/// Premium-plus owners get the automatic upgrade; everyone else sees the upgrade button only
	/// when ShouldShowPackUpgrade allows it.
	/// </summary>
	private void SetUpUpgrade()
	{
		premiumPlusIsActiveIcon.gameObject.SetActive(false);

        bool hasVideoAd = AdManager.IsRewardedVideoAvailable(string.Empty) && !currentCardPack.upgraded;
		bool allowVideoAdUpgrades = OnboardingFlowManager.Instance.IsInTutorialMode == false;

		var seasonProgress = DatabaseManager.ActiveUser.GetActiveSeasonProgress();
		if (seasonProgress == null || seasonProgress.premiumPlusPurchased == false)
		{
			NGUITools.SetActive(upgradePackButton, ShouldShowPackUpgrade());
		}
		else
		{
			NGUITools.SetActive(upgradePackButton, false);
			ShowSeasonPassPlusBonus();
		}
	}

	/// <summary>
	/// Generates the extra cards and merges them into the pack, marking each as a bonus card. Cards
	/// for which AddShardCardData returns true are not queued again; the others are queued for
	/// display. Setting upgraded blocks a second upgrade through the button or the premium
	/// callback, and the user list is saved right away.
	/// </summary>
	private void UpgradePack(int numCards)
	{
		ShardCardPack upgradeCardPack = CardPackManager.Instance.GenerateExtraCards(currentPackData, numCards, true);

		foreach (ShardCardData cardData in upgradeCardPack.shardCards)
		{
			bool isExistingCardData = currentCardPack.AddShardCardData(cardData);
			cardData.isBonusCard = true;

			if (!isExistingCardData)
			{
				currentCards.Enqueue(cardData);
			}
		}

		currentCardPack.upgraded = true;
		DatabaseManager.UserDb.SaveList();

		packUpgradeEffects.ShowUpgrade(numCards);
	}

	private bool ShouldShowPackUpgrade()
	{
		// True only outside tutorial mode, when a rewarded video is available and the pack has not
		// been upgraded.
		return !OnboardingFlowManager.Instance.IsInTutorialMode && AdManager.IsRewardedVideoAvailable(string.Empty) && !currentCardPack.upgraded;
	}

	/// <summary>
	/// Hides the button first so it cannot be tapped twice. OK plays a rewarded video and upgrades
	/// only on success, showing an error on failure, while Cancel is tracked as a decline. The
	/// confirm popup is closed in every case.
	/// </summary>
	public void OnPackUpgradeClick()
	{
		NGUITools.SetActive(upgradePackButton, false);

		int numCards = Mathf.CeilToInt(currentPackData.totalNumber * CardPackManager.Instance.GetPackUpgradeModifier(currentPackData.level));
		string body = string.Format(Localization.instance.Get("$CardPack_UpgradeConfirm"), numCards);
		string title = Localization.instance.Get("$CardPack_UpgradeConfirmTitle");

		ModalPopup popup = PopupFactory.CreateModalPopup(body, title, PopupButtons.OKCancel);
		popup.GetResult(result =>
		{
			if (result == PopupResult.OK)
			{
				AdManager.ShowRewardVideo((bool success) =>
				{
					if (success)
					{
						UpgradePack(numCards);

                        // Track the success
						AnalyticsManager.TrackPackVideoUpgrade(currentPackData.PackName);
					}
					else
					{
						PopupFactory.ShowVideoAdError(null);

                        // Track the failure
                        AnalyticsManager.TrackPackVideoUpgradeFail(currentPackData.PackName);
					}
                }, AdManager.Placements.PACK_UPGRADE);
			}
			else
			{
				// Track the Decline.
				AnalyticsManager.TrackPackVideoUpgradeDecline(currentPackData.PackName);
			}
			
			popup.Close();
		});
	}

	/// <summary>
	/// The single button's meaning depends on the state, and taps in Outro do nothing.
	/// </summary>
	public void HandleNextClick()
	{
		if (packOpenState == PackOpenState.Intro)
		{
			FirePackOpenAnimation();
		}
		else if (packOpenState == PackOpenState.PackOpen)
		{
			SkipPackOpenAnimation();
		}
		else if (packOpenState == PackOpenState.ShowCards || packOpenState == PackOpenState.CardSummary)
		{
			if (currentRevealingAnimator != null)
			{
				// The button is hidden until the current reveal finishes, when
				// HandleRevealComplete shows it again.
				NGUITools.SetActive(nextCardButton, false);
				currentRevealingAnimator.HandleNextClick();
			}
		}
		else if (packOpenState == PackOpenState.Outro)
		{
			// Ignore
		}
	}
}
