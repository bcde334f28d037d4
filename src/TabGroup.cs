/*
 * Hooks Select to every child tab, inactive ones included, so a click activates that tab and
 * deactivates the rest.
 */
using UnityEngine;

public class TabGroup : MonoBehaviour
{
	private void Start()
	{
		foreach (TabButton tab in GetComponentsInChildren<TabButton>(true))
			tab.OnTabClicked += Select;
	}

	public void Select(TabButton selected)
	{
		foreach (TabButton tab in GetComponentsInChildren<TabButton>(true))
			tab.SetActiveState(tab == selected);
	}
}
