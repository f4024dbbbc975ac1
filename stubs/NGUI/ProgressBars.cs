// Stand-in for NGUI: UIProgressBar and its kinds UISlider and UIScrollBar: a value from 0 to 1
// with onChange, run at its start and on each change.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	/// <summary>Clamped to 0..1; a different value runs onChange (see ForceUpdate).</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			ForceUpdate();
		}
	}

	/// <summary>Runs onChange once, the first time its object is active, as NGUI does.</summary>
	void Start() { ForceUpdate(); }

	/// <summary>Sets the value and tells no one (the scroll view's update of its bar).</summary>
	internal void SetValueSilently(float v) { mValue = Mathf.Clamp01(v); }

	/// <summary>Runs onChange as NGUI notifies: only while enabled and with its object active.</summary>
	public void ForceUpdate()
	{
		if (NGUITools.GetActive(this)) EventDelegate.Execute(onChange);
	}
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UIProgressBar { }
