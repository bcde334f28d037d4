/*
 * Builds the inbox screen from InboxManager's unread and read lists and switches between that list
 * and a detail view chosen by message type. Both directions run as coroutines that wait on each
 * widget's Hide and Show. The shared _transitioning flag and _activeMessage keep a second click
 * from starting an overlapping transition. OnAwake wires the list click events, and OnShow resets
 * widgets and flags on every visit.
 */
using System.Collections;
using System.Linq;
using CYVERA.Analytics;
using ObjectPersistence;
using UnityEngine;


public class Inbox : ScreenBase
{
    #region Fields
    [Header("Message Tabs")]
    [SerializeField] InboxMessageList unreadMessageList;
    [SerializeField] InboxMessageList readMessageList;
    [SerializeField] UILabel unreadCountPip;

    [Header("Message Detail Types")]
    [SerializeField] InboxWidget listContainer;
    [SerializeField] InboxMessageDetail[] messageDetailViews;

    /// <summary>
    /// Detail view now on screen; while it is set, row clicks are ignored until ShowMessageList
    /// clears it.
    /// </summary>
    private InboxMessageDetail _activeMessage;
    private bool _transitioning;

    #endregion

    #region Methods
    private void BuildMessageScreen() {
        unreadMessageList.BuildMessageList(InboxManager.Instance.UnreadMessages());
        readMessageList.BuildMessageList(InboxManager.Instance.ReadMessages());

        // The pip is shown only for a nonzero count: 3 unread shows "3", 0 hides it.
        int numUnread = InboxManager.Instance.UnreadMessages().Count;
        unreadCountPip.text = numUnread.ToString();
        NGUITools.SetActive(unreadCountPip.gameObject, numUnread > 0);
    }

    private void HandleMessageActionClick(InboxMessage message) {

        if (_activeMessage != null || _transitioning)
            return;

        StartCoroutine(ShowMessageDetails(message));


    }

    IEnumerator ShowMessageDetails(InboxMessage message) {
        
        // Marked read before a view is looked up, so a message with no matching view still ends up
        // read; the lists show this only after the next rebuild.
        message.MarkAsRead();

        InboxMessageDetail messageView = messageDetailViews.FirstOrDefault(view => view.messageType == message.messageType);


        if (messageView != null)
        {
            _transitioning = true;

            // Content is filled before the list hides, so a view that loads data is ready when it
            // appears.
            yield return messageView.SetMessage(message);
            _activeMessage = messageView;
            
            yield return listContainer.Hide();
            yield return messageView.GetComponent<InboxWidget>().Show();
            
            _transitioning = false;
        }
        else
        {
            Debug.LogWarning("Message type not found.");
        }
    }

    public void CloseMessage() {
        if (_transitioning)
            return; 
        
        StartCoroutine(ShowMessageList());
    }

    IEnumerator ShowMessageList() {
        _transitioning = true;
        
        // Rebuilding first moves a just-read message into the read list before the list is visible
        // again.
        BuildMessageScreen();

        if (_activeMessage != null) {
            yield return _activeMessage.GetComponent<InboxWidget>().Hide();
        }

        yield return listContainer.Show();
        
        
        // Cleared only after the list is shown, so clicks stay blocked for the whole transition.
        _activeMessage = null;

        _transitioning = false;
    }


    #endregion


    #region ScreenBase Methods
    public override void OnAwake() {
        base.OnAwake();

        //Wire up event for showing message detail row
        unreadMessageList.OnMessageClick += HandleMessageActionClick;
        readMessageList.OnMessageClick += HandleMessageActionClick;
    }

    protected override void OnShow() {
        base.OnShow();

        // Every visit starts in list state, whichever view was open when the screen was last left.
        foreach (InboxMessageDetail view in messageDetailViews) {
            view.GetComponent<InboxWidget>().SetHidden(true);
        }
        listContainer.SetHidden(false);
        
        PlayerModelOverlay.FadeOutPreviewTexture();
        BuildMessageScreen();

        // Reset here so an unfinished earlier transition cannot keep blocking clicks.
        _transitioning = false;

        _activeMessage = null;

        AnalyticsManager.TrackState(StateNames.Inbox);
    }

    public override void TransitionIn() {
        base.TransitionIn();
    }

    public override void TransitionInComplete() {
        base.TransitionInComplete();
    }

    public override void TransitionOut() {
        base.TransitionOut();
    }

    public override void TransitionOutComplete() {
        base.TransitionOutComplete();
    }
    #endregion
}
