/*
 * A makeup choice button: a click sends its catIndex and subIndex to ProcessMarkupOnFace, which
 * stores subIndex as the preview value and recomposites; ChangeMarkupState toggles selectObject.
 */
using UnityEngine;

public class UIItemMarkup : MonoBehaviour
{	
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		Custom,
		OnEnable,
		OnDisable,
	}
	
	public Trigger trigger = Trigger.OnClick;
	
	public GameObject selectObject;
	
	public int catIndex;
	/// <summary>
	/// A subIndex of 0 or less clears the category's overlay, except for MARKUP_MEIMAO, which falls
	/// back to its base image.
	/// </summary>
	public int subIndex;
	
	private ProjectManager projectManager;
	
	void Awake () {
		GameObject managerObject = GameObject.FindWithTag(Tags.tagManager);
		if (managerObject != null) {
			projectManager = managerObject.GetComponent<ProjectManager>();
		}
	}
	
	void Update () 
	{
		
	}
	
	void OnClick()
	{
		projectManager.markupGroupManager.ProcessMarkupOnFace(catIndex, subIndex);
	}
}
