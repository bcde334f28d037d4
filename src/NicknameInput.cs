/*
 * Switches a nickname field's backing and text between dark blue inactive and lighter active
 * colors, and asks the nickname screen to activate input when clicked.
 */
using UnityEngine;

public class NicknameInput : MonoBehaviour
{
  private static readonly Color BackingInactive = new Color(0.02745098f, 0.101960786f, 0.20784314f);
  private static readonly Color BackingActive = new Color(0.2627451f, 0.32941177f, 0.4627451f);
  private static readonly Color InputLabelInactive = new Color(0.5568628f, 0.5568628f, 0.5568628f);
  private static readonly Color InputLabelActive = new Color(1f, 1f, 1f);
  [SerializeField]
  private UISprite m_inputBacking;
  [SerializeField]
  private UILabel m_inputLabel;
  [SerializeField]
  private EnterNickname m_nicknameScreen;

  public void SetInputFieldInactive()
  {
    this.m_inputBacking.color = NicknameInput.BackingInactive;
    this.m_inputLabel.color = NicknameInput.InputLabelInactive;
  }

  public void SetInputFieldActive()
  {
    this.m_inputBacking.color = NicknameInput.BackingActive;
    this.m_inputLabel.color = NicknameInput.InputLabelActive;
  }

  private void OnClick()
  {
    // Clicking does not change colors here; SetInputFieldActive and SetInputFieldInactive must be
    // called separately.
    this.m_nicknameScreen.SetInputActive();
  }
}
