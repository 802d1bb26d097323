// Stand-in for NGUI tweens: they run on game time (Time.deltaTime) as NGUI's do.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tween moves its factor from 0 (from) to 1 (to), or back, by Time.deltaTime / duration per frame while
/// enabled (a new one plays forward, as NGUI's do); at the end it disables itself and runs onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	int mDirection = 1; // 1 forward, -1 reverse, 0 finished

	public void Play() { Play(true); }
	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	void Play(bool forward)
	{
		mDirection = forward ? 1 : -1;
		enabled = true;
	}

	protected void Update()
	{
		if (mDirection == 0) return;
		mFactor += mDirection * (duration > 0f ? Time.deltaTime / duration : 1f);
		bool done = mDirection > 0 ? mFactor >= 1f : mFactor <= 0f;
		if (done) mFactor = mDirection > 0 ? 1f : 0f;
		OnUpdate(mFactor);
		if (!done) return;
		mDirection = 0;
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	/// <summary>Applies the value at factor (0 = from, 1 = to).</summary>
	protected abstract void OnUpdate(float factor);

	protected static Vector3 Lerp(Vector3 a, Vector3 b, float f)
	{
		return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localPosition = Lerp(from, to, factor); }
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localEulerAngles = Lerp(from, to, factor); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.alpha = from + (to - from) * factor;
	}
}
