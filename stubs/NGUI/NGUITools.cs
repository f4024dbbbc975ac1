// Stand-in for NGUI: NGUITools (the helpers that the scripts call) and UICamera's hovered object.
using UnityEngine;

public static class NGUITools
{
	/// <summary>A copy of the prefab as a child of parent, at its origin, with the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>Marks an object changed for the editor; nothing to do here.</summary>
	public static void SetDirty(Object obj) { }

	/// <summary>Enabled, and its object active in the hierarchy.</summary>
	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}
}

public class UICamera : MonoBehaviour
{
	/// <summary>The object under the touch or mouse (the host sets it).</summary>
	public static GameObject hoveredObject;
}
