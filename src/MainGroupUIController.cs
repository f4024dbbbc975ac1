/*
 * Runs the main screen's panels: a hair panel and a body-control panel that slide, two screenshot
 * sprites whose heights are tweened from 0, and the main and photo object groups that are shown or
 * hidden. Each animated element keeps a TweenStateVal with four states. PlayTween_* moves Start to
 * TweeningToEnd or End to TweeningToStart, and StopTween_* settles a tweening state into End or
 * Start. Any Play call made while a tween is running is ignored. A screenshot button stores a
 * purpose, hides UI and plays the sprite tweens forward. Reaching End plays them in reverse, and
 * reaching Start runs the ScreenShot coroutine, which captures the screen and routes the file path
 * by that purpose. Manager, UI root and avatar references are found by tag in Awake.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class MainGroupUIController : MonoBehaviour {

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public UILabel labelPoints;

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public GameObject hairObject;

	/// <summary>
	/// Pages of the body-control window; one is meant to be active at a time, indexed by
	/// nBodyCtrlCurrPagenum.
	/// </summary>
	public GameObject bodyCtrlObject;
	public GameObject[] bodyCtrlpage;

	public GameObject screenShot1Object;
	public GameObject screenShot2Object;

	/// <summary>
	/// Both arrays are toggled as whole groups by DisplayMainObjects and DisplayPhotoObjects.
	/// </summary>
	public GameObject[] mainHideGroup;
	public GameObject[] photoGroup;

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public string testFaceInfo;
	
	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	ProjectManager projectManager;
	InterfaceManager interfaceManager;
	UIController uiController;
	AvatarController avatarControler;

	TweenPosition tweenGroupBodyCtrl;
	TweenHeight tweenScreenShot1;
	TweenHeight tweenScreenShot2;

	TweenPosition tweenGroupHair;

	[HideInInspector]
	public TweenStateVal nGroupHairState = TweenStateVal.Start;
	[HideInInspector]
	public TweenStateVal nGroupBodyCtrlState = TweenStateVal.Start;
	TweenStateVal nScreenShotState = TweenStateVal.Start;
	/// <summary>
	/// Set by the click handlers before the tween starts and read only when ScreenShot finishes,
	/// after the full forward and reverse round trip.
	/// </summary>
	ScreenShotPurpose nScreenShotPurpose = ScreenShotPurpose.Share;

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	int nBodyCtrlCurrPagenum = 0;

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	// Use this for initialization
	void Awake () {
		// If no object carries a tag, the matching reference fields stay null.
		GameObject objManager = GameObject.FindWithTag("Manager");
		if( objManager != null)
		{
			projectManager = objManager.GetComponent<ProjectManager>();
			interfaceManager = objManager.GetComponent<InterfaceManager>();
		}

		GameObject objUIRoot = GameObject.FindWithTag("UIRoot");
		if( objUIRoot != null)
		{
			uiController = objUIRoot.GetComponent<UIController>();
		}

		GameObject objAvatar = GameObject.FindWithTag("Avatar");
		if( objAvatar != null)
		{
			avatarControler = objAvatar.GetComponent<AvatarController>();
		}

		// This check only logs, and execution still continues to the GetComponent calls below.
		if( labelPoints == null || bodyCtrlObject == null || hairObject == null || screenShot1Object == null || screenShot2Object == null)
		{
			Debug.LogError("MainGroupUIController - some public variables is none");
		}
		
		tweenGroupBodyCtrl = bodyCtrlObject.GetComponent<TweenPosition>();
		tweenScreenShot1 = screenShot1Object.GetComponent<TweenHeight>();
		tweenScreenShot2 = screenShot2Object.GetComponent<TweenHeight>();

		tweenGroupHair = hairObject.GetComponent<TweenPosition>();

		// Both sprites start collapsed at height 0; Start sets the same heights again.
		UISprite sprt1 = screenShot1Object.GetComponent<UISprite>();
		UISprite sprt2 = screenShot2Object.GetComponent<UISprite>();
		sprt1.height = 0;
		sprt2.height = 0;
	}

	void Start()
	{
		UISprite sprt1 = screenShot1Object.GetComponent<UISprite>();
		UISprite sprt2 = screenShot2Object.GetComponent<UISprite>();
		sprt1.height = 0;
		sprt2.height = 0;


		//新手提示
		projectManager.CheckTishi("tishi_main");
	}

	void Update () {
	
	}

	/// <summary>
	/// Sets every element of mainHideGroup to the same active state; an empty array changes
	/// nothing.
	/// </summary>
	public void DisplayMainObjects(bool isVisible)
	{
		for( int i = 0; i < mainHideGroup.Length; i++)
		{
			mainHideGroup[i].SetActive(isVisible);
		}
	}

	public void DisplayPhotoObjects(bool isVisible)
	{
		for( int i = 0; i < photoGroup.Length; i++)
		{
			photoGroup[i].SetActive(isVisible);
		}
	}

	/// <summary>
	/// From Start, the avatar's animations are refreshed and the panel is activated before the
	/// forward tween, so the component plays on an active object. From End, the panel plays in
	/// reverse. In either tweening state the call does nothing.
	/// </summary>
	public void PlayTween_GroupHair()
	{
		if( tweenGroupHair)
		{
			if( nGroupHairState == TweenStateVal.Start)
			{
				avatarControler.RefreshAnimations();
				hairObject.SetActive(true);

				nGroupHairState = TweenStateVal.TweeningToEnd;
				tweenGroupHair.PlayForward();
			}
			else if( nGroupHairState == TweenStateVal.End)
			{
				nGroupHairState = TweenStateVal.TweeningToStart;
				tweenGroupHair.PlayReverse();
			}
		}
	}
	
	/// <summary>
	/// The panel is deactivated only after the reverse tween ends, so the slide-out stays visible
	/// until it finishes.
	/// </summary>
	public void StopTween_GroupHair()
	{
		if( tweenGroupHair)
		{
			if( nGroupHairState == TweenStateVal.TweeningToEnd)
			{
				nGroupHairState = TweenStateVal.End;
			}
			else if( nGroupHairState == TweenStateVal.TweeningToStart)
			{
				nGroupHairState = TweenStateVal.Start;
				hairObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Opening this panel while the hair panel is fully open starts the hair panel's reverse tween,
	/// so both are not left open. A hair panel that is still mid-tween is left alone.
	/// </summary>
	public void PlayTween_GroupBodyCtrl()
	{
		if( tweenGroupBodyCtrl)
		{
			if( nGroupBodyCtrlState == TweenStateVal.Start)
			{
				if (nGroupHairState == TweenStateVal.End)
				{
					PlayTween_GroupHair();
				}

				avatarControler.RefreshAnimations();
				bodyCtrlObject.SetActive(true);
				
				nGroupBodyCtrlState = TweenStateVal.TweeningToEnd;
				tweenGroupBodyCtrl.PlayForward();
			}
			else if( nGroupBodyCtrlState == TweenStateVal.End)
			{
				nGroupBodyCtrlState = TweenStateVal.TweeningToStart;
				tweenGroupBodyCtrl.PlayReverse();
			}
		}
	}
	
	/// <summary>
	/// Reaching End also runs the tishi_size check on projectManager; reaching Start hides the
	/// panel.
	/// </summary>
	public void StopTween_GroupBodyCtrl()
	{
		if( tweenGroupBodyCtrl)
		{
			if( nGroupBodyCtrlState == TweenStateVal.TweeningToEnd)
			{
				nGroupBodyCtrlState = TweenStateVal.End;

				//新手提示
				projectManager.CheckTishi("tishi_size");
			}
			else if( nGroupBodyCtrlState == TweenStateVal.TweeningToStart)
			{
				nGroupBodyCtrlState = TweenStateVal.Start;
				bodyCtrlObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Example with three pages at index 1: page 1 is hidden, the index becomes 2 and page 2 is
	/// shown. At index 2 the test 2 &lt; 2 fails and nothing changes.
	/// </summary>
	public void OnClick_NextBtn_BodyCtrlWindow()
	{
		if( bodyCtrlpage.Length > 1 && nBodyCtrlCurrPagenum < bodyCtrlpage.Length - 1)
		{
			bodyCtrlpage[nBodyCtrlCurrPagenum].SetActive(false);
			nBodyCtrlCurrPagenum++;
			bodyCtrlpage[nBodyCtrlCurrPagenum].SetActive(true);
		}
	}

	/// <summary>
	/// Mirrors the Next handler; at index 0 the call does nothing.
	/// </summary>
	public void OnClick_PrevBtn_BodyCtrlWindow()
	{
		if( bodyCtrlpage.Length > 1 && nBodyCtrlCurrPagenum > 0)
		{
			bodyCtrlpage[nBodyCtrlCurrPagenum].SetActive(false);
			nBodyCtrlCurrPagenum--;
			bodyCtrlpage[nBodyCtrlCurrPagenum].SetActive(true);
		}
	}

	/// <summary>
	/// Both sprite tweens must exist. They share one state value and always start and reverse
	/// together.
	/// </summary>
	public void PlayTween_ScreenShot()
	{
		if( tweenScreenShot1 && tweenScreenShot2)
		{
			if( nScreenShotState == TweenStateVal.Start)
			{
				nScreenShotState = TweenStateVal.TweeningToEnd;
				tweenScreenShot1.PlayForward();
				tweenScreenShot2.PlayForward();
			}
			else if( nScreenShotState == TweenStateVal.End)
			{
				nScreenShotState = TweenStateVal.TweeningToStart;
				tweenScreenShot1.PlayReverse();
				tweenScreenShot2.PlayReverse();
			}
		}
	}
	
	/// <summary>
	/// Reaching End immediately calls PlayTween_ScreenShot, which starts the reverse. Reaching
	/// Start then launches the capture, so one Play call yields forward, reverse and capture in
	/// that order.
	/// </summary>
	public void StopTween_ScreenShot()
	{
		if( tweenScreenShot1 && tweenScreenShot2)
		{
			if( nScreenShotState == TweenStateVal.TweeningToEnd)
			{
				nScreenShotState = TweenStateVal.End;
				PlayTween_ScreenShot();
			}
			else if( nScreenShotState == TweenStateVal.TweeningToStart)
			{
				nScreenShotState = TweenStateVal.Start;

				StartCoroutine(ScreenShot());
			}
		}
	}

	public void OnClick_BodySelect()
	{
		// Prompts through the save-question dialog with "select" when bodyInfoId is non-negative
		// and the body data is modified; otherwise body selection is shown directly.
		if( avatarControler.bodyInfoId >= 0 && avatarControler.isBodyInfoModified)
		{
			projectManager.ControlToMain("displaySaveQuestDlg", "select");
		}
		else
		{
			projectManager.ControlToMain("displayBodySelect");
		}
	}
	
	public void OnClick_BodyCreate()
	{
		// Same test as BodySelect; without a pending change the avatar's body info is reset
		// locally through InitBodyInfo.
		if( avatarControler.bodyInfoId >= 0 && avatarControler.isBodyInfoModified)
		{
			projectManager.ControlToMain("displaySaveQuestDlg", "create");
		}
		else
		{
			avatarControler.InitBodyInfo();
		}
	}

	public void OnClick_BodySave()
	{
		// Saving proceeds when the data is modified or bodyInfoId is -1. Without a valid session
		// the login view is requested instead, and with nothing to save an error message is shown.
		if( avatarControler.isBodyInfoModified == true || avatarControler.bodyInfoId == -1)
		{
			if( projectManager.AuthSession(DisplayMessageType.onlyCheck))
			{
				nScreenShotPurpose = ScreenShotPurpose.BodySave;
				// The main objects are hidden before the tween. ScreenShot shows them again, then
				// passes the file to SaveMyBodyInfo.
				DisplayMainObjects(false);
				PlayTween_ScreenShot();
			}
			else
			{
				projectManager.ControlToMain("displayLogin");
			}
		}
		else
		{
			projectManager.ControlToMain("displayError", "您没动过体型数据");
		}
	}

	public void OnClick_ShopButton()
	{
		projectManager.ControlToMain("displayShopMain");
	}

	public void OnClick_MyInfoButton()
	{
		projectManager.ControlToMain("displayMyInfo");
	}

	public void OnClick_SocietyButton()
	{
		projectManager.ControlToMain("displaySociety");
	}
	
	public void OnClick_ExpertTestButton()
	{
		projectManager.ControlToMain("displayExpertTest");
	}

	public void OnClick_MarkupButton()
	{
		projectManager.ControlToMain("requestFaceInfo");
	}

	public void OnClick_Charge()
	{
		projectManager.ControlToMain("displayCharge");
	}

	public void OnClick_PhotoButton()
	{
		// Swaps the main group for the photo group.
		DisplayMainObjects(false);
		DisplayPhotoObjects(true);

		//新手提示
		projectManager.CheckTishi("tishi_share");
	}

	public void OnClick_PhotoBackButton()
	{
		DisplayMainObjects(true);
		DisplayPhotoObjects(false);
	}

	public void OnClick_ShareButton()
	{
		// Each photo action hides the photo group before the capture, and ScreenShot shows it
		// again afterwards.
		nScreenShotPurpose = ScreenShotPurpose.Share;
		DisplayPhotoObjects(false);
		PlayTween_ScreenShot();
	}

	public void OnClick_ArticleButton()
	{
		nScreenShotPurpose = ScreenShotPurpose.Article;
		DisplayPhotoObjects(false);
		PlayTween_ScreenShot();
	}

	public void OnClick_SaveButton()
	{
		nScreenShotPurpose = ScreenShotPurpose.Save;
		DisplayPhotoObjects(false);
		PlayTween_ScreenShot();
	}

	public void OnClick_ExitButton()
	{
		projectManager.ControlToMain("exitApplication");
	}

	public void OnClick_TestButton()
	{
		// Passes testFaceInfo prefixed with ";;;" to SetFaceInfo.
		projectManager.SetFaceInfo(";;;" + testFaceInfo);
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public IEnumerator ScreenShot()
	{
		// The name comes from the local date and time to the second, so two captures in the same
		// second share a name.
		string theFileName = "Screenshot_" + DateTime.Now.ToString ("MM_dd_yyyy") + "_" + DateTime.Now.ToString ("HH_mm_ss") + ".png";
		string filepath = Application.persistentDataPath + "/" + theFileName;

		// CaptureScreenshot receives only the file name, while the wait below checks for the file
		// under Application.persistentDataPath.
		Application.CaptureScreenshot(theFileName);
   		// The wait polls every 0.05 s until the file exists; if it never appears, the coroutine
   		// keeps waiting.
   		while(!IsFileExistByPath(filepath))
        {
			yield return new WaitForSeconds(0.05f);
		}
		
		// The three photo purposes show the photo group again and send the path to ControlToMain;
		// BodySave shows the main group again and saves the body info with the path.
		switch (nScreenShotPurpose)
		{
		case ScreenShotPurpose.Share:
			DisplayPhotoObjects(true);
			projectManager.ControlToMain("procShare", filepath);
			break;
			
		case ScreenShotPurpose.Article:
			DisplayPhotoObjects(true);
			projectManager.ControlToMain("procArticle", filepath);
			break;
			
		case ScreenShotPurpose.Save:
			DisplayPhotoObjects(true);
			projectManager.ControlToMain("procSave", filepath);
			break;

		case ScreenShotPurpose.BodySave:
			DisplayMainObjects(true);
			projectManager.SaveMyBodyInfo(filepath);
			break;
		}
   }
   
	/// <summary>
	/// Returns whether a file exists at the path, based on FileInfo.Exists.
	/// </summary>
	private bool IsFileExistByPath(string path)
	{
		FileInfo fileInfo = new FileInfo(path);
		if (null == fileInfo || !fileInfo.Exists)
		{
			return false;
		}
		
		return true;
   }
}
