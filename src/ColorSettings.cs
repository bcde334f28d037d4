/*
 * Inspector-edited list of named colours, looked up by exact name.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorSettings : MonoBehaviour
{
	[System.Serializable]
	public class NamedColor
	{
		public string name;
		public Color color = Color.white;
	}

	[SerializeField]
	List<NamedColor> colors = new List<NamedColor>();

	public Color GetColorByName(string colorName)
	{
		// With duplicate names the first match wins; an unknown name logs an error and falls back
		// to white.
		NamedColor namedColor = colors.Find(x => x.name == colorName);
		if (namedColor == null)
		{
			Debug.LogError("ColorSettings: no colour named " + colorName + " on " + name);
			return Color.white;
		}
		return namedColor.color;
	}
}
