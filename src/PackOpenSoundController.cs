/*
 * Plays the audio clip named at the given index; an index at or beyond the array length plays
 * nothing.
 */
using UnityEngine;

public class PackOpenSoundController : MonoBehaviour {

	[Header ("Sound")]
	[SerializeField]
	string[] audioClipNames;

	public void PackOpenSound(int SoundChoice) {
		if (SoundChoice < audioClipNames.Length) 
			AudioController.Play(audioClipNames[SoundChoice]);
	}
}
