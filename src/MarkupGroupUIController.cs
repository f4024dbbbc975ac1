/*
 * Drives the makeup panel UI: it slides the markup group in and out with a TweenPosition, shows
 * one category panel at a time and highlights the chosen category button and item.
 * nGroupMarkupState holds the slide state. PlayTween_GroupMarkup acts only from Start or End and
 * sets a Tweening state, and StopTween_GroupMarkup turns that into the resting state, hiding the
 * markup objects after the slide back. The back and apply buttons first tell MarkupGroupManager to
 * revert or commit, then slide the group out.
 */
using UnityEngine;

public class MarkupGroupUIController : MonoBehaviour
{
	public GameObject mainObject;
	public GameObject categoryObject;
	public GameObject[] markupGroup;
	public GameObject[] markupPannels;
	
	private ProjectManager projectManager;
	private InterfaceManager interfaceManager;
	private UIController uiController;
	private AvatarController avatarController;
	
	private TweenPosition tweenGroupMarkup;
	private TweenStateVal nGroupMarkupState;
	
	void Awake ()
	{
		GameObject managerObject = GameObject.FindWithTag(Tags.tagManager); 
		if( managerObject ) {
			projectManager = managerObject.GetComponent<ProjectManager>();
			interfaceManager = managerObject.GetComponent<InterfaceManager>();
		}
		
		GameObject uiRootObject = GameObject.FindWithTag(Tags.tagUIRoot); 
		if( uiRootObject ) {
			uiController = uiRootObject.GetComponent<UIController>();
		}
		
		GameObject avatarObject = GameObject.FindWithTag(Tags.tagAvatar); 
		if( avatarObject ) {
			avatarController = avatarObject.GetComponent<AvatarController>();
		}		

		if( categoryObject == null ) {
			Debug.LogError("MarkupGroupUIController - some public variables is none");
		}
		
		tweenGroupMarkup = mainObject.GetComponent<TweenPosition>();		
	}
	
	public void InitMarkupControls()
	{
		// Shows only the first panel, so the view opens on index 0, and resets every category
		// button to the unselected color.
		for( int i = 0; i < markupPannels.Length; i ++ ) {
			if( markupPannels[i] != null ) {
				markupPannels[i].SetActive(i == 0);
			}
		}
		
		Color normalColor = new Color(0.647f, 0.647f, 0.647f);
		
		UIButton[] btnBuffers = categoryObject.GetComponentsInChildren<UIButton>();
		
		foreach( UIButton btnval in btnBuffers ) {
			btnval.defaultColor = normalColor;
		}
	}
	
	void Update ()
	{
		
	}
	
	public void DisplayMarkupObjects( bool isVisible ) 
	{
		for( int i = 0; i < markupGroup.Length; i ++ ) {
			markupGroup[i].SetActive(isVisible);
		}
	}
	
	public void PlayTween_GroupMarkup()
	{
		if( tweenGroupMarkup ) {
			// Calls made while a tween is running are ignored, since only Start and End are
			// handled.
			if( nGroupMarkupState == TweenStateVal.Start ) {
				
				DisplayMarkupObjects(true);
				mainObject.SetActive(true);
				uiController.DisplayMainObjects(false);
				
				nGroupMarkupState = TweenStateVal.TweeningToEnd;
				tweenGroupMarkup.PlayForward();
				
				avatarController.SetAvatarState(AvatarState.Markup);
				uiController.PlayTween_CameraZoom();
			}
			else if( nGroupMarkupState == TweenStateVal.End ) {
				
				nGroupMarkupState = TweenStateVal.TweeningToStart;
				tweenGroupMarkup.PlayReverse();
				uiController.PlayTween_CameraZoom();
			}
		}
	}
	
	public void StopTween_GroupMarkup()
	{
		if( tweenGroupMarkup ) {
			
			if( nGroupMarkupState == TweenStateVal.TweeningToEnd ) {
				
				nGroupMarkupState = TweenStateVal.End;
				
			}
			else if( nGroupMarkupState == TweenStateVal.TweeningToStart ) {
				nGroupMarkupState = TweenStateVal.Start;
				
				DisplayMarkupObjects(false);	//移动结束后去掉妆容		
				mainObject.SetActive(false);
				uiController.DisplayMainObjects(true);
				avatarController.SetAvatarState(AvatarState.Normal);
			}
		}
	}
	
	//化妆界面的返回按钮.
	public void OnClick_BackButton()
	{
		// Reverting first makes the face recomposite to the committed values before the group
		// slides away.
		projectManager.markupGroupManager.BackMarkupOnFace();
		PlayTween_GroupMarkup();
	}
	
	public void OnClick_ApplyButton()
	{
		projectManager.markupGroupManager.ApplyMarkupOnFace();
		PlayTween_GroupMarkup();
	}
	
	public void OnClick_CategoryButton( GameObject currBtnObject )
	{
		ObjectValue objectVal = currBtnObject.GetComponent<ObjectValue>();
		UIButton uiBtn = currBtnObject.GetComponent<UIButton>();
		
		for( int i = 0; i < markupPannels.Length; i ++ ) {
			if( markupPannels[i] != null ) {
				
				// Panels are matched by name to the button's ObjectValue.stringValue.
				// ChangeMarkupState then uses the index i of the match as the markupInfo category,
				// so panel order must follow the MARKUP constants.
				if( markupPannels[i].name.Equals(objectVal.stringValue) ) {
					markupPannels[i].SetActive(true);
					//选择标志增效果
					ChangeMarkupState(i);
				}
				else {
					markupPannels[i].SetActive(false);
				}
			}
		}
		
		Color normalColor = new Color(0.647f, 0.647f, 0.647f);
		Color selectColor = new Color(1.0f, 0.588f, 0.588f);
		
		UIButton[] btnBuffers = categoryObject.GetComponentsInChildren<UIButton>();
		
		// All buttons are set to the normal color before the clicked one gets selectColor, so only
		// the clicked one stays highlighted.
		foreach( UIButton btnval in btnBuffers ) {
			btnval.defaultColor = normalColor;
		}
		
		uiBtn.defaultColor = selectColor;
	}
	
	public void ChangeMarkupState(int catIdx)
	{
		// catIdx indexes both markupPannels and markupInfo. An item is marked when its subIndex
		// equals the preview value, so a tmpval of 0 marks only an item whose subIndex is 0, if
		// there is one.
		UIItemMarkup[] itemMarkups = markupPannels[catIdx].GetComponentsInChildren<UIItemMarkup>();
		int curval = projectManager.markupGroupManager.markupInfo[catIdx].tmpval;
		
		foreach( UIItemMarkup markupItem in itemMarkups ) {
			if( markupItem.selectObject != null ) {
				markupItem.selectObject.SetActive(markupItem.subIndex == curval);	
			}
		}
	}
}
