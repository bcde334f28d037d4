/*
 * Static gameplay events with raise methods. Each On method invokes its event only when a handler
 * is subscribed. The static events keep references to their subscribers until they unsubscribe.
 */
using System;

public static class GameEventManager
{
	public static event Action HitBall;
	public static event Action<int> HomeRunHit;
	public static event Action SwingMiss;
	public static event Action ThrowBall;
	public static event Action Reset;

	public static void OnHitBall() { if (HitBall != null) HitBall(); }
	public static void OnHomeRunHit(int homeRuns) { if (HomeRunHit != null) HomeRunHit(homeRuns); }
	public static void OnSwingMiss() { if (SwingMiss != null) SwingMiss(); }
	public static void OnThrowBall() { if (ThrowBall != null) ThrowBall(); }
	public static void OnReset() { if (Reset != null) Reset(); }
}
