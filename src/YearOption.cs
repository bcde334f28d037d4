/*
 * Holds the display state of one year choice. Locked dims the image to half alpha, Centred sets
 * the glow to full or half alpha, and SetImage swaps the sprite and sizes it to its pixel size.
 */
using UnityEngine;

public class YearOption : MonoBehaviour
{
    [SerializeField]
    private UISprite m_Image;

    [SerializeField]
    private UISprite m_Glow;

    /// <summary>
    /// Both start false, but the sprites keep whatever alpha they already have until a setter runs.
    /// </summary>
    private bool m_locked = false;
    private bool m_centred = false;

    public int YearNumber { get; set; }

    public int Year { get; set; }

    public bool Locked
    {
        get { return m_locked; }
        set
        {
            m_locked = value;

            if (m_locked)
            {
                m_Image.alpha = 0.5f;
            }
            else
            {
                m_Image.alpha = 1.0f;
            }
        }
    }

    public bool Centred
    {
        get { return m_centred; }
        set 
        { 
            m_centred = value;

            if (m_centred)
            {
                SetGlow(true);
            }
            else
            {
                SetGlow(false);
            }
        }
    }

    public void SetImage(string spriteName)
    {
        m_Image.spriteName = spriteName;
        m_Image.MakePixelPerfect();
    }

    /// <summary>
    /// Off means half alpha, not hidden.
    /// </summary>
    public void SetGlow(bool enabled)
    {
        if (enabled)
        {
            m_Glow.alpha = 1.0f;
        }
        else
        {
            m_Glow.alpha = 0.5f;
        }
    }
}
