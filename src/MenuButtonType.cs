/*
 * Gives a menu button its pressed, released, selected and disabled looks. Standard buttons swap
 * the sprites of backing children named Left, Middle and Right, using names built from the button
 * type. The MainMenu type toggles its backing object instead, and MainMenuPlay swaps a single
 * play-button sprite. Pressing nudges the button down and releasing nudges it back, while SetState
 * also sets label and icon alpha, the backing tint and whether the BoxCollider accepts clicks.
 */
using UnityEngine;
using System;

public class MenuButtonType : MonoBehaviour
{
  /// <summary>
  /// Suffixes for the Left, Middle and Right pieces: a BtnType1 button's left piece becomes
  /// "BtnType1_ButtonLeft", or "BtnType1_ButtonLeft_Pressed" when highlighted.
  /// </summary>
  private string[] buttonNormal = new string[3]
  {
    "ButtonLeft",
    "ButtonMiddle",
    "ButtonRight"
  };
  private string[] buttonPressed = new string[3]
  {
    "ButtonLeft_Pressed",
    "ButtonMiddle_Pressed",
    "ButtonRight_Pressed"
  };
  private Color normalFontColor = new Color(0.0f, 0.55f, 0.65f);
  private Color selectedFontColor = new Color(0.53f, 0.93f, 1f);
  public GameObject backingParent;
  public UILabel label;
  public UISprite icon;
  public MenuButtonType.eButtonType buttonType;
  public string customRightPiece = string.Empty;
  /// <summary>
  /// Cached once in Awake, so changing buttonType later does not change the sprite names built from
  /// it.
  /// </summary>
  private string sButtonType;
  private MenuButtonType.eButtonState m_buttonState;
  /// <summary>
  /// Arbitrary caller data carried with the button; this class never reads it.
  /// </summary>
  private object m_metaData;

  public object MetaData
  {
    get
    {
      return this.m_metaData;
    }
    set
    {
      this.m_metaData = value;
    }
  }

  private void Awake()
  {
    this.sButtonType = this.buttonType.ToString();
    // Only MainMenu buttons replace the default font colors.
    if (this.buttonType != MenuButtonType.eButtonType.MainMenu)
      return;
    this.normalFontColor = new Color(0.48f, 0.48f, 0.48f);
    this.selectedFontColor = new Color(0.49f, 0.9f, 1f);
  }

  public void ShowLabel(bool show)
  {
    this.label.gameObject.SetActive(show);
  }

  public void SetLabel(string text)
  {
    this.label.text = text;
  }

  public void OnButtonPressed()
  {
    switch (this.buttonType)
    {
      case MenuButtonType.eButtonType.MainMenu:
        this.backingParent.gameObject.SetActive(true);
        break;
      case MenuButtonType.eButtonType.MainMenuPlay:
        this.backingParent.GetComponent<UISprite>().spriteName = "PlayButtonBacking_Pressed";
        break;
      default:
        this.EnableButtonHighlight(true);
        break;
    }
    if (this.label != null)
      this.label.color = this.selectedFontColor;
    this.MoveButtonFeedback(true);
  }

  public void OnButtonReleased()
  {
    switch (this.buttonType)
    {
      case MenuButtonType.eButtonType.MainMenu:
        this.backingParent.gameObject.SetActive(false);
        break;
      case MenuButtonType.eButtonType.MainMenuPlay:
        this.backingParent.GetComponent<UISprite>().spriteName = "PlayButtonBacking";
        break;
      default:
        this.EnableButtonHighlight(false);
        break;
    }
    if (this.label != null)
      this.label.color = this.normalFontColor;
    this.MoveButtonFeedback(false);
  }

