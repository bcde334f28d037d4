/*
 * Controls one player avatar on a multiplayer card: an icon sprite with a placeholder fallback,
 * optional bye tag, league tag and winner trophy, a user outline, and fading for eliminated
 * players. Awake finds the icon on this object if none was assigned, then calls FactoryReset,
 * which hides the optional tags, restores full alpha and removes the outline.
 */
using ObjectPersistence;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class MPPlayer : MonoBehaviour {

    [SerializeField] private UISprite userOutline;

    [SerializeField] private UISprite dangerSprite;

    public static readonly string PlaceholderIconName = "NoImageAvailable1";

    [SerializeField] private UISprite playerIcon;

    [SerializeField] private GameObject byeTag;

    [SerializeField] private LeagueTag leagueTag;

    [SerializeField] private GameObject winnerTropy;
    
    private void Awake()
    {
        // Falls back to the UISprite that RequireComponent guarantees on this object.
        if (playerIcon == null) {
            playerIcon = GetComponent<UISprite>();
        }

        FactoryReset();
    }

    public void FactoryReset()
    {
        ToggleByeTag(false);
        ToggleLeagueTag(false);
        ToggleWinnerTrophy(false);
        SetAlpha(1.0f);
        ActivateOutline = false;
    }

    public void ToggleWinnerTrophy(bool on) {
        // The trophy, bye tag and league tag are optional, so a null reference makes these calls
        // do nothing.
        if (winnerTropy != null)
        {
            winnerTropy.SetActive(on);
        }
    }
               
    public bool IsEliminated
    {
        set
        {
            if (value)
            {
                // Eliminated avatars drop to 0.32 alpha, and clearing the flag restores full
                // opacity.
                SetAlpha(EliminatedAlpha);
            }
            else
            {
                SetAlpha(1.0f);
            }
        }
    }

    public string PlayerSpriteName
    {
        get { return playerIcon.spriteName; }
        set
        {
            if (playerIcon == null)
            {
                playerIcon = GetComponent<UISprite>();
            }

            // A name not found in the icon's atlas is swapped for the placeholder sprite, so an
            // unknown avatar still draws something.
            if (playerIcon.atlas.GetSprite(value) != null)
            {
                playerIcon.spriteName = value;
            }
            else
            {
                playerIcon.spriteName = PlaceholderIconName;
            }
        }
    }

    public bool ActivateOutline
    {
        set { userOutline.gameObject.SetActive(value); }
    }
         
    public Color SpriteColor
    {
        get { return playerIcon.color; }
        set { playerIcon.color = value; }
    }

    private static readonly float EliminatedAlpha = 0.32f;
         
    public void ToggleByeTag(bool on)
    {
        if (byeTag != null)
        {
            byeTag.SetActive(on);
        }
    }

    public void ToggleLeagueTag(bool on)
    {
        if (leagueTag != null)
        {
            leagueTag.gameObject.SetActive(on);
        }
    }

    public void SetLeague(Team.eLeague league)
    {
        if (leagueTag != null)
        {
            leagueTag.SetInfo(league);
        }
    }

    public void SetAlpha(float alpha)
    {
        // Alpha goes on this object's own UIWidget, which the required UISprite provides, and not
        // on playerIcon if that was assigned to another object.
        GetComponent<UIWidget>().alpha = alpha;
    }
}
