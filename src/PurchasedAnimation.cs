/*
 * Plays a purchase confirmation and then hides itself. It tweens in and fades up, starts the
 * sprite animation after 0.25 seconds, then tweens out about 1.5 seconds later. The caller's
 * callback runs when the out tween finishes.
 */
using System.Collections;
using UnityEngine;

public class PurchasedAnimation : MonoBehaviour
{
    [SerializeField] UITweener tweenIn;
    [SerializeField] UITweener tweenOut;
    [SerializeField] UITweener alphaTween;
    [SerializeField] UISpriteAnimation spriteAnimation;

    bool isPlaying;
    
    public void ShowAnimation(System.Action onCompleteCallback = null)
    {
        NGUITools.SetActive(this.gameObject, true);
        StartCoroutine(Sequence(onCompleteCallback));
    }

    IEnumerator Sequence(System.Action onCompleteCallback = null)
    {
        tweenIn.ResetToBeginning();
        tweenIn.PlayForward();
        alphaTween.ResetToBeginning();
        alphaTween.PlayForward();

        yield return new WaitForSeconds(0.25f);

        // Resetting the sprite animation before activating it makes it start from its first frame
        // on every showing.
        spriteAnimation.Reset();
        NGUITools.SetActive(spriteAnimation.gameObject, true);

        yield return new WaitForSeconds(1.5f);

        // The out-tween's finish handler deactivates the object and then runs the callback.
        tweenOut.onFinished.Add(new EventDelegate(() =>
        {
            NGUITools.SetActive(this.gameObject, false);
            if (onCompleteCallback != null)
            {
                onCompleteCallback();
            }
            // Nulling the captured callback makes it run at most once, even if the finish event
            // fires again.
            onCompleteCallback = null;
        }));

        tweenOut.ResetToBeginning();
        tweenOut.PlayForward();
        // Reversing the alpha tween fades the object out while tweenOut plays.
        alphaTween.PlayReverse();
    }
}
