// The host's part of animation clips: the event a clip sends as it ends. When a trigger of the object's animator is
// set, its state starts (the trigger is used up) and, the clip's length later, the clip's end event is sent to the
// object; a trigger with no end event (a skip) stops the clip that plays.
using System;
using UnityEngine;

public class ClipEvents : MonoBehaviour
{
	[Serializable]
	public class Clip
	{
		public string trigger;
		public string endEvent;
		public float length;
	}

	public Clip[] clips = new Clip[0];

	private Clip playing;
	private float endTime;

	public ClipEvents Add(string trigger, string endEvent, float length)
	{
		Array.Resize(ref clips, clips.Length + 1);
		clips[clips.Length - 1] = new Clip { trigger = trigger, endEvent = endEvent, length = length };
		return this;
	}

	private void Update()
	{
		Animator animator = GetComponent<Animator>();
		foreach (Clip clip in clips)
		{
			if (!animator.GetBool(clip.trigger)) continue;
			animator.ResetTrigger(clip.trigger);
			playing = string.IsNullOrEmpty(clip.endEvent) ? null : clip;
			endTime = Time.time + clip.length / Mathf.Max(animator.speed, 0.01f);
		}
		if (playing != null && Time.time >= endTime)
		{
			Clip done = playing;
			playing = null;
			SendMessage(done.endEvent, SendMessageOptions.DontRequireReceiver);
		}
	}
}
