/*
 * Makes one AudioListener the only one enabled by switching off every other enabled listener in
 * the scene and remembering them. RevertListener switches those back on, and each override reverts
 * the previous one first, so a null listener only reverts.
 */
using UnityEngine;

public static class AudioListenerManager
{
	private static AudioListener overrideListener;
	private static AudioListener[] disabled = new AudioListener[0];

	public static AudioListener Current { get { return overrideListener; } }

	public static void OverrideListener(AudioListener listener)
	{
		RevertListener();
		if (listener == null)
			return;
		overrideListener = listener;
		AudioListener[] all = Object.FindObjectsOfType<AudioListener>();
		// Only listeners that were enabled are recorded, so a revert never switches on one that
		// was already off.
		disabled = System.Array.FindAll(all, l => l != listener && l.enabled);
		foreach (AudioListener l in disabled)
			l.enabled = false;
		listener.enabled = true;
	}

	public static void RevertListener()
	{
		foreach (AudioListener l in disabled)
			if (l != null)
				l.enabled = true;
		disabled = new AudioListener[0];
		overrideListener = null;
	}
}
