// Stand-in for NGUI: UIInput, a text field that keeps its value, shows it on its label and fires onChange/onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum InputType { Standard, AutoCorrect, Password }

	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		// No character limit, validation or saved value is applied here, unlike NGUI's UIInput,
		// and a null value is stored as empty.
		set
		{
			string v = value ?? "";
			if (mValue == v) return;
			mValue = v;
			UpdateLabel();
			if (current != null) return;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}

	public string text { get { return value; } set { this.value = value; } }

	public bool isSelected
	{
		get { return selection == this; }
		set { if (value) selection = this; else if (selection == this) selection = null; }
	}

	void OnSelect(bool isSelected) { this.isSelected = isSelected; }

	void OnDisable() { isSelected = false; }

	public void Submit()
	{
		if (current != null) return;
		current = this;
		EventDelegate.Execute(onSubmit);
		current = null;
	}

	public void UpdateLabel()
	{
		if (label != null) label.text = inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
	}
}