  private void EnableButtonHighlight(bool enable)
  {
    string[] spriteSuffixes = !enable ? this.buttonNormal : this.buttonPressed;
    foreach (Transform current in this.backingParent.transform)
    {
      if (current.name == "Left")
        current.GetComponent<UISprite>().spriteName = this.sButtonType + "_" + spriteSuffixes[0];
      else if (current.name == "Middle")
        current.GetComponent<UISprite>().spriteName = this.sButtonType + "_" + spriteSuffixes[1];
      else if (current.name == "Right")
      {
        string spriteName = this.sButtonType + "_";
        // A custom right piece replaces the standard suffix, e.g. "Arrow" gives "BtnType1_Arrow",
        // or "BtnType1_Arrow_Pressed" when highlighted.
        if (this.customRightPiece.Length > 0)
        {
          spriteName += this.customRightPiece;
          if (enable)
            spriteName += "_Pressed";
        }
        else
          spriteName += spriteSuffixes[2];
        current.GetComponent<UISprite>().spriteName = spriteName;
      }
    }
  }

  private void MoveButtonFeedback(bool pressed)
  {
    // Pressing moves the button down 2 units and releasing moves it up 2, so presses and releases
    // must come in pairs or the button drifts.
    int offset = 2;
    if (pressed)
      offset = -2;
    Vector3 localPosition = this.gameObject.transform.localPosition;
    localPosition.Set(localPosition.x, localPosition.y + (float) offset, localPosition.z);
    this.gameObject.transform.localPosition = localPosition;
  }

  public void SetStateAndLabelColor(MenuButtonType.eButtonState state)
  {
    // SetState runs first because it writes the new alpha into both font colors before one of them
    // is applied to the label.
    this.SetState(state);
    if (!(this.label != null))
      return;
    if (state == MenuButtonType.eButtonState.Selected || state == MenuButtonType.eButtonState.SoftSelected)
      this.label.color = this.selectedFontColor;
    else
      this.label.color = this.normalFontColor;
  }

  public void SetState(MenuButtonType.eButtonState state)
  {
    this.m_buttonState = state;
    float alpha = 1f;
    Color color = new Color(1f, 1f, 1f);
    // Disabled and Selected both turn off the collider, so a selected button cannot be clicked
    // again. Disabled also dims everything to alpha 0.274 with a dark grey backing tint.
    if (state == MenuButtonType.eButtonState.Disabled)
    {
      alpha = 0.274f;
      color = new Color(0.2f, 0.2f, 0.2f);
      this.gameObject.GetComponent<BoxCollider>().enabled = false;
    }
    else if (state == MenuButtonType.eButtonState.Selected)
    {
      this.EnableButtonHighlight(true);
      this.gameObject.GetComponent<BoxCollider>().enabled = false;
    }
    else if (state == MenuButtonType.eButtonState.Deselected)
    {
      this.EnableButtonHighlight(false);
      this.gameObject.GetComponent<BoxCollider>().enabled = true;
      // Deselected and SoftSelected change the look but are stored as Enabled.
      this.m_buttonState = MenuButtonType.eButtonState.Enabled;
    }
    else if (state == MenuButtonType.eButtonState.SoftSelected)
    {
      this.EnableButtonHighlight(true);
      this.gameObject.GetComponent<BoxCollider>().enabled = true;
      this.m_buttonState = MenuButtonType.eButtonState.Enabled;
    }
    else
      this.gameObject.GetComponent<BoxCollider>().enabled = true;
    // Alpha is kept in the font colors, so later press and release colorings keep the disabled
    // dimming until another state is set.
    this.selectedFontColor.a = alpha;
    this.normalFontColor.a = alpha;
    if (this.label != null)
      this.label.alpha = alpha;
    if (this.icon != null)
      this.icon.alpha = alpha;
    // Every child of the backing parent must carry a UISprite, since each one is tinted.
    for (int index = 0; index < this.backingParent.transform.childCount; ++index)
    {
      this.backingParent.transform.GetChild(index).gameObject.GetComponent<UISprite>().color = color;
    }
  }

  public enum eButtonState
  {
    Enabled,
    Disabled,
    Selected,
    Deselected,
    SoftSelected,
  }

  public enum eButtonType
  {
    BtnType1,
    BtnType2,
    BtnType3,
    MainMenu,
    MainMenuPlay,
  }
}
