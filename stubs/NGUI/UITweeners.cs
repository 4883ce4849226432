// Working replacement of NGUI's tweeners (UITweener, TweenScale, TweenAlpha, TweenPosition): each frame they move their value from `from` to `to` over `duration`.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public static UITweener current;

	public float duration = 1f;
	public float delay;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDirection = 1f;
	float mDelayLeft;

	protected void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			return;
		}
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + mDirection * dt / duration) : (mDirection > 0f ? 1f : 0f);
		Sample(mFactor);
		// Every tweener stops after a single pass; NGUI's Loop and PingPong styles, which keep a
		// tween running, do not exist here.
		if ((mDirection > 0f && mFactor >= 1f) || (mDirection < 0f && mFactor <= 0f))
		{
			enabled = false;
			UITweener previous = current;
			current = this;
			EventDelegate.Execute(onFinished);
			current = previous;
		}
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		mDelayLeft = delay;
		enabled = true;
	}

	/// <summary>
	/// The factor reaches OnUpdate unchanged here, so every tween is linear; NGUI's Sample first
	/// reshapes it with the tweener's animation curve and easing method.
	/// </summary>
	public void Sample(float factor)
	{
		OnUpdate(factor);
	}

	protected abstract void OnUpdate(float factor);

	// Adds the tweener to the object if it has none, and starts it from the beginning.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.delay = 0f;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.mDelayLeft = 0f;
		comp.enabled = true;
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		if (duration <= 0f) { comp.Sample(1f); comp.enabled = false; }
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor) { value = from * (1f - factor) + to * factor; }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect Rect() { return GetComponent<UIRect>(); }

	public float value
	{
		get { UIRect rect = Rect(); return rect != null ? rect.alpha : 1f; }
		set { UIRect rect = Rect(); if (rect != null) rect.alpha = value; }
	}

	protected override void OnUpdate(float factor) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) { comp.Sample(1f); comp.enabled = false; }
		return comp;
	}
}
