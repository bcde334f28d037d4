/*
 * Tints this object's UILabel with a configurable color for coin or SeltaLor prices.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class PriceLabel : MonoBehaviour
{
    [SerializeField] private Color CoinColor = new Color32(255, 196, 34, 255);
    [SerializeField] private Color BuckColor = new Color32(57, 135, 225, 255);

    public void SetColor(Currency.Type currencyType)
    {
        // Any other currency type leaves the label color unchanged.
        if (currencyType == Currency.Type.Coins)
        {
            this.GetComponent<UILabel>().color = CoinColor;
        }
        else if (currencyType == Currency.Type.SeltaLor)
        {
            this.GetComponent<UILabel>().color = BuckColor;
        }
    }
}
