/*
 * Drives a labelled progress bar built from NGUI sliders. The ShowInfo overloads and
 * ShowInfoWithBonus fill the title, value text and main slider, optionally a tag label and a
 * second bonus slider, and place the cap sprite used as the slider thumb. SetFillPercentage
 * changes only the fill. When asked, it also makes the fill flash red on a looping color tween
 * whose speed rises as the value drops.
 */
using System;
using UnityEngine;

public class LevelBar : MonoBehaviour
{
  [SerializeField]
  private UILabel label;
  [SerializeField]
  private UILabel valueLabel;
  [SerializeField]
  private UISprite cap;
  [SerializeField]
  private UISlider slider;
  [SerializeField]
  private UISlider bonusSlider;
  [SerializeField]
  private UILabel tagLabel;
  [SerializeField]
  private GameObject m_fill;
  /// <summary>
  /// True while the looping red tween runs, so repeated low values do not start another tween on
  /// each call.
  /// </summary>
  private bool m_isFlashing;
  private const float m_flashingThreshold = 0.16f;
  private ColorToTween m_colorChangeTween = new ColorToTween();

  public float GetSliderValue()
  {
    return this.slider.value;
  }

  public void SetValueLabel(string text)
  {
    this.valueLabel.text = text;
  }

  public void SetLabel(string text)
  {
    this.label.text = text.ToUpper();
  }

  public string GetValueLabel()
  {
    return this.valueLabel.text;
  }

  /// <summary>
  /// Hides the bonus slider, so a bar reused after ShowInfoWithBonus shows only the main fill.
  /// </summary>
  public void ShowInfo(string label, string valueLabel, float sliderValue)
  {
    if (this.bonusSlider != null)
      this.bonusSlider.gameObject.SetActive(false);
    // When a cap sprite is assigned it becomes the slider thumb before the value is set, and the
    // thumb is then reset to the local origin.
    if (this.cap != null)
      this.slider.thumb = this.cap.transform;
    this.label.text = label.ToUpper();
    this.valueLabel.text = valueLabel;
    this.slider.value = sliderValue;
    if (!(this.slider.thumb != null))
      return;
    this.slider.thumb.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
  }

  public void ShowInfoWithBonus(string label, string valueLabel, float sliderValue, float bonusValue)
  {
    if (this.cap != null)
      this.slider.thumb = this.cap.transform;
    this.label.text = label.ToUpper();
    this.valueLabel.text = valueLabel;
    this.slider.value = sliderValue;
    if (this.slider.thumb != null)
      this.slider.thumb.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    if (this.bonusSlider != null)
    {
      this.bonusSlider.gameObject.SetActive(true);
      this.bonusSlider.value = bonusValue;
    }
  }

  public void ShowInfo(string label, string valueLabel, string tagLabel, float sliderValue)
  {
    if (this.bonusSlider != null)
      this.bonusSlider.gameObject.SetActive(false);
    if (this.cap != null)
      this.slider.thumb = this.cap.transform;
    this.label.text = label.ToUpper();
    this.valueLabel.text = valueLabel;
    this.slider.value = sliderValue;
    this.tagLabel.text = tagLabel;
    // A zero value leaves the thumb where it was; otherwise it is placed at value × 93 − 48, e.g.
    // 0.5 gives −1.5 and 1 gives 45.
    if (!(this.slider.thumb != null) || this.slider.value == 0.0)
      return;
    this.slider.thumb.localPosition = new Vector3((float) (this.slider.value * 93.0 - 48.0), 0.0f, 0.0f);
  }

  public void ShowInfo(string valueLabel, float sliderValue)
  {
    if (this.bonusSlider != null)
      this.bonusSlider.gameObject.SetActive(false);
    if (this.cap != null)
      this.slider.thumb = this.cap.transform;
    this.label.text = string.Empty;
    this.valueLabel.text = valueLabel;
    this.slider.value = sliderValue;
    if (!(this.slider.thumb != null))
      return;
    // Here the raw slider value itself becomes the thumb's x offset, with no scaling.
    this.slider.thumb.localPosition = new Vector3(sliderValue, 0.0f, 0.0f);
  }

  public void ShowInfo(string valueLabel, float sliderValue, string tagLabel)
  {
    if (this.bonusSlider != null)
      this.bonusSlider.gameObject.SetActive(false);
    if (this.cap != null)
      this.slider.thumb = this.cap.transform;
    this.label.text = string.Empty;
    this.valueLabel.text = valueLabel;
    this.slider.value = sliderValue;
    // Unlike the other tag overload, this one tolerates a missing tag label.
    if (this.tagLabel != null)
      this.tagLabel.text = tagLabel;
    if (!(this.slider.thumb != null) || this.slider.value == 0.0)
      return;
    this.slider.thumb.localPosition = new Vector3((float) (this.slider.value * 93.0 - 48.0), 0.0f, 0.0f);
  }

  public float GetFillPercentage()
  {
    return this.slider.value;
  }

  /// <summary>
  /// With flashesWhenLow false only the slider value changes; the flashing flag and fill visibility
  /// are left as they are.
  /// </summary>
  public void SetFillPercentage(float value, bool flashesWhenLow = false)
  {
    if (flashesWhenLow)
    {
      // A value of exactly zero hides the fill object altogether.
      if (value == 0.0)
        this.m_fill.gameObject.SetActive(false);
      else
        this.m_fill.gameObject.SetActive(true);
      if (value < m_flashingThreshold)
      {
        Color color = new Color(0.8f, 0.18f, 0.18f, 1f);
        // Tween time works out to value / 0.16, so 0.08 gives 0.5 and 0.04 gives 0.25, making the
        // flash faster as the bar empties.
        this.m_colorChangeTween.Time = 1f / (m_flashingThreshold / value);
        if (!this.m_isFlashing)
        {
          this.m_isFlashing = true;
          this.m_colorChangeTween.Color = color;
          this.m_colorChangeTween.LoopType = iTween.LoopType.loop;
          this.m_colorChangeTween.Run(this.m_fill);
        }
        else
          color.a = 0.0f;
      }
      else
        this.m_isFlashing = false;
    }
    this.slider.value = value;
  }
}
