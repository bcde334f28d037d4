/*
 * Overrides six ScreenBase lifecycle hooks, each forwarding straight to the base version, so it
 * behaves exactly like ScreenBase.
 */
using UnityEngine;

public class ScreenBaseTemplate : ScreenBase
{
    public override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnShow()
    {
        base.OnShow();
    }

    public override void TransitionIn()
    {
        base.TransitionIn();
    }

    public override void TransitionInComplete()
    {
        base.TransitionInComplete();
    }

    public override void TransitionOut()
    {
        base.TransitionOut();
    }

    public override void TransitionOutComplete()
    {
        base.TransitionOutComplete();
    }
}
