/*
 * Runs the clothing menu UI. It switches between the category list and the cloth list, shows a
 * next arrow on either scroll list while that list can still advance, and fades the category panel
 * in and out with two staged tweens. nCategoryState works like the other tween states:
 * PlayTween_Category acts only from Start or End, and StopTween_Category settles the running
 * direction and hides the category after the reverse. ModelGroupManager calls
 * LoadNextPage_ClothList after a page of data has been added.
 */
using UnityEngine;

public class ModelGroupUIController : MonoBehaviour
{
	public GameObject backgroundObject;
	public GameObject categoryObject;
	public GameObject categoryNextBtn;
	public GameObject clothListObject;
	public GameObject clothNextBtn;		
	public GameObject clothBtnObject;
	public GameObject backBtnObject;
	
	private ProjectManager projectManager;	
	private InterfaceManager interfaceManager;
	private AvatarController avatarControler;
	
	private TweenHeight tweenCategoryBackground;
	private TweenAlpha tweenCategory;	
	private TweenStateVal nCategoryState;
	
	private UIScrollBar cateScrollBar;
	private UIScrollBar clothScrollBar;
	
	private UIScrollViewControl clothListControl;
	
	void Awake ()
	{
		GameObject managerObject = GameObject.FindWithTag(Tags.tagManager);
		if( managerObject ) {
			projectManager = managerObject.GetComponent<ProjectManager>();
			interfaceManager = managerObject.GetComponent<InterfaceManager>();
		}
		
		GameObject avatarObject = GameObject.FindWithTag(Tags.tagAvatar); 
		if( avatarObject ) {
			avatarControler = avatarObject.GetComponent<AvatarController>();
		}
					
		// A missing reference is only logged; Awake carries on.
		if( backgroundObject == null || categoryObject == null || 
			clothListObject == null || 
			clothBtnObject == null || backBtnObject == null ) {
			
			Debug.LogError("ModelGroupUIController - some public variables is none");
		}
		
		tweenCategoryBackground = backgroundObject.GetComponent<TweenHeight>();
		tweenCategory = categoryObject.GetComponent<TweenAlpha>();
		cateScrollBar = categoryNextBtn.GetComponent<UIScrollBar>();
		clothScrollBar = clothNextBtn.GetComponent<UIScrollBar>();
		clothListControl = clothListObject.GetComponent<UIScrollViewControl>();
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

	public void OnClick_ClothBackButton() 
	{
		clothListObject.SetActive(false);
		clothNextBtn.SetActive(false);
		clothBtnObject.SetActive(true);
		backBtnObject.SetActive(false);
		
		categoryObject.SetActive(true);
		categoryNextBtn.SetActive(true);
		
		// Plays the hair group tween when its state is End, the reverse of UIButtonClothing, which
		// plays it from Start for ResType 19.
		if (clothListControl.uiController.mainGroupUIController.nGroupHairState == TweenStateVal.End) {
			clothListControl.uiController.mainGroupUIController.PlayTween_GroupHair();
		}
	}	
	
	public void OnClick_ClothCategoryButton()
	{
		categoryObject.SetActive(false);
		categoryNextBtn.SetActive(false);
		
		backBtnObject.SetActive(true);
		clothBtnObject.SetActive(false);
	}	
	///////////////////////////////////////
	
	public void OnChange_ScrollCateBar() 
	{
		UIGrid gridObject = categoryObject.GetComponentInChildren<UIGrid>();
		if( gridObject != null ) {
			// The arrow shows only with more than six children and the bar not yet past 0.99;
			// otherwise the button is disabled and its sprite made transparent.
			if( gridObject.GetChildList().Count > 6 ) {
				if( cateScrollBar != null && cateScrollBar.value > 0.99 ) {
					categoryNextBtn.GetComponent<UIButton>().enabled = false;
					categoryNextBtn.GetComponent<UISprite>().alpha = 0.0f;				
				}
				else {
					categoryNextBtn.GetComponent<UIButton>().enabled = true;
					categoryNextBtn.GetComponent<UISprite>().alpha = 1.0f;
				}
			}
			else {
				categoryNextBtn.GetComponent<UIButton>().enabled = false;
				categoryNextBtn.GetComponent<UISprite>().alpha = 0.0f;				
			}
		}
	}
	
	public void OnClick_ScrollCateNext()
	{
		UIGrid gridObject = categoryObject.GetComponentInChildren<UIGrid>();

		if( gridObject != null && gridObject.GetChildList().Count > 6 ) {
			
			// Each click moves the bar one step of 1/(count - 6). For example, 10 children give
			// 0.25, so four clicks reach the end.
			float value = 1.0f / (gridObject.GetChildList().Count - 6);
			
			cateScrollBar.value += value;
		}		
	}
	
	public void OnChange_ScrollClothBar() 
	{
		UIGrid gridObject = clothListObject.GetComponentInChildren<UIGrid>();
		if( gridObject != null ) {
			if( gridObject.GetChildList().Count > 6 ) {
				// Same rule as the category bar, applied to the cloth list.
				if( clothScrollBar.value > 0.99 ) {
					clothNextBtn.GetComponent<UIButton>().enabled = false;
					clothNextBtn.GetComponent<UISprite>().alpha = 0.0f;				
				}
				else {
					clothNextBtn.GetComponent<UIButton>().enabled = true;
					clothNextBtn.GetComponent<UISprite>().alpha = 1.0f;
				}
			}
			else {
				clothNextBtn.GetComponent<UIButton>().enabled = false;
				clothNextBtn.GetComponent<UISprite>().alpha = 0.0f;				
			}
		}
	}
	
	public void OnClick_ScrollClothNext()
	{
		UIGrid gridObject = clothListObject.GetComponentInChildren<UIGrid>();
		if( gridObject != null && gridObject.GetChildList().Count > 6 ) {
			float value = 1.0f / (gridObject.GetChildList().Count - 6);
			
			clothScrollBar.value += value;
		}		
	}
	
	///////////////////////////////////////
	// 动画函数部分.
	///////////////////////////////////////
	
	public void PlayTween_Category()
	{
		// Going forward, the background grows at once and the category fades in from 0.1 s before
		// the background ends, so a duration of 0.5 gives a delay of 0.4. The reverse runs the
		// other way: the category fades out first, then the background shrinks.
		if( tweenCategoryBackground && tweenCategory ) {
			if( nCategoryState == TweenStateVal.Start ) {
				nCategoryState = TweenStateVal.TweeningToEnd;
				
				tweenCategoryBackground.delay = 0.0f;
				tweenCategoryBackground.PlayForward();				
				
				tweenCategory.gameObject.SetActive(true);
				tweenCategory.delay = tweenCategoryBackground.duration - 0.1f;
				tweenCategory.PlayForward();
			}
			else if( nCategoryState == TweenStateVal.End ) {
				nCategoryState = TweenStateVal.TweeningToStart;
				
				tweenCategory.delay = 0.0f;
				tweenCategory.PlayReverse();				
				
				tweenCategoryBackground.delay = tweenCategory.duration - 0.1f;
				tweenCategoryBackground.PlayReverse();				
			}
		}
	}
	
	public void StopTween_Category()
	{
		if( tweenCategoryBackground && tweenCategory ) {
			if( nCategoryState == TweenStateVal.TweeningToEnd ) {
				
				nCategoryState = TweenStateVal.End;
				
			}
			else if( nCategoryState == TweenStateVal.TweeningToStart ) {
				nCategoryState = TweenStateVal.Start;
				
				// The category object is hidden only once the reverse fade has ended, so it stays
				// visible while it fades out.
				tweenCategory.gameObject.SetActive(false);
			}
		}		
	}	
	///////////////////////////////////////
	
	public void LoadNextPage_ClothList()
	{
		// Pages are pushed to the list only while it is shown.
		if( clothListControl != null && clothListObject.activeSelf ) {
			clothListControl.LoadNextPage();
		}
	}
}
