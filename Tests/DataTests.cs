/*
 * Checks the save, User.xml in the data folder, across launches that each build the DeviceCheck
 * scene and run one frame. The tests cover what the save keeps, including fractional records under
 * a decimal-comma culture, and how it is checked against changes. They also cover the error popup
 * for a corrupted save and how files in the Backup folder are merged into the user and removed.
 * Log messages are collected for the life of each test instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ObjectPersistence;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DataTests : GameTestBase
{
	private readonly List<string> logs = new List<string>();

	public DataTests()
	{
		// The handler is removed again in Dispose, so a finished test's list stops collecting.
		Application.logMessageReceived += Listen;
	}

	public override void Dispose()
	{
		Application.logMessageReceived -= Listen;
		base.Dispose();
	}

	private void Listen(string text, string stack, LogType type) { logs.Add(text); }

	private string SavePath { get { return Path.Combine(dataPath, "User.xml"); } }

	private string BackupPath { get { return Path.Combine(dataPath, "Backup"); } }

	/// <summary>A launch: the splash's next scene, the device check, through its first frame.</summary>
	private new UserDB Launch()
	{
		// One frame after building the scene, a UserDB is expected to exist and is returned; every
		// launch builds the scene anew.
		SceneManager.Build("DeviceCheck", LoadSceneMode.Single);
		PlayerLoop.RunFrame();
		return UnityEngine.Object.FindObjectOfType<UserDB>();
	}

	[Fact]
	public void TheSaveKeepsOwnedPlayersEquipmentAndCurrenciesEncryptedAcrossLaunches()
	{
		UserDB first = Launch();
		User user = first.GetUser(0);
		// The first launch's user starts with 1000 coins and owns only player 195.
		Assert.Equal(1000, user.Coins);
		Assert.Equal(new List<int> { 195 }, user.PlayersOwned);
		user.Coins = 4321;
		user.SeltaLor = 77;
		user.Tickets = 3;
		user.PlayersOwned.Add(201);
		user.BatsOwned.Add(3);
		user.CleatsOwned.Add(5);
		user.GlovesOwned.Add(2);
		user.StadiumsOwned.Add(2);
		user.SetBat(3);
		user.PlayerUsed = 201;
		user.AddConsumable(10, 2);
		Assert.True(user.VerifyNewRecord(StatsTracker.eStatType.LongestHR, true, true, 452f, new DateTime(2018, 7, 16)));
		first.SaveList();
		string onDisk = Encoding.UTF8.GetString(File.ReadAllBytes(SavePath));
		// Neither the marker string nor the new coin count may appear in the file's text, so the
		// values are not saved as plain text.
		Assert.DoesNotContain("CYVERA", onDisk);
		Assert.DoesNotContain("4321", onDisk);

		User again = Launch().GetUser(0);
		Assert.Equal(4321, again.Coins);
		Assert.Equal(77, again.SeltaLor);
		Assert.Equal(3, again.Tickets);
		Assert.Equal(new List<int> { 195, 201 }, again.PlayersOwned);
		// Bat 0 was already owned, so adding 3 gives {0, 3}.
		Assert.Equal(new List<int> { 0, 3 }, again.BatsOwned);
		Assert.Contains(5, again.CleatsOwned);
		Assert.Contains(2, again.GlovesOwned);
		Assert.True(again.OwnsStadium(2));
		Assert.Equal(3, again.ActiveBat);
		Assert.Equal(201, again.PlayerUsed);
		Assert.Equal(2, again.NumConsumablesOwned(10));
		// Consumable 1 was never added in this test, so its count of 1 comes from the starting
		// user.
		Assert.Equal(1, again.NumConsumablesOwned(1));
		DateTime when;
		Assert.Equal(452f, again.GetRecord(StatsTracker.eStatType.LongestHR, true, true, out when));
		Assert.Equal(new DateTime(2018, 7, 16), when);
		// A 400 can't beat the stored 452, so it is not a new record.
		Assert.False(again.VerifyNewRecord(StatsTracker.eStatType.LongestHR, true, true, 400f, DateTime.Now));
	}

	[Fact]
	public void OnADeviceWhoseNumbersHaveADecimalCommaAFractionalRecordIsKeptAcrossLaunches()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// German formatting writes 452.5 as "452,5", which tests that records survive a decimal
		// comma. The culture is restored in finally.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			UserDB first = Launch();
			Assert.True(first.GetUser(0).VerifyNewRecord(StatsTracker.eStatType.LongestHR, true, true, 452.5f, new DateTime(2018, 7, 16)));
			Assert.True(first.GetUser(0).VerifyNewRecord(StatsTracker.eStatType.TotalDistance, true, true, 12f, new DateTime(2018, 7, 16)));
			first.SaveList();

			User again = Launch().GetUser(0);
			Assert.Equal(452.5f, again.GetRecord(StatsTracker.eStatType.LongestHR, true, true));
			Assert.Equal(12f, again.GetRecord(StatsTracker.eStatType.TotalDistance, true, true));
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void ASaveThatIsPlainOrAlteredFailsValidation()
	{
		UserDB db = Launch();
		Assert.True(db.IsValid());
		byte[] bytes = File.ReadAllBytes(SavePath);
		// Flipping bit 0x20 of the middle byte alters one byte of the saved file.
		bytes[bytes.Length / 2] ^= 0x20;
		File.WriteAllBytes(SavePath, bytes);
		// The same db answers differently once the file changes, so IsValid checks the file as it
		// is on disk when called.
		Assert.False(db.IsValid());
		// The plain default user from Resources must also be rejected.
		File.WriteAllText(SavePath, Resources.Load<TextAsset>("UserDB").text);
		Assert.False(db.IsValid());
	}

	[Fact]
	public void ACorruptedSaveShowsError40000AndOnOkIsBackedUpAndStartedAfresh()
	{
		Launch();
		// Overwriting the save between launches makes the second launch read a file that isn't a
		// save.
		File.WriteAllText(SavePath, "not a save");

		Launch();
		ModalPopup popup = UnityEngine.Object.FindObjectOfType<ModalPopup>();
		Assert.NotNull(popup);
		Assert.StartsWith("Your saved game could not be read", popup.Text);
		Assert.EndsWith("Error Code: 40000", popup.Text);
		Assert.True(Buttons.Press(popup, "OnOKClicked"));
		PlayerLoop.RunFrame();

		// Exactly one backup file must exist, and it must hold the corrupted text as it was.
		Assert.Equal(new[] { "not a save" }, Array.ConvertAll(Directory.GetFiles(BackupPath, "User*"), File.ReadAllText));
		Assert.True(UnityEngine.Object.FindObjectOfType<UserDB>().IsValid());
		Assert.Equal(1000, UnityEngine.Object.FindObjectOfType<UserDB>().GetUser(0).Coins);
		PlayerLoop.RunFor(2f);
		// Two more seconds let the game move on, and some log line must then mention 'Master'.
		Assert.Contains(logs, l => l.Contains("'Master'"));
	}

	[Fact]
	public void ABackupFolderIsAddedToTheUserAndThenDeleted()
	{
		UserDB db = Launch();
		User old = db.GetUser(0);
		old.Coins = 250;
		old.Tickets = 2;
		old.PlayersOwned.Add(202);
		old.StadiumsOwned.Add(2);
		db.SaveList();
		Directory.CreateDirectory(BackupPath);
		// Moving the save into Backup makes it the only copy of the earlier user.
		File.Move(SavePath, Path.Combine(BackupPath, "User_2018.xml"));

		User merged = Launch().GetUser(0);
		// 1250 is the new user's 1000 coins plus the backup's 250. Tickets rise to 7 in the same
		// way, which means the new user's own count is 5 plus the backup's 2.
		Assert.Equal(1250, merged.Coins);
		Assert.Equal(7, merged.Tickets);
		Assert.Equal(new List<int> { 195, 202 }, merged.PlayersOwned);
		Assert.True(merged.OwnsStadium(2));
		// Once merged, the backup is deleted, and the third launch still has 1250, so the merge
		// was saved and not applied twice.
		Assert.Empty(Directory.GetFiles(BackupPath, "User*"));
		Assert.StartsWith("Welcome back!", UnityEngine.Object.FindObjectOfType<ModalPopup>().Text);
		Assert.Equal(1250, Launch().GetUser(0).Coins);
	}

	[Fact]
	public void ABackupReadBeforeACorruptedSavesPopupIsStillAddedToTheFreshUser()
	{
		UserDB db = Launch();
		db.GetUser(0).Coins = 250;
		db.SaveList();
		Directory.CreateDirectory(BackupPath);
		File.Move(SavePath, Path.Combine(BackupPath, "User_2018.xml"));
		File.WriteAllText(SavePath, "not a save");

		Launch();
		Assert.True(Buttons.Press(UnityEngine.Object.FindObjectOfType<ModalPopup>(), "OnOKClicked"));
		PlayerLoop.RunFrame();
		// The backup's 250 coins are added to the fresh user's 1000 even though the corrupted save
		// was replaced after the OK press.
		Assert.Equal(1250, UnityEngine.Object.FindObjectOfType<UserDB>().GetUser(0).Coins);
	}
}
