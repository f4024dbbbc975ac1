// Stand-in for NGUI: UIScrollView and UIGrid. A view keeps how far it is dragged (0 at the start
// of its list, 1 at the end) instead of moving anything; a grid lays nothing out.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical }

	public delegate void OnDragNotification();

	public Movement movement = Movement.Vertical;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	/// <summary>Run when a drag ends (the host runs it after its drag).</summary>
	public OnDragNotification onDragFinished;
	/// <summary>How far the view is dragged along its movement: 0 start (top), 1 end. Read it;
	/// move the view with SetDragAmount.</summary>
	public float dragAmount;
	bool mIgnoreCallbacks;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>The content, from this object's top left: one grid cell for each active item of the
	/// grid below, in lines of the grid's maxPerLine across the movement.</summary>
	public Bounds bounds
	{
		get
		{
			UIGrid grid = GetComponentInChildren<UIGrid>();
			if (grid == null) return new Bounds(Vector3.zero, Vector3.zero);
			int count = grid.GetChildList().Count;
			int across = grid.maxPerLine > 0 ? Mathf.Min(grid.maxPerLine, count) : Mathf.Min(1, count);
			int lines = across > 0 ? (count + across - 1) / across : 0;
			Vector3 size = movement == Movement.Horizontal
				? new Vector3(lines * grid.cellWidth, across * grid.cellHeight, 0f)
				: new Vector3(across * grid.cellWidth, lines * grid.cellHeight, 0f);
			return new Bounds(new Vector3(size.x / 2f, -size.y / 2f, 0f), size);
		}
	}

	/// <summary>Whether the content is longer than the panel's view along the movement.</summary>
	public bool shouldMove
	{
		get
		{
			Vector2 view = panel != null ? panel.clipSize : Vector2.zero;
			Vector3 size = bounds.size;
			return movement == Movement.Horizontal ? size.x > view.x : size.y > view.y;
		}
	}

	void Start()
	{
		// From now on the view follows its bars when they change from elsewhere.
		if (horizontalScrollBar != null) horizontalScrollBar.onChange.Add(new EventDelegate(OnScrollBar));
		if (verticalScrollBar != null) verticalScrollBar.onChange.Add(new EventDelegate(OnScrollBar));
	}

	void OnScrollBar()
	{
		if (mIgnoreCallbacks) return;
		mIgnoreCallbacks = true;
		try
		{
			SetDragAmount(horizontalScrollBar != null ? horizontalScrollBar.value : 0f,
				verticalScrollBar != null ? verticalScrollBar.value : 0f, false);
		}
		finally { mIgnoreCallbacks = false; }
	}

	/// <summary>Drags the view to x (horizontal) or y (vertical): 0 start .. 1 end.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		dragAmount = Mathf.Clamp01(movement == Movement.Horizontal ? x : y);
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>Back to the start of the list, bars updated.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
		SetDragAmount(0f, 0f, true);
	}

	/// <summary>Puts the bar of the movement at the drag amount and runs its onChange, changed or not.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		UIProgressBar bar = movement == Movement.Horizontal ? horizontalScrollBar : verticalScrollBar;
		if (bar == null) return;
		bool ignoring = mIgnoreCallbacks;
		mIgnoreCallbacks = true;
		try
		{
			bar.SetValueSilently(dragAmount);
			bar.ForceUpdate();
		}
		finally { mIgnoreCallbacks = ignoring; }
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Items on one line across the scroll direction; 0 = one.</summary>
	public int maxPerLine = 0;
	/// <summary>Set true to reposition on the next Update.</summary>
	public bool repositionNow = false;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>The active children, in order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	/// <summary>Keeps the content within its panel: the scroll view on this object or above
	/// updates its bars.</summary>
	public void Reposition()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			UIScrollView view = t.GetComponent<UIScrollView>();
			if (view != null) { view.UpdateScrollbars(true); return; }
		}
	}
}
