/*
 * Runs the background window: a main panel and a sub panel, a store tab and an owned tab, and a
 * confirm dialog. Each panel slides with a TweenPosition whose progress is tracked in a
 * TweenStateVal field. The Play methods act only in the Start or End state and move it to a
 * Tweening state. The Stop methods move a Tweening state to its resting state, so Play and Close
 * ignore input until the matching Stop call. When the main panel finishes closing, the main UI
 * objects come back. When the sub panel finishes closing, the applied background is reloaded.
 * Applying a background resets the owned list, and the owned tab then refreshes its scroll view
 * once.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class BackgroundGroupUIController : MonoBehaviour 
{
	public GameObject mainObject;
	public GameObject main2Object;
	public GameObject tab1Object;
	public GameObject tab2Object;
	public GameObject backgroundObject;
	public GameObject myBackgroundObject;
	public GameObject confirmObject;
	public GameObject confirmContentGroup;
	
	private ProjectManager projectManager;
	private InterfaceManager interfaceManager;
	private UIController uiController;
	private TweenPosition tweenGroupBackground;
	private TweenPosition tweenGroupBackground2;
	private TweenStateVal nGroupBackground;
	private TweenStateVal nGroupBackground2;
	/// <summary>
	/// Set by ResetMyBackgroundData and cleared once OnClick_BtnTab2_BackgroundWindow has passed it
	/// to the owned scroll view.
	/// </summary>
	private bool isUpdatedMyBackground;
	/// <summary>
	/// Records which list the confirm dialog hid, so Close_GroupBackgroundConfirm can show that
	/// list again.
	/// </summary>
	private bool isNewBackgroundConfirm = true;
	
	private UIScrollViewControl backgroundControl;
	private UIScrollViewControl myBackgroundControl;

	void Awake()
	{
		//  Manager Object 정의
		GameObject manager = GameObject.FindWithTag("Manager");
		if (manager != null)
		{
			projectManager = manager.GetComponent<ProjectManager>();
			interfaceManager = manager.GetComponent<InterfaceManager>();
		}
		
		//  UIController Object 정의
		GameObject uiRoot = GameObject.FindWithTag("UIRoot");
		if (uiRoot != null)
		{
			uiController = uiRoot.GetComponent<UIController>();
		}
		
		if (mainObject == null || main2Object == null || tab1Object == null || tab2Object == null || backgroundObject == null || myBackgroundObject == null)
		{
			Debug.LogError("BackgroundGroupUIController - some public variables is none");
		}

		tweenGroupBackground = mainObject.GetComponent<TweenPosition>();
		tweenGroupBackground2 = main2Object.GetComponent<TweenPosition>();
		
		backgroundControl = backgroundObject.GetComponent<UIScrollViewControl>();
		myBackgroundControl = myBackgroundObject.GetComponent<UIScrollViewControl>();
	}

	public void ResetMyBackgroundData()
	{
		isUpdatedMyBackground = true;
		// Clears the owned data (load state, page number and entries) so that later pages start
		// again from the first.
		projectManager.backgroundGroupManager.myBackgroundData.InitData();
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	//	배경창을 닫는다.
	public void CloseGroupWindow()
	{
		// Closing works only from the fully open End state. A click while the panel is sliding is
		// ignored.
		if (tweenGroupBackground && nGroupBackground == TweenStateVal.End)	//	각 트윈플레이어가 작업 진행중이면 컨트롤을 못하도록 한다.
		{
			PlayTween_GroupBackground();
		}
	}

	//	메인 배경창을 트윈된다.
	public void PlayTween_GroupBackground()
	{
		if (tweenGroupBackground)
		{
			// Opening activates the panel and hides the main UI objects before the forward tween
			// starts, then switches to the store tab.
			if (nGroupBackground == TweenStateVal.Start)
			{
				mainObject.SetActive(true);
				uiController.DisplayMainObjects(false);
				
				nGroupBackground = TweenStateVal.TweeningToEnd;
				tweenGroupBackground.PlayForward();
				
				OnClick_BtnTab1_BackgroundWindow();
				
			}
			else if (nGroupBackground == TweenStateVal.End)
			{
				nGroupBackground = TweenStateVal.TweeningToStart;
				// The panel stays active during the reverse tween. StopTween_GroupBackground hides
				// it once the tween reaches Start.
				tweenGroupBackground.PlayReverse();
			}
		}
	}

	//	메인 배경창 트윈을 중지한다.
	public void StopTween_GroupBackground()
	{
		if (tweenGroupBackground)
		{
			if (nGroupBackground == TweenStateVal.TweeningToEnd)
			{
				nGroupBackground = TweenStateVal.End;
			}
			else if (nGroupBackground == TweenStateVal.TweeningToStart)
			{
				// The panel is deactivated and the main UI objects are shown only when the closing
				// tween has ended.
				nGroupBackground = TweenStateVal.Start;
				mainObject.SetActive(false);
				uiController.DisplayMainObjects(true);
			}
		}
	}
	
	//	서브 배경창을 트윈된다.
	public void PlayTween_GroupBackground2()
	{
		if (tweenGroupBackground2)
		{
			// Same state rules as the main panel, but the sub panel is never deactivated here.
			if (nGroupBackground2 == TweenStateVal.Start)
			{
				nGroupBackground2 = TweenStateVal.TweeningToEnd;
				tweenGroupBackground2.PlayForward();
				
			}
			else if (nGroupBackground2 == TweenStateVal.End)
			{
				nGroupBackground2 = TweenStateVal.TweeningToStart;
				tweenGroupBackground2.PlayReverse();
			}
		}
	}
	
	//	서브 배경창 트윈을 중지한다.
	public void StopTween_GroupBackground2()
	{
		if (tweenGroupBackground2)
		{
			if (nGroupBackground2 == TweenStateVal.TweeningToEnd)
			{
				nGroupBackground2 = TweenStateVal.End;
			}
			else if (nGroupBackground2 == TweenStateVal.TweeningToStart)
			{
				nGroupBackground2 = TweenStateVal.Start;
				projectManager.backgroundGroupManager.LoadBackgroundInfo();	//	창이 꺼질때 적용 상태의 배경정보를 다시 불러온다.
			}
		}
	}

	//	탭1 버튼 터치 : 상점 배경 리스트 화면 표시
	public void OnClick_BtnTab1_BackgroundWindow()
	{
		tab2Object.SetActive(false);
		myBackgroundObject.SetActive(false);
		// The other tab is turned off before this one is turned on. The store view is handed its
		// data with a refresh flag of false.
		tab1Object.SetActive(true);
		backgroundObject.SetActive(true);
		
		backgroundControl.SetBackgroundDataInstance(projectManager.backgroundGroupManager.backgroundData, false);
	}

	//	탭2 버튼 터치 : 소유 배경 리스트 화면 표시
	public void OnClick_BtnTab2_BackgroundWindow()
	{
		// Without a valid session the owned tab stays closed and the login display is requested
		// instead.
		if (projectManager.AuthSession(DisplayMessageType.onlyCheck))
		{
			tab1Object.SetActive(false);
			backgroundObject.SetActive(false);
			tab2Object.SetActive(true);
			myBackgroundObject.SetActive(true);
			
			myBackgroundControl.SetBackgroundDataInstance(projectManager.backgroundGroupManager.myBackgroundData, isUpdatedMyBackground);
			// The flag is cleared after one use, so later tab switches do not refresh the list
			// again.
			isUpdatedMyBackground = false;
		}
		else
		{
			projectManager.ControlToMain("displayLogin", string.Empty);
		}
	}

	public void Display_GroupBackgroundConfirm(bool isNew)
	{
		isNewBackgroundConfirm = isNew;
		// true means the dialog came from the store list and false means the owned list. Only that
		// list is hidden while the dialog shows.
		if (isNewBackgroundConfirm)
		{
			backgroundObject.SetActive(false);
		}
		else
		{
			myBackgroundObject.SetActive(false);
		}
		confirmObject.SetActive(true);
	}

	public void Close_GroupBackgroundConfirm()
	{
		confirmObject.SetActive(false);
		if (isNewBackgroundConfirm)
		{
			backgroundObject.SetActive(true);
		}
		else
		{
			myBackgroundObject.SetActive(true);
			// Returning to the owned list reruns the tab logic. This repeats the session check and
			// refreshes the list if a background was applied in the meantime.
			OnClick_BtnTab2_BackgroundWindow();
		}
	}

	public void SetGroupBackgroundConfirm(int price, int buytype, string errMsg)
	{
		UIBgConfirm bgConfirm = confirmContentGroup.GetComponent<UIBgConfirm>();
		// Forwards the purchase result to the UIBgConfirm on confirmContentGroup, which switches
		// to its success or failure step.
		bgConfirm.SetResultState(price, buytype, errMsg);
	}

	public void LoadNextPage_BackgoundList()
	{
		// The scroll controls come from Awake lookups, so the page load is skipped when a control
		// was not found.
		if (backgroundControl != null)
		{
			backgroundControl.LoadNextPage();
		}
	}

	public void LoadNextPage_MyBackgoundList()
	{
		if (myBackgroundControl != null)
		{
			myBackgroundControl.LoadNextPage();
		}
	}
}
