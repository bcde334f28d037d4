/*
 * Sets the UISprite on this object to the icon for an objective category, named "obj_" plus the
 * category, and falls back to "obj_Generic" when the atlas has no sprite by that name.
 */
using System;
using UnityEngine;



[RequireComponent(typeof(UISprite))]
public class ObjectiveBadge : MonoBehaviour
{
	Objectives parentObjectivesScreen;

	void Awake()
	{
		parentObjectivesScreen = GetComponentInParent<Objectives>();
	}

	public void SetBadgeIcon(ObjectPersistence.Objective.Category category)
	{
		string badgeSpriteName = String.Format("obj_{0}", category.ToString());
		UISpriteData badgeSprite = GetComponent<UISprite>().atlas.GetSprite(badgeSpriteName);
		if(badgeSprite != null)
		{
			GetComponent<UISprite>().spriteName = badgeSpriteName;
		}
		else
		{
			GetComponent<UISprite>().spriteName = "obj_Generic";
		}
	}
}
