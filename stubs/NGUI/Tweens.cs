// Stand-in for NGUI: UITweener and the tweens that the scripts use. A play moves tweenFactor towards
// 1 (forward) or 0 (reverse), then runs onFinished; of the tweens only TweenTransform moves its
// object, the others keep the timing alone.
using System.Collections.Generic;
using UnityEngine;

public class UITweener : MonoBehaviour
{
	public float duration = 1f;
	/// <summary>Seconds from a play to the start of the movement.</summary>
	public float delay = 0f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor, mWait;
	bool mPlaying, mForward = true;

	/// <summary>0 at the start, 1 at the end.</summary>
	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	/// <summary>After delay, Update moves the factor at 1/duration per second while the object is
	/// active. With no duration and no delay it arrives at once.</summary>
	public void Play(bool forward)
	{
		mForward = forward;
		mWait = delay;
		mPlaying = true;
		enabled = true;
		if (duration <= 0f && mWait <= 0f) Finish();
	}

	void Update()
	{
		if (!mPlaying) return;
		float dt = Time.deltaTime;
		if (mWait > 0f && (mWait -= dt) > 0f) return;
		if (duration > 0f)
		{
			mFactor += (mForward ? dt : -dt) / duration;
			if (mForward ? mFactor < 1f : mFactor > 0f) { OnUpdate(mFactor); return; }
		}
		Finish();
	}

	/// <summary>Stops at the end and runs onFinished, which may start another play at once.</summary>
	void Finish()
	{
		mFactor = mForward ? 1f : 0f;
		mPlaying = false;
		enabled = false;
		OnUpdate(mFactor);
		EventDelegate.Execute(onFinished);
	}

	/// <summary>Sets the tweened values for the factor.</summary>
	protected virtual void OnUpdate(float factor) { }
}

public class TweenPosition : UITweener { public Vector3 from, to; }

public class TweenHeight : UITweener { public int from = 100, to = 100; }

public class TweenAlpha : UITweener { public float from = 1f, to = 1f; }

public class TweenTransform : UITweener
{
	public Transform from, to;

	/// <summary>Places the object between from and to: position, rotation and scale.</summary>
	protected override void OnUpdate(float factor)
	{
		transform.position = Vector3.Lerp(from.position, to.position, factor);
		transform.rotation = Quaternion.Slerp(from.rotation, to.rotation, factor);
		transform.localScale = Vector3.Lerp(from.localScale, to.localScale, factor);
	}
}
