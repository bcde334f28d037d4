/*
 * Shows a year's logo sprite named "ASGLogo" plus the year, and uses "ASGLogoGeneric" when the
 * atlas is missing or lacks that sprite. SetYear swaps it at once and stops any fade. FadeToYear
 * fades the logo out over fadeTime, swaps the sprite, then fades it back in.
 */
using System.Collections;
using UnityEngine;

public class ASGLogo : MonoBehaviour
{
	[SerializeField]
	UISprite logo;
	[SerializeField]
	float fadeTime = 0.2f;

	string m_year;

	public void SetYear(string year)
	{
		StopAllCoroutines();
		m_year = year;
		logo.spriteName = SpriteName(year);
		logo.alpha = 1f;
	}

	public void FadeToYear(string year)
	{
		// A year already recorded is ignored. m_year changes before the fade starts, so asking for
		// the same year again mid-fade does not restart it.
		if (year == m_year)
		{
			return;
		}
		m_year = year;
		StopAllCoroutines();
		StartCoroutine(FadeRoutine(year));
	}

	IEnumerator FadeRoutine(string year)
	{
		for (float t = 0; t < fadeTime; t += Time.deltaTime)
		{
			logo.alpha = 1f - t / fadeTime;
			yield return null;
		}
		logo.spriteName = SpriteName(year);
		for (float t = 0; t < fadeTime; t += Time.deltaTime)
		{
			logo.alpha = t / fadeTime;
			yield return null;
		}
		logo.alpha = 1f;
	}

	string SpriteName(string year)
	{
		string logoName = "ASGLogo" + year;
		return (logo.atlas != null && logo.atlas.GetSprite(logoName) != null) ? logoName : "ASGLogoGeneric";
	}
}
