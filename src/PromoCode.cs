/*
 * Redeems a promo code typed by the user. The text is normalized, then matched first as a whole
 * social code and then by its four-character campaign prefix. An active match is sent to the
 * server, and promoCodeRequest, submittedPromo and fullSubmittedCode carry the attempt from submit
 * to the response handler. On success the rewards are applied locally, either an interstitial
 * image or a text list of rewards is shown, and the account view goes back. Each outcome is
 * tracked as an analytics event with the code and a campaign key.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;
using CYVERA.Analytics;
using ObjectPersistence;

public class PromoCode : MonoBehaviour {

    private static GameObject self;
    UIInput currentInput;

    /// <summary>
    /// Non-null while a redeem request is pending; it blocks new submits until the response handler
    /// clears it.
    /// </summary>
    ServerRequest promoCodeRequest;
    [SerializeField] PromoCodeInput inputField;
    LabelPopup loadingPopup;

    /// <summary>
    /// Promo of the pending request, read by the response handler and reset at its end together
    /// with fullSubmittedCode.
    /// </summary>
    TunablePromoCode submittedPromo;
    string fullSubmittedCode;

    public void Start()
    {
        self = gameObject;
    }

    public void OnTransitionIn()
    {
    }

    public void OnTransitionOut()
    {
    }
    
    void ClearInputs()
    {
        inputField.ClearInput();
    }

    public void OnSubmitClicked()
    {
        //Don't spam request...
        if (promoCodeRequest != null)
        {
            Debug.LogWarning("promo code request in progress");
            return;
        }
        string code = inputField.Value;

        // Normalization example: "ab-cd_12 34" becomes "ABCD1234", with campaign prefix "ABCD". A
        // code shorter than four characters is its own prefix.
        code = code.Replace("-", string.Empty);
        code = code.Replace("_", string.Empty);
        code = code.Replace(" ", string.Empty);
        code = code.ToUpper();
        var campaignCode = code.Length >= 4 ? code.Substring(0, 4) : code;

        // A whole social code match is checked before the campaign prefix and is redeemed under
        // the promo's stored SocialCode. A campaign match sends the whole normalized code instead.
        if (PromoCodeManager.SocialCodeExists(code) == true)
        {
            var promo = PromoCodeManager.GetPromoBySocialCode(code);
            if (promo.Active == false)
            {
                ShowError(Localization.instance.Get("$PromoCode_Expired"));
                LogPromoCodeExpired(code, campaignCode);
            }
            else
            {
                RedeemCode(promo, promo.SocialCode);
            }
        }
        else if (PromoCodeManager.PromoCampaignExists(campaignCode) == true)
        {
            var promo = PromoCodeManager.GetPromoCodeDataByCampaignId(campaignCode);
            if (promo.Active == false)
            {
                ShowError(Localization.instance.Get("$PromoCode_Expired"));
                LogPromoCodeExpired(code, campaignCode);
            }
            else
            {
                RedeemCode(promo, code);
            }
        }
        else
        {
            Debug.Log("CODE INVALID");
            ShowError(Localization.instance.Get("$PromoCode_Invalid"));
        }
    }

    private void RedeemCode(TunablePromoCode promo, string fullCode)
    {
        Debug.Log("Valid Campaign: " + promo.Id);

        // Blocks the UI with a loading popup, sends the request with RedeemResponseHandler as its
        // callback, remembers the promo and code for that handler, and logs the submit with the
        // promo id as campaign key.
        loadingPopup = PopupFactory.CreateLoadingBlocker(string.Empty, 10f, true);
        promoCodeRequest = DerbyNetwork.Instance.SendRedeemPromoCodeRequest(promo, fullCode, RedeemResponseHandler);

        fullSubmittedCode = fullCode;
        submittedPromo = promo;

        LogPromoCodeSubmit(fullCode, promo.Id);
    }

    void RedeemResponseHandler(PromoCodeResponse response)
    {
        // Clears the pending request first so the user can submit again whatever the outcome.
        promoCodeRequest = null;

        if (loadingPopup != null)
        {
            loadingPopup.Close();
        }


        // Failures with a reason other than Invalid or Used close the blocker and show no message.
        if (response.Status == ResponseStatus.Failed)
        {
            if(response.FailReason == PromoCodeResponse.CodeFailReason.Invalid)
            {
                ShowError(Localization.instance.Get("$PromoCode_Invalid"));
                LogPromoCodeInvalid(fullSubmittedCode, submittedPromo.Id);
            }
            else if(response.FailReason == PromoCodeResponse.CodeFailReason.Used)
            {
                ShowError(Localization.instance.Get("$PromoCode_Used"));
                LogPromoCodeUsed(fullSubmittedCode, submittedPromo.Id);
            }
        }
        else
        {
            // Applies the rewards locally before syncing tracker data and showing them. With no
            // remembered promo, the success is reported as invalid with an empty campaign key.
            if (submittedPromo != null)
            {
                //load local first
                DatabaseManager.ActiveUser.RedeemPromoCodeData(submittedPromo);

                DerbyNetwork.Instance.UpdateUserTrackerData();

                ShowSuccessMessage(submittedPromo);
                Account.Instance.OnBack();
                ClearInputs();
                LogPromoCodeSuccess(fullSubmittedCode, submittedPromo.Id);

            }
            else
            {
                ShowError(Localization.instance.Get("$PromoCode_Invalid"));
                LogPromoCodeInvalid(fullSubmittedCode, string.Empty);
            }
        }

        fullSubmittedCode = string.Empty;
        submittedPromo = null;
    }

    void ShowSuccessMessage( TunablePromoCode promoCodeData)
    {
        // The image interstitial is used only when the promo names an image and the previous
        // screen was MainMenu; otherwise a text popup lists the rewards.
        if(string.IsNullOrEmpty(promoCodeData.ImageName) == false && ScreenManager.GetPreviousScreenName() == "MainMenu")
        {
            InterstitialManager.Instance.ShowImageAsInterstitial(promoCodeData.ImageName);
        }
        else
        {
            StringBuilder builder = new StringBuilder();
            builder.Append( Localization.instance.Get("$PromoCode_Success") );
            // The & marks where the reward list starts. Each item is appended with a leading ", ",
            // and the Replace below removes "&, ", so the list has no leading separator. For
            // example, 50 SeltaLor and 100 Coins give the success text, a colon and a line break,
            // then "50 SeltaLor, 100 Coins".
            builder.Append(": \n&");

            if (promoCodeData.SeltaLor > 0)
                builder.AppendFormat(", {0} SeltaLor", promoCodeData.SeltaLor);

            if (promoCodeData.Coins > 0)
                builder.AppendFormat(", {0} Coins", promoCodeData.Coins);

            if(promoCodeData.Stadiums != null)
                foreach (int id in promoCodeData.Stadiums)
                {
                    // Each lookup in these loops is wrapped so that an id that fails only logs its
                    // message and is left out of the list.
                    try
                    {
                        builder.AppendFormat(", {0}", DatabaseManager.StadiumDB.GetStadiumNameFromID(id));
                    }
                    catch(Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }

            if (promoCodeData.Players != null)
                foreach (int id in promoCodeData.Players)
                {
                    try
                    {
                        var player = DatabaseManager.PlayerDb.GetPlayer(id);
                        builder.AppendFormat(", {0} ({1})", player.Name, player.AllStarGame);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }

            if (promoCodeData.Bats != null)
                foreach (int id in promoCodeData.Bats)
                {
                    try
                    {
                        builder.AppendFormat(", {0}", DatabaseManager.EquipmentDb.GetBat(id).Name);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }

            if (promoCodeData.Gloves != null)
                foreach (int id in promoCodeData.Gloves)
                {
                    try
                    {
                        builder.AppendFormat(", {0}", DatabaseManager.EquipmentDb.GetGlove(id).Name);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }

            if (promoCodeData.Cleats != null)
                foreach (int id in promoCodeData.Cleats)
                {
                    try
                    {
                        builder.AppendFormat(", {0}", DatabaseManager.EquipmentDb.GetCleat(id).Name);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }

            // A pack is named in the list and, after OK, opened with its serialized name.
            if (promoCodeData.PackType != PackData.PackType.None)
            {
                PackData packData = CardPackManager.Instance.GetPackConfigByType(promoCodeData.PackType, promoCodeData.PackName);
                builder.AppendFormat(", {0}", packData.PackName);
            }

            builder.Replace("&, ", string.Empty);

            ModalPopup popup = PopupFactory.CreateModalPopup(builder.ToString(), PopupButtons.OK);
            popup.GetResult(r =>
            {
                popup.Close();

                if (promoCodeData.PackType != PackData.PackType.None)
                {
                    PackData packData = CardPackManager.Instance.GetPackConfigByType(promoCodeData.PackType, promoCodeData.PackName);

                    PopupFactory.OpenCardPacks(packData.SerializedName, null);
                }
            });
        }
    }

    /// <summary>
    /// Modal error with an OK button; the optional callback runs after the popup closes.
    /// </summary>
    void ShowError(string errorMessage, Action callback = null)
    {
        ModalPopup popup = PopupFactory.CreateModalPopup(errorMessage, PopupButtons.OK);
        popup.GetResult(r =>
        {
            popup.Close();

            if (callback != null)
            {
                callback();
            }
        });
    }

    string FullCodeInput()
    {
        return inputField.Value;
    }

    #region Logging Util

    private void LogPromoCodeSubmit(string code, string campaignKey)
    {
        LogPromoCodeEvent(FlurryEvents.PromoCode_Submit, code, campaignKey);
    }
    private void LogPromoCodeSuccess(string code, string campaignKey)
    {
        LogPromoCodeEvent(FlurryEvents.PromoCode_Success, code, campaignKey);
    }
    private void LogPromoCodeInvalid(string code, string campaignKey)
    {
        LogPromoCodeEvent(FlurryEvents.PromoCode_Invalid, code, campaignKey);
    }
    private void LogPromoCodeExpired(string code, string campaignKey)
    {
        LogPromoCodeEvent(FlurryEvents.PromoCode_Expired, code, campaignKey);
    }
    private void LogPromoCodeUsed(string code, string campaignKey)
    {
        LogPromoCodeEvent(FlurryEvents.PromoCode_Used, code, campaignKey);
    }

    /// <summary>
    /// Every logging helper ends here, as one analytics event carrying the code and the campaign
    /// key.
    /// </summary>
    private void LogPromoCodeEvent(string eventName, string code, string campaignKey)
    {
        var parameters = new Dictionary<string, object>
        {
            { EventNames.PromoCode_Code,            code},
            { EventNames.PromoCode_CampaignKey,     campaignKey}
        };

        AnalyticsManager.Track(eventName, parameters);
    }

    #endregion
}
