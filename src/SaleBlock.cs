/*
 * Fills and shows a sale banner with a title and an optional countdown end time. A third overload
 * shows the banner without the end label, and Hide turns it off.
 */
using System;
using UnityEngine;

public class SaleBlock : MonoBehaviour
{
    [SerializeField] private UILabel saleTitleLabel;
    [SerializeField] private UILabel saleEndLabel;
    
    public void ShowSaleData(int minutesRemaining, string title = "ON SALE!")
    {
        // Minutes are converted to seconds before formatting, for example 90 minutes becomes 5400.
        saleEndLabel.text = $"ENDS: {CircleClock.FormatTime((long)(minutesRemaining * 60))}";
        NGUITools.SetActive(saleEndLabel.gameObject, true);
        saleTitleLabel.text = title;
        
        NGUITools.SetActive(gameObject, true);
    }

    public void ShowSaleData(TimeSpan ts, string title = "ON SALE!")
    {
        saleEndLabel.text = $"ENDS: {CircleClock.FormatTime(ts)}";
        NGUITools.SetActive(saleEndLabel.gameObject, true);
        saleTitleLabel.text = title;
        
        NGUITools.SetActive(gameObject, true);
    }

    /// <summary>
    /// Leaves the title text as it was and hides the end label.
    /// </summary>
    public void ShowSaleData()
    {
        NGUITools.SetActive(gameObject, true);
        NGUITools.SetActive(saleEndLabel.gameObject, false);
    }
    
    public void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }
}
