// Stand-in for NGUI: UIButton (onClick list, enabled state, colours), UIButtonMessage (sends functionName to target on click, press or release) and UIToggle (state, groups), reacting to OnClick/OnPress/OnHover.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public GameObject tweenTarget;
	public Color hover = new Color(0.88f, 0.78f, 0.6f, 1f);
	public Color pressed = new Color(0.72f, 0.64f, 0.5f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] Color mDefaultColor = Color.white;
	[System.NonSerialized] bool mInit;

	public Color defaultColor { get { Init(); return mDefaultColor; } set { Init(); mDefaultColor = value; } }

	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value; else enabled = value;
			UpdateColor(value, false);
		}
	}

	protected virtual void Awake() { Init(); }

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) mDefaultColor = w.color;
	}

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		Init();
		Color c = shouldBeEnabled ? mDefaultColor : disabledColor;
		TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
		if (immediate) { tc.value = c; tc.enabled = false; }
	}

	protected virtual void OnHover(bool isOver) { if (isEnabled) { Init(); TweenColor.Begin(tweenTarget, duration, isOver ? hover : mDefaultColor); } }

	protected virtual void OnPress(bool isPressed) { if (isEnabled) { Init(); TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : mDefaultColor); } }

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

public class UIButtonMessage : MonoBehaviour
{
	/// <summary>
	/// Only click, press and release are kept here. NGUI's UIButtonMessage also triggers on mouse
	/// over, mouse out and double click, and can send to children.
	/// </summary>
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick() { if (trigger == Trigger.OnClick) Send(); }

	void OnPress(bool isPressed) { if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

	void Send()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive = true;
	[System.NonSerialized] bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set { if (!mStarted) startsActive = value; else if (group == 0 || value || optionCanBeNone) Set(value); }
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void Start()
	{
		mStarted = true;
		mIsActive = !startsActive;
		Set(startsActive);
	}

	void OnClick() { if (enabled) value = !value; }

	void Set(bool state)
	{
		if (!mStarted) { mIsActive = startsActive = state; return; }
		if (mIsActive == state) return;
		if (state && group != 0)
			foreach (UIToggle t in list.ToArray()) if (t != this && t.group == group) t.Set(false);
		mIsActive = state;
		if (current != null) return;
		current = this;
		EventDelegate.Execute(onChange);
		current = null;
	}
}
