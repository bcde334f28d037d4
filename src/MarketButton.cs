/*
 * Shows one card pack's name and price on a button and, when clicked, passes that pack to the
 * subscribers of OnMarketButtonClick. SetPackData must run first, or the event carries null.
 */
using System;
using ObjectPersistence;
using UnityEngine;

public class MarketButton : MonoBehaviour
{
    [SerializeField] private UILabel packNameLabel;
    [SerializeField] private UILabel packCostLabel;

    private ObjectPersistence.MarketPack marketPack;
    public event Action<ObjectPersistence.MarketPack> OnMarketButtonClick;

    public void SetPackData(ObjectPersistence.MarketPack packData)
    {
        marketPack = packData;
        packNameLabel.text = packData.packType == ObjectPersistence.PackData.PackType.Custom ? 
            packData.name : packData.packType.ToString();
        // Any currency other than SeltaLor is labelled as Coins.
        packCostLabel.text = String.Format("{0} {1}", packData.PurchasePrice(), packData.currencyType == Currency.Type.SeltaLor? "SeltaLor" : "Coins");
    }

    public void OnButtonClick()
    {
        if (OnMarketButtonClick != null)
        {
            OnMarketButtonClick(marketPack);
        }
    }
}
