/*
 * Trims a UILabel's text with "..." when it is wider than the label's line width, rechecking
 * whenever the text changes.
 */
using UnityEngine;

[RequireComponent (typeof(UILabel))]
public class UILabelShortener : MonoBehaviour
{
    float m_textWidth;
    float m_dotsWidth;
    string m_originalText;
    UILabel m_label;

    void Start()
    {
        m_label = GetComponent<UILabel>();
        // Any value other than the label's text makes the first Update run Shorten.
        m_originalText = "omg this isn't the text on the label";
    }

    void Shorten()
    {
        // Calculate character count
        var length = m_label.text.Length;
        m_textWidth = NGUIText.CalculatePrintedSize(m_label.text).x * m_label.transform.localScale.x;
        m_dotsWidth = NGUIText.CalculatePrintedSize("...").x * m_label.transform.localScale.x + 10;
        // Width 300 against lineWidth 200, with "..." measuring 15 (so dotsWidth is 25), drops
        // characters until the prefix fits within 175, then appends "...".
        if(m_textWidth > m_label.lineWidth && m_label.lineWidth > m_dotsWidth && m_label.maxLineCount > 0)
        {

            while (NGUIText.CalculatePrintedSize(m_label.text.Substring(0, length)).x * m_label.transform.localScale.x > m_label.lineWidth - m_dotsWidth)
                --length;
           
            m_label.text = m_label.text.Substring(0, length) + "...";
        }
    }

    void Update()
    {
        // A shortened text also differs from the stored text, so Shorten runs once more on it.
        if(m_label.text != m_originalText)
        {
            m_originalText = m_label.text;
            Shorten();
        }
    }
}
