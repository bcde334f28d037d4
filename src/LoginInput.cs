/*
 * Switches one login input field's backing and text between a dark inactive look and a lighter
 * active one, and on click passes its own GameObject name to the login screen.
 */
using UnityEngine;
using System;

public class LoginInput : MonoBehaviour
{
  [SerializeField]
  private UISprite m_inputBacking;
  [SerializeField]
  private UILabel m_inputLabel;
  [SerializeField]
  private UILabel m_inputTabLabel;
  [SerializeField]
  private Login m_loginScreen;
  private static readonly Color BackingInactive = new Color(0.101960786f, 0.101960786f, 0.101960786f);
  private static readonly Color BackingActive = new Color(0.4627451f, 0.4627451f, 0.4627451f);
  private static readonly Color InputLabelInactive = new Color(0.5568628f, 0.5568628f, 0.5568628f);
  private static readonly Color InputLabelActive = new Color(1f, 1f, 1f);

  public void SetInputFieldInactive()
  {
    this.m_inputBacking.color = LoginInput.BackingInactive;
    this.m_inputLabel.color = LoginInput.InputLabelInactive;
  }

  public void SetInputFieldActive()
  {
    this.m_inputBacking.color = LoginInput.BackingActive;
    this.m_inputLabel.color = LoginInput.InputLabelActive;
  }

  private void OnClick()
  {
    // The login screen tells which input was clicked only by this object's name, so renaming the
    // GameObject changes what it receives.
    this.m_loginScreen.BringInputForward(this.gameObject.name);
  }
}
