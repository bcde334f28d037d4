/*
 * Static lookups over the promo codes in the tunable data, matching either a campaign id or a
 * social code. The Exists checks confirm the list is non-null and non-empty before calling a
 * lookup, and the Active checks build on the Exists checks, so a missing code reads as inactive.
 */
using System;
using System.Linq;
using ObjectPersistence;

public class PromoCodeManager
{
    public static bool SocialCodeExists(string code)
    {
        return DatabaseManager.TunableDB.TunableData.PromoCodes != null && DatabaseManager.TunableDB.TunableData.PromoCodes.Count > 0 && GetPromoBySocialCode(code) != null;
    }

    public static bool PromoCampaignExists(string campaignId)
    {
        return DatabaseManager.TunableDB.TunableData.PromoCodes != null && DatabaseManager.TunableDB.TunableData.PromoCodes.Count > 0 && GetPromoCodeDataByCampaignId(campaignId) != null;
    }

    public static bool PromoCampaignActive(string campaignId)
    {
        return PromoCampaignExists(campaignId) && GetPromoCodeDataByCampaignId(campaignId).Active;
    }

    public static bool SocialCodeActive(string code)
    {
        return SocialCodeExists(code) && GetPromoBySocialCode(code).Active;
    }

    public static TunablePromoCode GetPromoCodeDataByFullCode(string fullCode)
    {
        // The campaign id is the text before the first dash; for example, "ABC-123" gives "ABC".
        string[] codeComponents = fullCode.Split('-');

        if (codeComponents == null || codeComponents.Length == 0) {
            return null;
        }

        return GetPromoCodeDataByCampaignId(codeComponents[0]);
    }

    public static TunablePromoCode GetPromoCodeDataByCampaignId(string campaignId)
    {
        return DatabaseManager.TunableDB.TunableData.PromoCodes.FirstOrDefault(delegate (TunablePromoCode code) {
            // Both sides are upper-cased, so campaign ids match regardless of case.
            return code.Id.ToUpper() == campaignId.ToUpper();
        });
    }

    public static TunablePromoCode GetPromoBySocialCode(string socialCode)
    {
        return DatabaseManager.TunableDB.TunableData.PromoCodes.FirstOrDefault(delegate (TunablePromoCode code) {
            // Only the input is upper-cased, so a stored SocialCode matches only if it is itself
            // upper case, and only codes flagged IsSocial are considered.
            return code.IsSocial && code.SocialCode == socialCode.ToUpper();
        });
    }
}
