using System;
using ObjectPersistence;
using UnityEngine;

///<summary>
///Mini-view showing a message details. Populated by our inbox
///</summary>
public class InboxMessageView : MonoBehaviour {
	[Header("Message Objects")]
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel messagePreviewLabel;
	[SerializeField] private GameObject actionButton;
	[SerializeField] private UILabel messageDate;
	[SerializeField] private CircleClock expirationClock;

	[Header("Data")]
	[SerializeField] private InboxMessage message;

	public event Action<InboxMessage> OnActionButtonClick;

	public void SetMessageData(InboxMessage messageData) {
		message = messageData;


		//Populate with message data
		titleLabel.text = Utilities.RestrictLength(message.title, 35, true);
		
		messagePreviewLabel.text = Utilities.RestrictLength(message.message, 35, true);

		//Show remaining time if exists
		messageDate.text = message.MessageDate.ToString("d");
		if(message.HasExpiration()) {
			expirationClock.SetTimeRemaining(message.ActiveTimePeriod(), message.TimeRemaining());
			NGUITools.SetActive(expirationClock.gameObject, true);
		} else {
			NGUITools.SetActive(expirationClock.gameObject, false);
		}
	}

	//Called by our action button when clicked
	public void FireActionButtonClick() {
		// With no listener the click does nothing, not even a redraw.
		if(OnActionButtonClick != null) {
			OnActionButtonClick.Invoke(message);

			// Redraw from the same message so any state the handler changed shows in the view.
			SetMessageData(message);
		}
	}

	private static readonly string UNREAD_SPACES = "        ";
}
