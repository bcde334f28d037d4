/*
 * Displays one news feed item's number, header and body. On click, and only for multiplayer
 * events, it logs the player in and opens the multiplayer game list. The destroy callback given to
 * Setup is invoked when this object is destroyed.
 */
using CYVERA.Network;
using System;
using UnityEngine;

public class NewsFeedText : MonoBehaviour
{
  [SerializeField]
  private UILabel m_titleNumber;
  [SerializeField]
  private UILabel m_titleLabel;
  [SerializeField]
  private UILabel m_bodyLabel;
  private NewsFeedText.DestroyCallback m_destroyCallback;
  private string m_loginDestScreen = "MPGameList";

  private NewsFeedTextItem m_newsFeedTextItem { get; set; }

  private void OnDestroy()
  {
    if (this.m_destroyCallback == null)
      return;
    this.m_destroyCallback();
  }

  public void Setup(NewsFeedTextItem textItem, NewsFeedText.DestroyCallback destroyCallback)
  {
    this.m_newsFeedTextItem = textItem;
    this.m_titleNumber.text = this.m_newsFeedTextItem.m_headerValue;
    this.m_titleLabel.text = this.m_newsFeedTextItem.m_header;
    this.m_bodyLabel.text = this.m_newsFeedTextItem.Text;
    this.m_destroyCallback = destroyCallback;
  }

  private void OnClick()
  {
    if (!NewsEventExtensions.IsMPEvent(this.m_newsFeedTextItem.EventType))
      return;
    this.GoToMultiplayerGame();
  }

  private void GoToMultiplayerGame()
  {
    // The item's metadata string is parsed into a player message for its game id. The play and
    // game modes are set and the id is saved under "MultiplayerCenterGameId" before the login
    // request goes out.
    PlayerMessage fromString = PlayerMessage.CreateFromString(this.m_newsFeedTextItem.MetaData.MetaData);
    GameMode.SetPlayMode(ePlayMode.MultiPlayer);
    GameMode.SetGameMode(eGameMode.Authentic);
    PlayerPrefs.SetInt("MultiplayerCenterGameId", fromString.GameId);
    this.m_loginDestScreen = "MPGameList";
    DerbyNetwork.Instance.RequestLogin(new Action<LoginResult>(this.OnLoginResult), false);
  }

  /// <summary>
  /// Success opens the stored destination screen, Cancel returns to the main menu, and Failure
  /// shows an OK popup that closes on any result.
  /// </summary>
  private void OnLoginResult(LoginResult result)
  {
    switch (result)
    {
      case LoginResult.Success:
        ScreenManager.ShowScreen(this.m_loginDestScreen, false);
        break;
      case LoginResult.Cancel:
        ScreenManager.ShowScreen("MainMenu", false);
        break;
      case LoginResult.Failure:
        ModalPopup popup = PopupFactory.CreateModalPopup("Failed to access server.", "Failure", new Vector2(200f, 200f), PopupButtons.OK);
        popup.GetResult(new Action<PopupResult>(popupResult => popup.Close()));
        break;
    }
  }

  public delegate void DestroyCallback();
}
