/*
 * Displays one player's card, scrubbed name and three stats (HR total, distance total, longest) in
 * a score panel. SetPlayerData or SetUserData fills in the card, and InitPlayerScore then sets the
 * starting numbers. The UpdatePlayerScore overloads only ever raise those numbers: they set the HR
 * figure directly and animate the other two with RollUpScore. The currentDisplayed fields hold the
 * last applied values and act as the floor for each update.
 */
using UnityEngine;
using System.Collections;

public class MPPlayerScoreOutput : MonoBehaviour {

	[SerializeField] private UILabel playerNameLabel;
	[SerializeField] private UISprite frame;
	[SerializeField] private UISprite frameBg;
	[SerializeField] private UITexture playertexture;

	[SerializeField] private UILabel hrTotalLabel;
	[SerializeField] private UILabel distanceTotalLabel;
	[SerializeField] private UILabel longestHrLabel;

	int currentDisplayedHR;
	int currentDisplayedDist;
	int currentDisplayedLong;

	public void SetPlayerData(HeadToHeadGamePlayer player) {
		ObjectPersistence.Player playerData = DatabaseManager.PlayerDb.GetPlayer(player.GetCyveraPlayer().id);
		SetUserData(playerData, player.nickname);
		InitPlayerScore(player.hr_total, player.distance_total, player.max_distance);
	}

	public void SetUserData(ObjectPersistence.Player playerData, string name = "") {
		// Only the active user's own selected player gets the alternate-team card, and only while
		// that user is on an alternate team.
		if(playerData.Id == DatabaseManager.ActiveUser.PlayerUsed && DatabaseManager.ActiveUser.IsUsingAltTeam()) {
			playertexture.mainTexture = ContentManagementSystem.TextureLibrary.GetPlayerCardTexture(DatabaseManager.ActiveUser.PlayerUsed, DatabaseManager.ActiveUser.AltTeam) as Texture2D;
		}
		else {
			playertexture.mainTexture = ContentManagementSystem.TextureLibrary.GetPlayerCardTexture(playerData.Id) as Texture2D;
		}
		SetFrame(playerData.Rarity);
		// A null or empty name falls back to the stored player name before banned-word scrubbing.
		if(string.IsNullOrEmpty(name))
			name = playerData.Name;
		playerNameLabel.text = DatabaseManager.BannedWords.wordData.ScrubWord(name);
	}

	private void SetFrame(ObjectPersistence.ShardData.RarityType rarity) {
		string frameName = rarity.ToString().ToLower() + "-large";
		string frameBgName = rarity.ToString().ToLower() + "-bg";
		// For example, Legend gives the frame "legend-large" but the background "epic-bg", while
		// every other rarity uses its own name for both sprites.
		if(rarity == ObjectPersistence.ShardData.RarityType.Legend)
			frameBgName = frameBgName.Replace(ObjectPersistence.ShardData.RarityType.Legend.ToString().ToLower(), ObjectPersistence.ShardData.RarityType.Epic.ToString().ToLower());
		frame.spriteName = frameName;
		frameBg.spriteName = frameBgName;
	}

	private void SetLabelText(UILabel label, string text) {
		if(label != null)
			label.text = text;
	}

	public void InitPlayerScore(int hrTotal, int distanceTotal, int longest) {
		currentDisplayedHR = hrTotal;
		currentDisplayedDist = distanceTotal;
		currentDisplayedLong = longest;
		// Zero or negative values show "--", and unlike the update methods this can also lower the
		// stored values.
		SetLabelText(hrTotalLabel, currentDisplayedHR <= 0 ? "--" : currentDisplayedHR.ToString());
		SetLabelText(distanceTotalLabel, currentDisplayedDist <= 0 ? "--" : currentDisplayedDist.ToString());
		SetLabelText(longestHrLabel, currentDisplayedLong <= 0 ? "--" : currentDisplayedLong.ToString());	
	}

	public void UpdatePlayerScore(HeadToHeadGamePlayer player) {
		UpdatePlayerScore(player.hr_total, player.distance_total, player.max_distance);
		if(player.hr_total > currentDisplayedHR) {
			currentDisplayedHR = player.hr_total;
			SetLabelText(hrTotalLabel, currentDisplayedHR.ToString());
		}
	}

	public void UpdatePlayerScore(int hrTotal, int distanceTotal, int longest) {
		if(hrTotal > currentDisplayedHR) {
			currentDisplayedHR = hrTotal;
			SetLabelText(hrTotalLabel, currentDisplayedHR.ToString());
		}

		if(distanceTotal > currentDisplayedDist) {
			StartCoroutine(RollUpScore(distanceTotalLabel, currentDisplayedDist, distanceTotal));
			// The target is stored at once, so a later update rolls from this target and not from
			// the number shown mid-roll.
			currentDisplayedDist = distanceTotal;
		}
		if(longest > currentDisplayedLong) {
			StartCoroutine(RollUpScore(longestHrLabel, currentDisplayedLong, longest));
			currentDisplayedLong = longest;
		}
	}


	IEnumerator RollUpScore(UILabel label, int startValue, int endValue, float rollTime = 0.5f) {
		float elapsedTime = 0f;
		int rollValue = startValue;
		while(elapsedTime < rollTime) {
			// Each frame takes a rounded linear step, so 100 to 300 at 0.25 s of 0.5 s shows 200.
			// The loop stops before the fraction reaches 1, so the line after it writes the exact
			// end value.
			rollValue = Mathf.RoundToInt(Mathf.Lerp(startValue, endValue, elapsedTime / rollTime));
			SetLabelText(label, rollValue.ToString());
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		SetLabelText(label, endValue.ToString());
	}

}
