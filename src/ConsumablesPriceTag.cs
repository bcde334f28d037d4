/*
 * Shows a currency icon and a cost with thousands separators; under an English culture, 12500
 * shows as "12,500".
 */
using UnityEngine;

public class ConsumablesPriceTag : MonoBehaviour
{
    [SerializeField] private UISprite currencyIcon;
    [SerializeField] private UILabel priceLabel;

    public void SetState(Currency.Type currencyType, int cost)
    {
        Utilities.UpdateSprite(currencyIcon, currencyType);
        priceLabel.text = cost.ToString("N0");
    }
}
