using UnityEngine;

/// <summary>
/// Tag names of the scene's hub objects, looked up with GameObject.FindWithTag.
/// </summary>
public class Tags {
	public const string tagUIRoot = "UIRoot";
	public const string tagAvatar = "Avatar";
	public const string tagManager = "Manager";
}
