/*
 * Shows one inbox list: it destroys the old rows, then adds one row per message as a child of a
 * UIGrid, or shows an empty label if there are none. Each row's action click is passed on through
 * OnMessageClick, which Inbox subscribes to.
 */
using System;
using System.Collections.Generic;
using ObjectPersistence;
using UnityEngine;


public class InboxMessageList : MonoBehaviour
{
    #region Fields
    public event Action<InboxMessage> OnMessageClick;

    [SerializeField] UILabel emptyMessage;
    [SerializeField] UIGrid messageParent;
    [SerializeField] UIScrollView scrollView;
    
    [SerializeField] GameObject inboxMessagePrefab;
    
    List<InboxMessageView> messageViews = new List<InboxMessageView>();
    #endregion
    
    #region Methods
    public void BuildMessageList(List<InboxMessage> messageList) {
        ClearAllMessages();

        // A null list and an empty list are treated the same.
        if (messageList == null || messageList.Count == 0) {
            NGUITools.SetActive(emptyMessage.gameObject, true);
            NGUITools.SetActive(messageParent.gameObject, false);
            
            

        } else {
            NGUITools.SetActive(emptyMessage.gameObject, false);
            NGUITools.SetActive(messageParent.gameObject, true);

            foreach (InboxMessage message in messageList) {
                GameObject childObject = NGUITools.AddChild(messageParent.gameObject, inboxMessagePrefab);
                
                InboxMessageView view = childObject.GetComponent<InboxMessageView>();
                view.SetMessageData(message);
                view.OnActionButtonClick += HandleMessageActionClick;
                messageViews.Add(view);
            }
        }

        // Unity's Destroy takes effect only at the end of the frame, so the old rows still count
        // in this layout pass; the pass invoked for the next frame lays the grid out without them.
        messageParent.Reposition();
        scrollView.ResetPosition();
        RepositionOnNextFrame();
    }

    private void ClearAllMessages() {
        foreach (Transform child in messageParent.transform) {
            Destroy(child.gameObject);
        }
        
        messageViews.Clear();
    }

    void Reposition () {
        messageParent.Reposition();
    }

    void RepositionOnNextFrame() {
        // Invoke finds the method by its string name, so renaming Reposition silently breaks this
        // call.
        Invoke("Reposition", 0f);
    }

    void HandleMessageActionClick(InboxMessage message) {
        // With no subscribers the click is dropped.
        if (OnMessageClick != null) {
            OnMessageClick(message);
        }
    }
    #endregion
}
