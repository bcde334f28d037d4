/*
 * Runs an on/off toggle whose knob sits at x −35 when on and 35 when off. The dot and the two
 * labels take the on, off and default colors, which are green, red and blue unless replaced
 * through the setters. The dot turns grey when the toggle is not switchable. SetButtonState
 * applies a state and reports it to the m_onButtonReleased delegate, while
 * ForceButtonPositionWithoutCallback applies the same look silently.
 */
using UnityEngine;

public class Option : MonoBehaviour
{
  private Color m_colorRed = new Color(0.753f, 0.267f, 0.267f);
  private Color m_colorBlue = new Color(0.082f, 0.576f, 0.682f);
  private Color m_colorGreen = new Color(0.525f, 0.761f, 0.318f);
  private Color m_colorGrey = new Color(0.6f, 0.6f, 0.6f);
  private Vector3 m_onPos = new Vector3(-35f, -1f, 0.0f);
  private Vector3 m_offPos = new Vector3(35f, -1f, 0.0f);
  private bool m_switchable = true;
  public Option.OnButtonReleased m_onButtonReleased;
  public GameObject m_button;
  public UISprite m_buttonDot;
  public UILabel m_buttonOnLabel;
  public UILabel m_buttonOffLabel;
  private Color m_colorOn;
  private Color m_colorOff;
  private Color m_colorDefault;

  public Color ColorOnDefault
  {
    set
    {
      this.m_colorOn = value;
    }
  }

  public Color ColorOn
  {
    set
    {
      this.m_colorOn = value;
    }
  }

  public Color ColorOff
  {
    set
    {
      this.m_colorOff = value;
    }
  }

  public Color ColorDefault
  {
    set
    {
      this.m_colorDefault = value;
    }
  }

  public Color ColorBlue
  {
    get
    {
      return this.m_colorBlue;
    }
  }

  public Color ColorRed
  {
    get
    {
      return this.m_colorRed;
    }
  }

  public Color ColorGreen
  {
    get
    {
      return this.m_colorGreen;
    }
  }

  public bool Switchable
  {
    get
    {
      return this.m_switchable;
    }
    set
    {
      this.m_switchable = value;
      // Only the first collider among the children, inactive ones included, is enabled or
      // disabled.
      this.GetComponentsInChildren<Collider>(true)[0].enabled = value;
    }
  }

  private void Awake()
  {
    this.m_colorOn = this.m_colorGreen;
    this.m_colorOff = this.m_colorRed;
    this.m_colorDefault = this.m_colorBlue;
  }

  private void OnButtonRelease()
  {
    // The state comes from where the knob sits on release: an x of 0 or more counts as off. So a
    // knob dragged to 10 turns the toggle off, and one at −5 turns it on.
    if (this.m_button.transform.localPosition.x >= 0.0)
      this.SetButtonState(false);
    else
      this.SetButtonState(true);
  }

  public void SetButtonState(bool on)
  {
    if (on)
    {
      this.m_button.transform.localPosition = this.m_onPos;
      this.m_buttonDot.color = this.m_switchable ? this.m_colorOn : this.m_colorGrey;
      this.m_buttonOnLabel.color = this.m_colorOn;
      this.m_buttonOffLabel.color = this.m_colorDefault;
    }
    else
    {
      this.m_button.transform.localPosition = this.m_offPos;
      this.m_buttonDot.color = this.m_switchable ? this.m_colorOff : this.m_colorGrey;
      this.m_buttonOnLabel.color = this.m_colorDefault;
      this.m_buttonOffLabel.color = this.m_colorOff;
    }
    // The delegate is optional; without one the state change is only visual.
    if (this.m_onButtonReleased == null)
      return;
    this.m_onButtonReleased(on);
  }

  /// <summary>
  /// Gives the same look as SetButtonState but skips the delegate call, so a state applied here
  /// raises no change notification.
  /// </summary>
  public void ForceButtonPositionWithoutCallback(bool on)
  {
    if (on)
    {
      this.m_button.transform.localPosition = this.m_onPos;
      this.m_buttonDot.color = this.m_switchable ? this.m_colorOn : this.m_colorGrey;
      this.m_buttonOnLabel.color = this.m_colorOn;
      this.m_buttonOffLabel.color = this.m_colorDefault;
    }
    else
    {
      this.m_button.transform.localPosition = this.m_offPos;
      this.m_buttonDot.color = this.m_switchable ? this.m_colorOff : this.m_colorGrey;
      this.m_buttonOnLabel.color = this.m_colorDefault;
      this.m_buttonOffLabel.color = this.m_colorOff;
    }
  }

  public delegate void OnButtonReleased(bool on);
}
