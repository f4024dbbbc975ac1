// Stand-in for NGUI: UIButtonColor, UIButton and UIToggle. NGUI hands them a tap as
// SendMessage("OnClick") and a press as SendMessage("OnPress", bool).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Pressed, Disabled }

	/// <summary>The colour of the Normal state.</summary>
	public Color defaultColor = Color.white;
	protected State mState = State.Normal;

	public State state { get { return mState; } }

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	/// <summary>Changes the state (the colour would follow it; nothing is drawn here).</summary>
	public virtual void SetState(State state, bool instant) { mState = state; }

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false);
	}
}

public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool mDisabled;

	/// <summary>Enabled as a component and not turned off through this property.</summary>
	public override bool isEnabled
	{
		get { return enabled && !mDisabled; }
		set
		{
			mDisabled = !value;
			SetState(value ? State.Normal : State.Disabled, true);
		}
	}

	void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mIsActive;

	/// <summary>Checked or not; a different value runs onChange.</summary>
	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (mIsActive == value) return;
			mIsActive = value;
			EventDelegate.Execute(onChange);
		}
	}

	void OnClick() { if (enabled) value = !value; }
}
