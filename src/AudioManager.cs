/*
 * Plays announcer clips through AudioController by ID, keeping the last ID in LastSpeech, and sets
 * the music and ambience category volumes. The round clip's ID is a format string filled with the
 * one-based round number.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public const string MusicCategory = "MUSIC";
	public const string AmbienceCategory = "AMBIENCE";

	public string introNameSpeech = "Announcer_Intro";
	public string roundSpeechFormat = "Announcer_Round{0}";

	public string LastSpeech { get; private set; }

	public void SetAudioDucker(float musicVolume, float ambienceVolume, float fadeTime)
	{
		AudioController.SetCategoryVolume(MusicCategory, musicVolume);
		AudioController.SetCategoryVolume(AmbienceCategory, ambienceVolume);
	}

	public void PlaySpeech(string audioID)
	{
		LastSpeech = audioID;
		AudioController.Play(audioID);
	}

	public void PlayIntroNameSpeech()
	{
		PlaySpeech(introNameSpeech);
	}

	public void PlayIntroSpeechSequence(int roundIndex)
	{
		PlayIntroSpeechSequence(roundIndex, true);
	}

	public void PlayIntroSpeechSequence(int roundIndex, bool withName)
	{
		if (withName)
			PlayIntroNameSpeech();
		// With the default format, roundIndex 0 plays "Announcer_Round1".
		PlaySpeech(string.Format(roundSpeechFormat, roundIndex + 1));
	}
}
