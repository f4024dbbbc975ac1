// Stand-in for NGUI: UIRect with its anchors, the widgets (UIWidget, UILabel, UISprite, UITexture)
// and UIPanel. They hold their values and draw nothing.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: the offset in pixels from the side it follows.</summary>
	[Serializable]
	public class AnchorPoint
	{
		public int absolute;
	}

	public AnchorPoint topAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	/// <summary>The alpha of the widget's colour.</summary>
	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : UIRect
{
	/// <summary>Width and height of the clipped view (the size part of NGUI's clip region).</summary>
	public Vector2 clipSize = new Vector2(300f, 200f);

	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// How far the content must move to sit within the panel. For the list of a UIScrollView on this
	/// object: 0 once it is dragged to its end or has nothing to scroll, else more the farther it is
	/// from its end, in y, which the scripts read.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		UIScrollView view = GetComponent<UIScrollView>();
		if (view == null || !view.shouldMove || view.dragAmount >= 1f) return Vector3.zero;
		return new Vector3(0f, (1f - view.dragAmount) * 100f, 0f);
	}
}
