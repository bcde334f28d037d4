/*
 * Checks what a launch loads from the content bundles, using a Launch that waits until the CMS
 * completes or a modal popup stops it. One test reads players, stadiums, textures, uniforms, the
 * season, packs and bats back from the filled databases. Another hides a bundle folder and expects
 * the CMS error popup. The third measures the generated jersey lettering through the centres of
 * its mesh quads.
 */
using System.IO;
using System.Linq;
using AssetBundles;
using ContentManagementSystem;
using ObjectPersistence;
using UnityEngine;
using Xunit;

public class ContentTests : GameTestBase
{
	// A launch as the player makes it, until the CMS has loaded the content or stopped on a popup.
	private static new void Launch()
	{
		// && binds tighter than ||, so the wait ends either when the CMS exists and is complete or
		// as soon as any modal popup is live.
		Load("Loader", () => CMS.Instance != null && CMS.Instance.IsComplete || Live<ModalPopup>() != null, 300);
		PlayerLoop.RunFor(1f);
	}

	private static Vector3[] LetterCenters(Component print, int letters)
	{
		Vector3[] v = print.transform.Find("Generated Mesh").GetComponent<MeshFilter>().mesh.vertices;
		// Each letter is one quad of four vertices, so eight letters must give exactly 32. A
		// letter's centre is the mean of its four corners.
		Assert.Equal(letters * 4, v.Length);
		return Enumerable.Range(0, letters).Select(i => (v[i * 4] + v[i * 4 + 1] + v[i * 4 + 2] + v[i * 4 + 3]) / 4f).ToArray();
	}

	[Fact]
	public void AtLaunchTheContentBundlesFillThePlayerStadiumAndOtherDataAndTheDownloadPopupCloses()
	{
		Launch();

		Assert.True(CMS.Instance.IsComplete);
		Assert.Null(Live<DownloadPopup>());
		Player delgado = DatabaseManager.PlayerDb.GetPlayer(201);
		Assert.Equal("Marcus Delgado", delgado.Name);
		Assert.Equal("GWY", delgado.Team.ShortName);
		Assert.True(delgado.ShouldBatLeft);
		Assert.Equal(1, DatabaseManager.PlayerDb.Version);
		StadiumDBData gateway = DatabaseManager.StadiumDB.GetStadiumById(2);
		Assert.Equal("Gateway Field", gateway.Name);
		Assert.NotNull(gateway.GetTexture(StadiumDBData.eTextureType.Full));
		Assert.NotNull(TextureLibrary.GetPlayerCardTexture(201));
		Assert.Equal("NL", UniformDataManager.Instance.GetDefaultUniformForPlayer(delgado).name);
		Assert.Equal("Summer Slugfest", SeasonPassManager.GetActiveSeason().name);
		Assert.Equal(6, CardPackManager.Instance.GetPackConfigByType(PackData.PackType.Gold, null).totalNumber);
		Assert.Equal("Thunder Birch", DatabaseManager.EquipmentDb.GetBat(7).Name);
	}

	[Fact]
	public void AMissingContentBundleStopsTheLaunchOnTheCmsErrorPopup()
	{
		string bundle = Path.Combine(AssetBundleManager.ContentFolder, "playerdata"), aside = bundle + ".missing";
		// The folder is only renamed, and the finally block moves it back even when an assertion
		// fails, so later tests launch with the content present.
		Directory.Move(bundle, aside);
		try
		{
			Launch();
			Assert.False(CMS.Instance.IsComplete);
			// The databases report ready although the CMS stopped, so the failure shows through
			// the popup instead.
			Assert.True(DatabaseManager.IsReady());
			Assert.Equal(Localization.instance.Get("$Bundle_ManifestError"), Live<ModalPopup>().Text);
			Assert.StartsWith("The game content could not be loaded", Live<ModalPopup>().Text);
		}
		finally { Directory.Move(aside, bundle); }
	}

	[Fact]
	public void TheChosenPlayersJerseyIsLetteredWithHisNameArchedOverHisNumber()
	{
		Launch();

		Transform letters = UniformLetterGenerator.Instance.transform;
		LetterPrintArch name = letters.Find("PlayerName").GetComponent<LetterPrintArch>();
		LetterPrintFlat number = letters.Find("PlayerNumber").GetComponent<LetterPrintFlat>();
		Assert.Equal("CALDWELL", name.label);
		Assert.Equal("27", number.label);
		Vector3[] c = LetterCenters(name, 8);
		for (int i = 1; i < 8; i++)
			Assert.True(c[i].x > c[i - 1].x, "the name runs left to right");
		// Index 4 is the middle of eight letters, and it must rise at least 0.01 above both the
		// first and the last letter for the name to count as arched.
		Assert.True(c[4].y > c[0].y + 0.01f && c[4].y > c[7].y + 0.01f, "the middle of the name rides higher than its ends");
		Vector3[] n = LetterCenters(number, 2);
		// The number is flat: both digit centres share a height to four decimals.
		Assert.Equal(n[0].y, n[1].y, 4);
		Renderer jersey = Live<PlayerModel>().transform.Find("Player_Full_LOD0/AVG_Jersey_LOD0").GetComponent<Renderer>();
		Texture lettered = jersey.material.GetTexture("_NameTex");
		Assert.NotNull(lettered);

		PlayerModelOverlay.ResetUniform();
		PlayerLoop.RunFrame();
		// A destroyed Unity object compares as false, so one frame after the reset the old
		// lettering texture must be gone while the jersey holds a new one.
		Assert.False(lettered, "the lettering it replaced is released");
		Assert.True(jersey.material.GetTexture("_NameTex"));
	}
}
