using UnityEngine;

/// <summary>
/// This screen is unique in that it is added on top of whatever screen is active
/// It is hidden either by its own close button or by the app
/// </summary>
public class PopupDraggableContent : ScreenBase
{
    public GameObject m_tickets;                //the tickets content holder
    public GameObject m_coins;                  //the coins content holder
    public GameObject m_SeltaLor;                //the SeltaLor content holder

    public UILabel m_screenTitle;               //title of the popup changes based on current screen

    public UIDragScrollView m_dragPanelContents;    //UIDragScrollView moves with the popup, but needs a reference to the scrollview

    private string[] m_screenTitles = { "PURCHASE TICKETS", "PURCHASE COINS", "PURCHASE SELTALOR" };     //the title per screen

    public delegate void OnPopupClosed();

    //have to use a list for the stack because it needs to be iterated to change the popup state when clicking back
    private System.Collections.Generic.List<string> m_popupStack = new System.Collections.Generic.List<string>();

    public OnPopupClosed OnPopupClosedCallback { set { m_popupStackCallbacks.Clear(); m_popupStackCallbacks.Add(value); } }

    //a screen asks to pop up, and gives a callback for when the popup is closed using OnPopupClosedCallback
    private System.Collections.Generic.List<OnPopupClosed> m_popupStackCallbacks = new System.Collections.Generic.List<OnPopupClosed>();

    private bool m_goingBackInStack = false;        //if going to previous popup state we don't want to clear the stack

    //called when a popup is shown persistently
    public override void TransitionIn()
    {
        base.TransitionIn();

        //always called first as a base
        NGUITools.SetActive(m_tickets, false);
        NGUITools.SetActive(m_coins, false);
        NGUITools.SetActive(m_SeltaLor, false);

        //ask player prefs for the last set popup state
        string type = PlayerPrefs.GetString("PopupState", "SeltaLor");
        // The state is consumed on read, so a later show with no new PopupState falls back to
        // "SeltaLor".
        PlayerPrefs.DeleteKey("PopupState");

        //if we aren't going back in the state stack, add state
        if (m_goingBackInStack == false)
        {
            // A fresh show drops any earlier history and starts the stack with this state.
            m_popupStack.Clear();
            m_popupStack.Add(type);
        }

        //we have checked so now we can set it back to false
        m_goingBackInStack = false;

        // With an unrecognised type, all three holders stay hidden and the title keeps its old
        // text.
        if (type == "Tickets")
        {
            m_screenTitle.text = m_screenTitles[0];
            NGUITools.SetActive(m_tickets, true);
            // The drag view is pointed at the visible content's scroll view, so drags act on the
            // list being shown.
            m_dragPanelContents.scrollView = m_tickets.GetComponentInChildren<UIScrollView>();
        }
        else if (type == "Coins")
        {
            m_screenTitle.text = m_screenTitles[1];
            NGUITools.SetActive(m_coins, true);
            m_dragPanelContents.scrollView = m_coins.GetComponentInChildren<UIScrollView>();
        }
        else if (type == "SeltaLor")
        {
            m_screenTitle.text = m_screenTitles[2];
            NGUITools.SetActive(m_SeltaLor, true);
            m_dragPanelContents.scrollView = m_SeltaLor.GetComponentInChildren<UIScrollView>();
        }
    }

    /// <summary>
    /// Called by the base ScreenBase class, when the transition out animation finishes.
    /// Hides the screen entirely.
    /// </summary>
    public override void TransitionOutComplete()
    {
        //if we have told it to go change the pop up state
        string goTo = PlayerPrefs.GetString("GoToPopup");
        // Deleting the key right after reading makes the redirect one-shot, so the next close does
        // not redirect again.
        PlayerPrefs.DeleteKey("GoToPopup");
        if (goTo != string.Empty)
        {
            PlayerPrefs.SetString("PopupState", goTo);
            // TransitionIn runs without the back flag here, so the state stack is reset to hold
            // only the redirected state.
            TransitionIn();
            return;
        }

        //if the stack has a callback pop this on, and call that callback
        if(m_popupStackCallbacks.Count > 0 && m_popupStackCallbacks[m_popupStackCallbacks.Count - 1] != null)
        {
            // The setter clears the list before adding, so at most one callback is pending. It
            // runs once and is then removed.
            m_popupStackCallbacks[m_popupStackCallbacks.Count - 1]();
            m_popupStackCallbacks.RemoveAt(m_popupStackCallbacks.Count - 1);
        }

        //when closing, pop open the last state or close entirely if popup state stack is 0
        m_popupStack.RemoveAt(m_popupStack.Count - 1);

        if (m_popupStack.Count != 0)
        {
            // This tells the next TransitionIn to keep the stack rather than reset it to the
            // restored state.
            m_goingBackInStack = true;
            PlayerPrefs.SetString("PopupState", m_popupStack[m_popupStack.Count - 1]);
            TransitionIn();
        }
        else
        {
            // The base class hides the screen only when no earlier state remains.
            base.TransitionOutComplete();
        }
    }

    private void OnCloseClicked()
    {
        ScreenManager.HideScreenPersistent("PopupDraggableContent");
    }
}
