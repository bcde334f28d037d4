/*
 * Listens to the sibling UISwitch's colour updates and shows either the glow or the column
 * highlight, never both: active shows the highlight and inactive shows the glow.
 */
using UnityEngine;

[RequireComponent(typeof(UISwitch))]
public class LeaderboardSwitch : MonoBehaviour {

    [SerializeField] private GameObject glow;

    [SerializeField] private GameObject columnHighlight;

	private void Start () {
        GetComponent<UISwitch>().OnColorUpdate += OnColorUpdate;
	}

    private void OnColorUpdate(bool isActive)
    {
        NGUITools.SetActive(glow, !isActive);
        NGUITools.SetActive(columnHighlight, isActive);
    }

}
