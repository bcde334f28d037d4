/*
 * Drives the head-to-head versus overlay: SetGameInfo shows it with both players' cards and a
 * hidden message, and the message methods then cross-fade the text. StartGame shows "GO!" and,
 * through FadeOut, fades the whole panel after two seconds and then deactivates it.
 */
using UnityEngine;
using System.Collections;

public class MPVersusPanel : MonoBehaviour {

	[SerializeField] private UILabel outputText;
	[SerializeField] private UITexture localPlayerTexture;
	[SerializeField] private UITexture opponentPlayerTexture;
	[SerializeField] private UISprite vsSprite;

	public void SetGameInfo(HeadToHeadGame game) {
		NGUITools.SetActive(gameObject, true);
		GetComponent<UISprite>().alpha = 1f;
		outputText.text = string.Empty;
		outputText.alpha = 0f;

		// The alternate-team card applies only to the local side, and the opponent always gets its
		// default card.
		if(DatabaseManager.ActiveUser.IsUsingAltTeam()) {
			localPlayerTexture.mainTexture = ContentManagementSystem.TextureLibrary.GetPlayerCardTexture(DatabaseManager.ActiveUser.PlayerUsed, DatabaseManager.ActiveUser.AltTeam) as Texture2D;
		} else
			localPlayerTexture.mainTexture = ContentManagementSystem.TextureLibrary.GetPlayerCardTexture(game.GetLocalPlayer().GetCyveraPlayer().id) as Texture2D;
		opponentPlayerTexture.mainTexture = ContentManagementSystem.TextureLibrary.GetPlayerCardTexture(game.GetOpponentPlayer().GetCyveraPlayer().id) as Texture2D;
	}

	public void ShowWaitingLabel() {
		outputText.alpha = 0f;
		// The VS sprite fades out first, and the waiting text is set and faded in only once that
		// tween finishes.
		TweenAlpha tween = TweenAlpha.Begin(vsSprite.gameObject, 0.25f, 0f);
		// The delegate is declared before it is assigned so the lambda can remove itself from
		// onFinished, which keeps the callback from running again on a later finish of the same
		// tween.
		EventDelegate evt = null;
		evt = new EventDelegate(()=> {
			tween.RemoveOnFinished(evt);
			outputText.text = "WAITING FOR OPPONENT";
			TweenAlpha.Begin(outputText.gameObject, 0.25f, 1f);
		});
		tween.onFinished.Add(evt);
		
	}

	public void ShowGameReady() {
		FadeToText("GET READY!");
	}

	public void StartGame() {
		FadeToText("GO!");
		StartCoroutine(FadeOut());
	}

	public void ShowRoundEndMessage() {
		outputText.text = "ROUND COMPLETE!\nWaiting for opponent...";
		GetComponent<UISprite>().alpha = 1f;
		NGUITools.SetActive(gameObject, true);
	}

	void FadeToText(string text) {
		// This uses the same fade-out, swap, fade-in pattern as ShowWaitingLabel, applied to the
		// message label itself, so the text is replaced only after it has faded to zero.
		TweenAlpha tween = TweenAlpha.Begin(outputText.gameObject, 0.25f, 0f);
		EventDelegate evt = null;
		evt = new EventDelegate(() => {
			tween.RemoveOnFinished(evt);
			outputText.text = text;
			TweenAlpha.Begin(outputText.gameObject, 0.25f, 1f);
		});
		tween.onFinished.Add(evt);		
	}

	IEnumerator FadeOut() {
		yield return new WaitForSeconds(2f);
		float elapsedtime = 0f;
		float fadeTime = 0.5f;

		while(elapsedtime < fadeTime) {
			GetComponent<UISprite>().alpha = Mathf.Lerp(1f, 0f, elapsedtime / fadeTime);
			elapsedtime += Time.deltaTime;
			yield return null;
		}
		NGUITools.SetActive(gameObject, false);
	}

	IEnumerator FadeIn() {
		GetComponent<UISprite>().alpha = 0f;
		float elapsedtime = 0f;
		float fadeTime = 0.5f;

		while(elapsedtime < fadeTime) {
			GetComponent<UISprite>().alpha = Mathf.Lerp(0f, 1f, elapsedtime / fadeTime);
			elapsedtime += Time.deltaTime;
			yield return null;
		}
		GetComponent<UISprite>().alpha = 1f;
	}
}
