/*
 * Defines the detail views that Inbox chooses by messageType. The base SetMessage stores the
 * message in m_message and yields one frame. Each subclass yields to the base first and only then
 * fills its widgets, so m_message is already set when they read it. The interstitial view also
 * sets up its claim state and does not finish until its image callback has run.
 */
using System.Collections;
using ObjectPersistence;
using UnityEngine;

public class InboxMessageBasic : InboxMessageDetail
{
    #region Fields
    [SerializeField] UILabel messageTitle;
    [SerializeField] UILabel messageFull;
    [SerializeField] UILabel messageDate;
    [SerializeField] CircleClock messageExpiration;

    #endregion


    #region Methods
    public override IEnumerator SetMessage(InboxMessage message) {
        yield return base.SetMessage(message);

        messageTitle.text = message.title;
        messageFull.text = message.message;
        // "d" is the .NET short date pattern, so the format follows the current culture.
        messageDate.text = message.MessageDate.ToString("d");

        // Without an expiration the countdown clock is hidden rather than left showing old values.
        if (message.HasExpiration()) {
            messageExpiration.gameObject.SetActive(true);
            messageExpiration.SetTimeRemaining(
                m_message.ActiveTimePeriod(),
                m_message.TimeRemaining()
            );
        } else {
            messageExpiration.gameObject.SetActive(false);
        }
    }

    #endregion
}

public class InboxMessageDetail : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Inbox matches this against a message's type, so each type should have exactly one view.
    /// </summary>
    public InboxMessage.MessageType messageType;

    protected InboxMessage m_message;

    #endregion


    #region Methods
    public virtual IEnumerator SetMessage(InboxMessage message) {
        m_message = message;
        yield return null;
    }

    #endregion
}

public class InboxMessageInterstitial : InboxMessageDetail
{
    #region Fields
    [SerializeField] CircleClock messageExpiration;
    [SerializeField] GameObject claimButton;
    [SerializeField] GameObject claimedGraphic;
    [SerializeField] UITexture interstitialGraphic;

    #endregion


    #region Methods
    public override IEnumerator SetMessage(InboxMessage message) {
        yield return base.SetMessage(message);

        if (message.HasExpiration()) {
            messageExpiration.gameObject.SetActive(true);
            messageExpiration.SetTimeRemaining(
                m_message.ActiveTimePeriod(),
                m_message.TimeRemaining()
            );
        } else {
            messageExpiration.gameObject.SetActive(false);
        }

        // A message with no packs has nothing to claim, so both claim widgets are hidden;
        // otherwise the collected flag shows exactly one of them.
        if (message.packs == null ||
            message.packs.Count == 0) {
            claimButton.SetActive(false);
            claimedGraphic.SetActive(false);

        } else {
            
            claimButton.SetActive(!message.collected);
            claimedGraphic.SetActive(message.collected);
        }

        // Set up image
        bool isLoading = true;

        // The callback clears isLoading, so the wait loop below ends only once the texture is
        // assigned; if the callback runs synchronously, the loop is skipped.
        InterstitialManager.Instance.GetInterstitialImage(
            message.interstitialId,
            tex => {
                interstitialGraphic.mainTexture = tex;
                isLoading = false;
            }
        );

        // Wait for image
        while (isLoading) {
            yield return null;
        }
    }

    public void ClickClaim() {
        // On success, SetMessage is rerun to swap the claim button for the claimed graphic; this
        // also requests the image again.
        if (InboxManager.Instance.TryCollectPackReward(m_message)) {
            StartCoroutine(SetMessage(m_message));

        } else {
            ModalPopup popup = PopupFactory.CreateModalErrorPopup("This reward has already been collected.", PopupButtons.OK);
            // Any popup result simply closes it.
            popup.GetResult(
                result => {
                    popup.Close();
                }
            );
        }
    }
    #endregion
}
