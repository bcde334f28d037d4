/*
 * Represents one reward tier button that tracks whether it is selected and whether it is the
 * user's tier. ItemSelected stores the flag and swaps the button's default color between blue and
 * gray, applying it at once. ItemClicked only sets the flag without recoloring.
 */
using UnityEngine;
using CYVERA.Network;
using DG.Tweening;

public class TournamentTierItem : MonoBehaviour {
    public bool isSelected;
    public bool isUsersTier;
    public TournamentPlayer.RewardTier rewardTier;
    public GameObject userBadge;
    private Color colorSelected = new Color(0f, .40784f, 1f, 1f);
    private Color colorNormal = new Color(139f / 255f, 139f / 255f, 139f / 255f);
    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {

    }

    public void ItemClicked() {
        isSelected = true;
    }

    public void ItemSelected(bool selected) {
        isSelected = selected;
        UIButton btn = GetComponent<UIButton>();
        btn.defaultColor = isSelected ? colorSelected : colorNormal;
        btn.UpdateColor(true, true);
    }

    public void DisplayUserBadge(bool display) {
        // The flag and the badge always change together.
        isUsersTier = display;
        userBadge.SetActive(display);
    }
}
