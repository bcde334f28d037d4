/*
 * Builds one looping tween timeline that animates every chevron in the serialized array. Each
 * chevron fades toward destinationAlpha and back while sliding along its local X axis, and its
 * start time is staggered by its index so they ripple in order.
 */
using UnityEngine;
using DG.Tweening;

public class AnimatedChevs : MonoBehaviour {

    [SerializeField]
    private GameObject[] chevs;
    [SerializeField]
    private float destinationAlpha;
    [SerializeField]
    private float delayBetweenSequences;
    [SerializeField]
    private float delayBetweenAnims;
    [SerializeField]
    private float time;
    [SerializeField]
    private float distance;
    [SerializeField]
    private Ease easeType;

	// Use this for initialization
	void Start () {
        Animate();
	}

    private void Animate()
    {
        var mySequence = DOTween.Sequence();

        for(int i = 0; i < chevs.Length; i++)
        {
            var chevObj = chevs[i];
            var chev = chevObj.GetComponent<UISprite>();

            // Chevron i starts at delayBetweenSequences + i * delayBetweenAnims; with 0.5 and 0.1,
            // the third chevron (i = 2) starts at 0.7s. The fade lasts time/2 and yoyos twice, so
            // fading out and back spans the same time as the move.
            mySequence.Insert(delayBetweenSequences + (i * delayBetweenAnims), DOTween.To(() => chev.alpha, x => chev.alpha = x, destinationAlpha, time / 2).SetLoops(2, LoopType.Yoyo));
            mySequence.Insert(delayBetweenSequences + (i * delayBetweenAnims), chevObj.transform.DOLocalMoveX(distance, time).SetEase(easeType));
        }

        // A loop count of -1 repeats the whole staggered timeline indefinitely.
        mySequence.SetLoops(-1);
        mySequence.Play();
    }
}
