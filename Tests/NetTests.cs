using Sfs2X.Entities.Data;
using Sfs2X.Server;
using Sfs2X.Server.Game;
using UnityEngine;
using Xunit;

public class NetTests
{
	static ISFSObject Reply(string result, params object[] pairs)
	{
		ISFSObject o = new SFSObject();
		if (result != null) o.PutUtfString("result", result);
		for (int i = 0; i < pairs.Length; i += 2)
		{
			object v = pairs[i + 1];
			if (v is int) o.PutInt((string)pairs[i], (int)v);
			else if (v is bool) o.PutBool((string)pairs[i], (bool)v);
			else if (v is string) o.PutUtfString((string)pairs[i], (string)v);
			else o.PutSFSObject((string)pairs[i], (ISFSObject)v);
		}
		return o;
	}

	[Fact]
	public void StatusRepliesAreOkOnlyWhenTheServerSaysOk()
	{
		Assert.Equal(ResponseStatus.OK, GenericResponse.CreateFromSFSObject(Reply("ok")).Status);
		Assert.Equal(ResponseStatus.Failed, GenericResponse.CreateFromSFSObject(Reply("failed")).Status);

		RecordScoreResponse score = RecordScoreResponse.CreateFromSFSObject(Reply("ok"));
		Assert.Equal(ResponseStatus.Succeeded, score.Status);
		Assert.False(score.HackDetected);
		score = RecordScoreResponse.CreateFromSFSObject(Reply("failed", "disconnect", true));
		Assert.Equal(ResponseStatus.Failed, score.Status);
		Assert.True(score.HackDetected);

		RecordPlayerPurchaseResponse purchase = RecordPlayerPurchaseResponse.CreateFromSFSObject(Reply("ok"));
		Assert.Equal(DerbyResponseStatus.Success, purchase.Status);
		Assert.False(purchase.HackDetected);
		purchase = RecordPlayerPurchaseResponse.CreateFromSFSObject(Reply("h"));
		Assert.Equal(ResponseStatus.Failed, purchase.Status);
		Assert.True(purchase.HackDetected);
	}

	[Fact]
	public void PromoCodeReplyCarriesTheCodeOrWhyItFailed()
	{
		PromoCodeResponse ok = PromoCodeResponse.CreateFromSFSObject(Reply("ok", "code", "HRD1ABCD"));
		Assert.Equal(ResponseStatus.Succeeded, ok.Status);
		Assert.Equal("HRD1ABCD", ok.FullCode);
		Assert.Equal(PromoCodeResponse.CodeFailReason.None, ok.FailReason);

		PromoCodeResponse used = PromoCodeResponse.CreateFromSFSObject(Reply("used"));
		Assert.Equal(ResponseStatus.Failed, used.Status);
		Assert.Equal(PromoCodeResponse.CodeFailReason.Used, used.FailReason);
		Assert.Null(used.FullCode);
		Assert.Equal(PromoCodeResponse.CodeFailReason.Invalid, PromoCodeResponse.CreateFromSFSObject(Reply("invalid")).FailReason);
		Assert.Equal(ResponseStatus.Failed, PromoCodeResponse.CreateFromSFSObject(Reply(null)).Status);
	}

	[Fact]
	public void EnterDerbyReplyGivesTheGameOrSaysItIsFull()
	{
		EnterDerbyResponse ok = EnterDerbyResponse.CreateFromSFSObject(Reply("ok", "game_id", 7));
		Assert.Equal(ResponseStatus.Succeeded, ok.Status);
		Assert.Equal(7, ok.GameID);
		EnterDerbyResponse full = EnterDerbyResponse.CreateFromSFSObject(Reply("failed", "full", true, "game_id", 7));
		Assert.Equal(ResponseStatus.Failed, full.Status);
		Assert.Equal(-1, full.GameID);
		Assert.True(full.IsFull);
	}

	[Fact]
	public void UserTrackerReplyCarriesTheTrackedUser()
	{
		UserTrackerResponse ok = UserTrackerResponse.CreateFromSFSObject(Reply("ok", "tracked_user",
			Reply(null, "user_id", 4, "user_coins", 250, "players_owned", "1,2", "hack_detected", false)));
		Assert.Equal(UserTrackerResponse.eStatus.Success, ok.Status);
		Assert.Equal(4, ok.UserTrackerData.cyveraUserID);
		Assert.Equal(250, ok.UserTrackerData.userCoins);
		Assert.True(ok.UserTrackerData.LegacyDataExists);

		UserTrackerResponse hacked = UserTrackerResponse.CreateFromSFSObject(Reply("failed", "tracked_user", Reply(null, "hack_detected", true, "hack_code", 3)));
		Assert.Equal(ResponseStatus.Failed, hacked.Status);
		Assert.True(hacked.UserTrackerData.hackDetected);
		Assert.False(hacked.UserTrackerData.LegacyDataExists);
	}
}

public class NetFlowTests : GameTestBase
{
	public NetFlowTests()
	{
		SfsServerStandIn.Instance = new SfsServerStandIn();
		GameServerStandIn.Install(SfsServerStandIn.Instance);
		Load("Master", () => DatabaseManager.IsReady() && ScreenManager.GetLoadedScreen("PromoCode") != null);
	}

	// Types the code on the promo code panel, submits it and returns the popup's text once the server has answered.
	private static string Redeem(string code)
	{
		ScreenManager.ShowScreen("PromoCode", false);
		PlayerLoop.RunFor(0.5f);
		Buttons.Type(UnityEngine.Object.FindObjectOfType<PromoCodeInput>().GetComponent<UIInput>(), code);
		Assert.True(Buttons.Press(UnityEngine.Object.FindObjectOfType<PromoCode>(), "OnSubmitClicked"));
		PlayerLoop.RunFor(1f);
		ModalPopup popup = UnityEngine.Object.FindObjectOfType<ModalPopup>();
		string text = popup.Text;
		Assert.True(Buttons.Press(popup, "OnOKClicked"));
		PlayerLoop.RunFor(0.5f);
		return text;
	}

	[Fact]
	public void APromoCodeIsRedeemedOnceThenUsedAndAnEmptyOneIsRefused()
	{
		int coins = DatabaseManager.ActiveUser.Coins;
		Assert.StartsWith(Localization.Localize("$PromoCode_Success"), Redeem("hrd1-2x7q"));
		Assert.Equal(coins + 500, DatabaseManager.ActiveUser.Coins);
		Assert.True(DerbyNetwork.Instance.IsLoggedIn());

		Assert.Equal(Localization.Localize("$PromoCode_Used"), Redeem("HRD1 2X7Q"));
		Assert.Equal(Localization.Localize("$PromoCode_Invalid"), Redeem(""));
		Assert.Equal(coins + 500, DatabaseManager.ActiveUser.Coins);
		Assert.StartsWith(Localization.Localize("$PromoCode_Success"), Redeem("HRD1-9K2M"));
		Assert.Equal(coins + 1000, DatabaseManager.ActiveUser.Coins);
	}
}
