/*
 * Checks how the client reads server replies and how two server round trips behave when driven
 * through the game's own panels. NetTests builds reply objects with Reply and passes them to each
 * response type's CreateFromSFSObject, then checks the status and the failure details.
 * NetFlowTests installs a fresh SfsServerStandIn before loading the Master scene. It then redeems
 * promo codes and saves nicknames through the real screens, reading the popup text and the active
 * user's state. A second launch with a new server instance shows that a redeemed code stays used
 * beyond one server object.
 */
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Server;
using Sfs2X.Server.Game;
using UnityEngine;
using Xunit;

public class NetTests
{
	/// <summary>
	/// Writes result under "result" unless it is null, which is how nested objects are built. It
	/// then reads pairs as key and value in turn: ints, bools and strings get typed puts, and any
	/// other value is cast to ISFSObject. pairs must therefore have an even length and hold only
	/// those types.
	/// </summary>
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

	// Each reply is ok only when the server says so, and carries what a failure reports (a hack, a full game, the tracked user).
	[Fact]
	public void RepliesAreOkOnlyWhenTheServerSaysOkAndCarryWhatFailed()
	{
		Assert.Equal(ResponseStatus.OK, GenericResponse.CreateFromSFSObject(Reply("ok")).Status);
		Assert.Equal(ResponseStatus.Failed, GenericResponse.CreateFromSFSObject(Reply("failed")).Status);

		// A failed score reply with "disconnect" set is read as a detected hack.
		RecordScoreResponse score = RecordScoreResponse.CreateFromSFSObject(Reply("failed", "disconnect", true));
		Assert.Equal(ResponseStatus.Failed, score.Status);
		Assert.True(score.HackDetected);
		// A bare "h" result with no other keys also counts as Failed with a hack detected.
		RecordPlayerPurchaseResponse purchase = RecordPlayerPurchaseResponse.CreateFromSFSObject(Reply("h"));
		Assert.Equal(ResponseStatus.Failed, purchase.Status);
		Assert.True(purchase.HackDetected);

		// For a full derby the game_id sent with the reply is ignored, and GameID stays at -1.
		EnterDerbyResponse full = EnterDerbyResponse.CreateFromSFSObject(Reply("failed", "full", true, "game_id", 7));
		Assert.Equal(ResponseStatus.Failed, full.Status);
		Assert.Equal(-1, full.GameID);
		Assert.True(full.IsFull);

		// The nested tracked_user object carries coins and owned players; with this data
		// LegacyDataExists is expected to be true.
		UserTrackerResponse ok = UserTrackerResponse.CreateFromSFSObject(Reply("ok", "tracked_user",
			Reply(null, "user_id", 4, "user_coins", 250, "players_owned", "1,2", "hack_detected", false)));
		Assert.Equal(UserTrackerResponse.eStatus.Success, ok.Status);
		Assert.Equal(250, ok.UserTrackerData.userCoins);
		Assert.True(ok.UserTrackerData.LegacyDataExists);
		// A failed tracker reply still exposes its nested data, so the hack flag can be read from
		// it.
		UserTrackerResponse hacked = UserTrackerResponse.CreateFromSFSObject(Reply("failed", "tracked_user", Reply(null, "hack_detected", true, "hack_code", 3)));
		Assert.Equal(ResponseStatus.Failed, hacked.Status);
		Assert.True(hacked.UserTrackerData.hackDetected);
	}
}

