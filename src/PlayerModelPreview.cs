/*
 * Displays a player model rendered to a texture inside an NGUI widget, and uses DOTween to move,
 * fade and resize that widget between configured panel positions.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class PlayerModelPreview : MonoBehaviour
{
    [SerializeField]
    UIWidget widget;

    [SerializeField]
    UITexture texture;

    [SerializeField]
    UIWidget centerContainer;

    [SerializeField]
    RenderTextureSetter textureSetter;

    [Serializable]
    public struct PanelPosition
    {
        public float xPos;
        public float yPos;
        public float height;
    }

	[Header("Panel Positions")]
	[SerializeField] public PanelPosition MAIN_MENU;
	[SerializeField] public PanelPosition PLAYER_HUB_CENTER;
	[SerializeField] public PanelPosition OFFSCREEN;
	[SerializeField] public PanelPosition ITEM_SELECT;

    private Vector3 homePosition;

    public void SetMainMenuPosition()
    {
        // An x of zero is treated as unset and replaced with the center container's local x.
        if(Mathf.Abs(MAIN_MENU.xPos) <= 0)
            MAIN_MENU.xPos = centerContainer.transform.localPosition.x;
    }

    void Awake()
    {
        widget = GetComponent<UIWidget>();

        // Follows the setter's render target so the texture keeps showing the model when the
        // target is replaced.
        if(textureSetter != null)
        {
            texture.mainTexture = textureSetter.CurrentTarget;
            textureSetter.OnRenderTextureChange += HandleRenderTextureChange;
        }
    }

    void HandleRenderTextureChange(RenderTexture renderTexture)
    {
        texture.mainTexture = renderTexture;
    }
    
    public void ChangePlayer(int playerID, Action callback = null)
    {
        PlayerModelOverlay.ShowPlayer(playerID, () => {
            AnimateIn(callback);
        });
        // Hidden at once; AnimateIn restores the alpha only after the overlay reports that the new
        // player is shown.
        widget.alpha = 0;
    }

    void AnimateIn(Action callback = null)
    {
        DOTween.To(()=> widget.alpha, x=> widget.alpha = x, 1, 0.5f);
        // From() slides in from local x -100 to the current x over 0.5 s. The end position becomes
        // homePosition, which ResetPosition returns to and which stays the zero vector until one
        // such animation completes.
        transform.DOLocalMoveX(-100, 0.5f).From().OnComplete(()=> 
        {
            if(callback != null) callback();
            homePosition = transform.localPosition;
        });
    }

    public void AnimateToCenter(float time = 0.5f)
    {
        // Tweens world-space x, unlike MoveToPosition, which works in local space.
        transform.DOMoveX(0, time).OnComplete(()=>{});
    }

    public void ResetPosition()
    {
        transform.localPosition = homePosition;
    }

    public void SetTranparent()
    {
        texture.alpha = 0;
    }

    public void SetOpaque()
    {
        texture.alpha = 1;
    }

    public void MoveToPosition(PanelPosition panelPosition, float duration = 0.5f)
    {
        // The two-argument Vector3 sets z to 0, and the height tween rounds each step because
        // widget height is an int.
        transform.DOLocalMove(new Vector3(panelPosition.xPos, panelPosition.yPos), duration);
        var widget = GetComponent<UIWidget>();
        DOTween.To(()=> widget.height, x=> widget.height = Mathf.RoundToInt(x), panelPosition.height, duration);
    }
}
