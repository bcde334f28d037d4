/*
 * Fills a card-pack reward panel from an inbox message: title, body, short date, an expiration
 * clock shown only when the message expires, and the first listed pack's art. A collected message
 * dims the right box and swaps the claim button and flare for the claimed graphic. Claiming asks
 * the inbox manager to collect; success redraws the panel, failure shows an error popup.
 */
using System.Collections;
using ObjectPersistence;
using UnityEngine;
///<summary>
///Inbox message detail panel showing a claimable card pack reward
///</summary>
public class InboxMessagePack : InboxMessageDetail {
	[SerializeField] private UILabel messageTitle;
	[SerializeField] private UILabel messageFull;
	[SerializeField] private UILabel messageDate;
	[SerializeField] private CircleClock messageExpiration;
	[SerializeField] private CardPack packImage;
	[SerializeField] private GameObject packFlare;
	[SerializeField] private GameObject claimButton;
	[SerializeField] private GameObject claimedGraphic;
	[SerializeField] private UIWidget rightBox;

	///<summary>
	///Populate this panel with an existing set of data
	///</summary>
	public override IEnumerator SetMessage(InboxMessage message) {
		// Base setup finishes before any label is filled.
		yield return base.SetMessage(message);
		messageTitle.text = message.title;
		messageFull.text = message.message;
		messageDate.text = message.MessageDate.ToString("d");
		if(message.HasExpiration()) {
			messageExpiration.gameObject.SetActive(true);
			messageExpiration.SetTimeRemaining(message.ActiveTimePeriod(), message.TimeRemaining());
		} else {
			messageExpiration.gameObject.SetActive(false);
		}

		// Only the first pack name is used; an empty packs collection throws here, before the
		// claim state is drawn.
		PackData packData = CardPackManager.Instance.GetPackConfigByName(message.packs[0]);
		packImage.SetPackData(packData);

		if(message.collected) {
			rightBox.alpha = 0.5f;
			claimButton.SetActive(false);
			packFlare.SetActive(false);
			claimedGraphic.SetActive(true);
		} else {
			rightBox.alpha = 1.0f;
			claimButton.SetActive(true);
			packFlare.SetActive(true);
			claimedGraphic.SetActive(false);
		}
	}

	public void ClickClaim() {
		if(InboxManager.Instance.TryCollectPackReward(m_message)) {
			// Reruns the full population so the collected state is redrawn.
			StartCoroutine(SetMessage(m_message));
		} else {
			var popup = PopupFactory.CreateModalErrorPopup("This reward has already been collected.", PopupButtons.OK);
			// Any button result just closes the popup.
			popup.GetResult((PopupResult result) => {
				popup.Close();
			});
		}
	}
}