public class NetFlowTests : GameTestBase
{
	/// <summary>
	/// Each test gets its own server instance before Master loads. The wait lasts until the
	/// database is ready and the PromoCode screen is loaded, because Redeem needs that screen.
	/// </summary>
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
		// A full second lets the request reach the server and the reply popup appear.
		PlayerLoop.RunFor(1f);
		ModalPopup popup = UnityEngine.Object.FindObjectOfType<ModalPopup>();
		string text = popup.Text;
		// OK closes the popup, so the next Redeem finds the new popup and not this one.
		Assert.True(Buttons.Press(popup, "OnOKClicked"));
		PlayerLoop.RunFor(0.5f);
		return text;
	}

	[Fact]
	public void AnIssuedPromoCodeIsRedeemedOnceEvenByTheNextLaunchsServerAndOtherCodesAreRefused()
	{
		// Coins are noted before any code is redeemed, so each accepted code shows as exactly 500
		// more.
		int coins = DatabaseManager.ActiveUser.Coins;
		Assert.StartsWith(Localization.Localize("$PromoCode_Success"), Redeem("hrd1-2x7q"));
		Assert.Equal(coins + 500, DatabaseManager.ActiveUser.Coins);
		Assert.True(DerbyNetwork.Instance.IsLoggedIn());

		// Clear plus a new server instance acts as the next launch. The code is entered again in
		// upper case with a space for the hyphen, is still matched and is reported as used.
		Clear();
		GameServerStandIn.Install(SfsServerStandIn.Instance = new SfsServerStandIn());
		Load("Master", () => DatabaseManager.IsReady() && ScreenManager.GetLoadedScreen("PromoCode") != null);
		PlayerLoop.RunFor(1f);
		Assert.Equal(Localization.Localize("$PromoCode_Used"), Redeem("HRD1 2X7Q"));
		// An empty code, a partial one and one that differs in its last character are all invalid,
		// and none of them changes the coins.
		foreach (string code in new[] { "", "HRD1", "HRD1-2X7R" })
			Assert.Equal(Localization.Localize("$PromoCode_Invalid"), Redeem(code));
		Assert.Equal(coins + 500, DatabaseManager.ActiveUser.Coins);
		// A different code still succeeds on the new server, bringing the total to 1000 more.
		Assert.StartsWith(Localization.Localize("$PromoCode_Success"), Redeem("HRD1-9K2M"));
		Assert.Equal(coins + 1000, DatabaseManager.ActiveUser.Coins);
	}

	// Types a nickname on the nickname screen and saves it; returns the popup's text, or null when none shows.
	private static string SaveNickname(string nickname)
	{
		ScreenManager.ShowScreen("EnterNickname", false);
		PlayerLoop.RunFor(0.5f);
		Buttons.Type(UnityEngine.Object.FindObjectOfType<EnterNickname>().nicknameInput, nickname);
		Assert.True(Buttons.Press(UnityEngine.Object.FindObjectOfType<EnterNickname>(), "OnSaveNicknameClicked"));
		PlayerLoop.RunFor(1f);
		// Live returns null when no popup is up, which is how a successful save shows here.
		ModalPopup popup = Live<ModalPopup>();
		string text = popup == null ? null : popup.Text;
		if (popup != null) popup.OnOKClicked();
		PlayerLoop.RunFor(0.5f);
		return text;
	}

	[Fact]
	public void ANicknameIsRefusedWithTheCodeOfItsFaultAndAGoodOneIsSaved()
	{
		// A second client logs in from another device holding the name Slugger before the checks,
		// so the lower-case "slugger" below is refused.
		SmartFox other = new SmartFox();
		other.Connect("localhost");
		ISFSObject taken = new SFSObject();
		taken.PutUtfString("cyvera_nickname", "Slugger");
		other.Send(new LoginRequest("another-device", string.Empty, "HomeRunDerby", taken));

		// The empty name and the three bad names each end their popup with a different error code,
		// and only "BigSwinger" saves without a popup.
		Assert.StartsWith("Your nickname must be at least 4 characters", SaveNickname(""));
		Assert.EndsWith("Error Code: 10012", SaveNickname(new string('a', 21)));
		Assert.EndsWith("Error Code: 10014", SaveNickname("BigHacker"));
		Assert.EndsWith("Error Code: 10013", SaveNickname("slugger"));
		Assert.Null(SaveNickname("BigSwinger"));
		Assert.Equal("BigSwinger", DatabaseManager.ActiveUser.Username);

		// After a relaunch the currency bar names the player once the game has logged in again.
		Launch();
		Press<SplashScreenContent>("OnAdvanceClicked");
		Press<MainMenu>("OnRankingClicked");
		// Logging in again may take several frames after the ranking screen asks for it; the wait
		// allows up to 5 seconds.
		RunUntil(() => DerbyNetwork.Instance.IsLoggedIn(), 5f);
		Assert.Equal("BigSwinger", Live<CurrencyBar>().transform.Find("StatsButton/PlayerStats/Name").GetComponent<UILabel>().text);
	}
}
