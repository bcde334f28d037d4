/*
 * Flashes the UISprite on this object by tweening its alpha up and back down, then runs the
 * caller's callback. The whole sequence lasts about 0.25 seconds: 0.05 s wait, 0.1 s up, then 0.1
 * s down.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class ButtonFlash : MonoBehaviour
{
    public void ShowFlash(Action onCompleteCallback)
    {
        UISprite flash = GetComponent<UISprite>();
        float defaultAlpha = flash.alpha;
        
        Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(.05f);
            sequence.Append(DOTween.To(() => flash.alpha, x => flash.alpha = x, 1.0f, .1f));
            // The second tween always ends at alpha 0, whatever alpha the sprite had before.
            sequence.Append(DOTween.To(() => flash.alpha, x => flash.alpha = x, 0.0f, .1f));
            // The null check lets callers pass no callback.
            sequence.AppendCallback(() =>
            {
                if (onCompleteCallback != null)
                {
                    onCompleteCallback();
                }
            });
            sequence.Play();   
    }
}
