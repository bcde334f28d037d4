// Stand-in for the ClockStone Audio Toolkit (AudioController, AudioItem, AudioCategory, AudioObject, PoolableReference): keeps what plays, categories and volumes; plays no sound.
using System.Collections.Generic;
using UnityEngine;

public class AudioCategory
{
	public string Name;
	public float Volume = 1f;
	internal readonly List<AudioItem> items = new List<AudioItem>();
}

public class AudioItem
{
	public string Name;
	public AudioCategory category;
	public AudioClip clip;
	public void UnloadAudioClip() { clip = null; }
}

public class AudioObject
{
	public AudioItem audioItem;
	public Transform parent;
	public float volume = 1f, fadeInTime;
	public bool isMusic;
	internal bool playing = true;
	public string audioID { get { return audioItem.Name; } }
	public AudioCategory category { get { return audioItem.category; } }
	public bool IsPlaying() { return playing; }
	public void FadeIn(float fadeInTime) { this.fadeInTime = fadeInTime; }
	public void Stop() { AudioController.playing.Remove(this); playing = false; }
}

public class PoolableReference<T> where T : class
{
	readonly T obj;
	public PoolableReference(T obj) { this.obj = obj; }
	public T Get()
	{
		AudioObject a = obj as AudioObject;
		return a != null && !a.IsPlaying() ? null : obj;
	}
}

public class AudioController : MonoBehaviour
{
	static readonly Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();
	static readonly Dictionary<string, AudioItem> items = new Dictionary<string, AudioItem>();
	internal static readonly List<AudioObject> playing = new List<AudioObject>();

	public static AudioCategory GetCategory(string name)
	{
		AudioCategory c;
		if (!categories.TryGetValue(name, out c)) categories[name] = c = new AudioCategory { Name = name };
		return c;
	}

	public static float GetCategoryVolume(string name) { return GetCategory(name).Volume; }
	public static void SetCategoryVolume(string name, float volume) { GetCategory(name).Volume = volume; }

	public static AudioItem GetAudioItem(string audioID)
	{
		AudioItem i;
		return items.TryGetValue(audioID, out i) ? i : null;
	}

	public static AudioItem AddToCategory(AudioCategory category, AudioClip audioClip, string audioID)
	{
		AudioItem i = new AudioItem { Name = audioID, category = category, clip = audioClip };
		items[audioID] = i;
		if (category != null) category.items.Add(i);
		return i;
	}

	public static bool RemoveAudioItem(string audioID)
	{
		AudioItem i = GetAudioItem(audioID);
		if (i == null) return false;
		items.Remove(audioID);
		if (i.category != null) i.category.items.Remove(i);
		return true;
	}

	public static AudioObject Play(string audioID) { return Play(audioID, null, false); }
	public static AudioObject Play(string audioID, Transform parentObj) { return Play(audioID, parentObj, false); }

	public static AudioObject PlayMusic(string audioID)
	{
		foreach (AudioObject o in playing.ToArray()) if (o.isMusic) o.Stop();
		return Play(audioID, null, true);
	}

	static AudioObject Play(string audioID, Transform parent, bool music)
	{
		// An unknown ID is registered here as an item without clip or category, and an item
		// already playing gets its existing AudioObject back. No sound plays, unlike the toolkit.
		AudioItem item = GetAudioItem(audioID) ?? AddToCategory(null, null, audioID);
		AudioObject o = playing.Find(p => p.audioItem == item);
		if (o == null) playing.Add(o = new AudioObject { audioItem = item });
		o.parent = parent;
		o.isMusic = music;
		return o;
	}

	public static bool IsPlaying(string audioID) { return playing.Exists(p => p.audioID == audioID); }
	public static bool Stop(string audioID) { return Stop(audioID, 0f); }

	/// <summary>
	/// The fadeOut argument is ignored here and in StopAll: objects stop at once, whereas the
	/// toolkit fades them out.
	/// </summary>
	public static bool Stop(string audioID, float fadeOut)
	{
		bool any = false;
		foreach (AudioObject o in playing.ToArray()) if (o.audioID == audioID) { o.Stop(); any = true; }
		return any;
	}

	public static void StopAll() { StopAll(0f); }
	public static void StopAll(float fadeOut) { foreach (AudioObject o in playing.ToArray()) o.Stop(); }
}
