/*
 * Spins a sprite at 90 degrees per second times spinSpeed. Once per second it rewrites the loading
 * text with a dot count that climbs from 0 to 3 and back down.
 */
using System;
using UnityEngine;

public class LoadingWheel : MonoBehaviour
{
  public float spinSpeed = 1f;
  private bool m_loadingCountForward = true;
  public UILabel m_loadingText;
  public UISprite m_spinningObject;
  private float m_time;
  private int m_loadingTextCount;

  private void Start()
  {
    this.StartWheel();
  }

  private void Update()
  {
    this.m_spinningObject.transform.Rotate(new Vector3(0.0f, 0.0f, -90f * Time.deltaTime * this.spinSpeed));
    if ((double) Time.time - (double) this.m_time <= 1.0)
      return;
    // The extra-dot count bounces 1, 2, 3, 2, 1, 0, 1 and so on, and those dots are appended after
    // "Loading...".
    this.m_loadingTextCount = !this.m_loadingCountForward ? this.m_loadingTextCount - 1 : this.m_loadingTextCount + 1;
    if (this.m_loadingTextCount == 3)
      this.m_loadingCountForward = false;
    else if (this.m_loadingTextCount == 0)
      this.m_loadingCountForward = true;
    if (this.m_loadingText != null)
    {
      this.m_loadingText.text = "Loading...";
      for (int index = 0; index < this.m_loadingTextCount; ++index)
        this.m_loadingText.text += ".";
    }
    this.m_time = Time.time;
  }

  public void StartWheel()
  {
    this.m_time = Time.time;
  }
}
