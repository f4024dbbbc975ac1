/*
 * Coordinates the root UI. Awake finds the manager, avatar and main camera by tag and collects the
 * group controllers attached to this same object into public fields. Update animates a loading
 * spinner by cycling sprite names while the waiting overlay is shown. The message panel and the
 * camera zoom follow the four-state tween pattern: Play starts a tween from a resting state and
 * Stop settles it. SetPointsValue and SetConfigValue copy values into labels of the main and
 * charge groups.
 */
using UnityEngine;

public class UIController : MonoBehaviour {

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public AlertGroup alertGroup;

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	[HideInInspector]
	public MainGroupUIController mainGroupUIController;
	[HideInInspector]
	public ModelGroupUIController modelGroupUIController;
	[HideInInspector]
	public BackgroundGroupUIController backgroundGroupUIController;
	[HideInInspector]
	public ChargeGroupUIController chargeGroupUIController;
	[HideInInspector]
	public ReloadingGroupUIController reloadingGroupUIController;
	[HideInInspector]
	public MarkupGroupUIController markupGroupUIController;

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	[HideInInspector]
	public ProjectManager projectManager;
	private InterfaceManager interfaceManager;
	private AvatarController avatarControler;

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	private TweenPosition tweenGroupMessage;
	private TweenTransform tweenCameraZoom;
	private TweenStateVal nGroupMessage = TweenStateVal.Start;
	private TweenStateVal nCameraZoom = TweenStateVal.Start;
	/// <summary>
	/// Set by DisplayWaitingObject and cleared by HideWaitingObject; while it is true, Update
	/// advances the spinner.
	/// </summary>
	private bool isDownloading = false;
	/// <summary>
	/// Real time of the last spinner frame change.
	/// </summary>
	private float lastInterval;
	/// <summary>
	/// Spinner frame index, which cycles from 0 to 6.
	/// </summary>
	private int downFxIdx;

	// Use this for initialization
	void Awake () {
		GameObject objManager = GameObject.FindWithTag("Manager");
		if( objManager != null)
		{
			projectManager = objManager.GetComponent<ProjectManager>();
			interfaceManager = objManager.GetComponent<InterfaceManager>();
		}
		GameObject objAvatar = GameObject.FindWithTag("Avatar");
		if( objAvatar != null)
		{
			avatarControler = objAvatar.GetComponent<AvatarController>();
		}
		GameObject mainCamera = GameObject.FindWithTag("MainCamera");
		if( mainCamera != null)
		{
			tweenCameraZoom = mainCamera.GetComponent<TweenTransform>();
		}

		// ---------------------------------------------
		mainGroupUIController = this.gameObject.GetComponent<MainGroupUIController>();
		// Each field stays null if that component is not on this object.
		modelGroupUIController = this.gameObject.GetComponent<ModelGroupUIController>();
		backgroundGroupUIController = this.gameObject.GetComponent<BackgroundGroupUIController>();
		chargeGroupUIController = this.gameObject.GetComponent<ChargeGroupUIController>();
		reloadingGroupUIController = this.gameObject.GetComponent<ReloadingGroupUIController>();
		markupGroupUIController = this.gameObject.GetComponent<MarkupGroupUIController>();

		// This check only logs; the next line still reads messageObject1.
		if( alertGroup.sprtWaitingLoad == null || alertGroup.messageObject0 == null || alertGroup.messageObject1 == null || alertGroup.lblTitle1 == null || alertGroup.lblContent1 == null)
		{
			Debug.LogError("UIController - some public variables is none");
		}

		tweenGroupMessage = alertGroup.messageObject1.GetComponent<TweenPosition>();
	}

	// Update is called once per frame
	void Update () {

		// waitting anim
		if( isDownloading)
		{
			// Real time is not affected by Time.timeScale, so the spinner keeps moving when the
			// game is paused.
			float currInterval = Time.realtimeSinceStartup;
			if( currInterval > lastInterval + 0.08f)
			{
				// At most one frame change per 0.08 s. Example: index 6 shows "netload_6", then (6
				// + 1) % 7 wraps the index to 0.
				alertGroup.sprtWaitingLoad.spriteName = "netload_" + downFxIdx;
				downFxIdx = (downFxIdx + 1) % 7;

				lastInterval = currInterval;
			}
		}
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public void SetPointsValue(int points)
	{
		// The same point value is written to the main group's label and to two labels in the
		// charge group.
		mainGroupUIController.labelPoints.text = points.ToString();
		chargeGroupUIController.labelPoints.text = points.ToString();
		chargeGroupUIController.labelPointsForPay.text = points.ToString();
	}

	public void SetConfigValue()
	{
		// Copies the four charge amounts from projectManager.configInfo into the charge group's
		// labels.
		chargeGroupUIController.labelChargePoint1.text = projectManager.configInfo.charge_point_1.ToString();
		chargeGroupUIController.labelChargePoint2.text = projectManager.configInfo.charge_point_2.ToString();
		chargeGroupUIController.labelChargePoint3.text = projectManager.configInfo.charge_point_3.ToString();
		chargeGroupUIController.labelChargePoint4.text = projectManager.configInfo.charge_point_4.ToString();
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public void DisplayWaitingObject()
	{
		isDownloading = true;
		// The first frame change comes 0.08 s after the overlay is shown. downFxIdx is not reset,
		// so the spinner resumes from its last frame.
		lastInterval = Time.realtimeSinceStartup;

		alertGroup.messageObject0.SetActive(true);
		alertGroup.sprtWaitingLoad.gameObject.SetActive(true);
	}

	public void HideWaitingObject()
	{
		isDownloading = false;

		alertGroup.messageObject0.SetActive(false);
		alertGroup.sprtWaitingLoad.gameObject.SetActive(false);
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public void OnClick_HomeButton()
	{
		// Closes the background, charge and reloading group windows; the model and markup groups
		// are not touched here.
		backgroundGroupUIController.CloseGroupWindow();
		chargeGroupUIController.CloseGroupWindow();
		reloadingGroupUIController.CloseGroupWindow();
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public void PlayTween_GroupMessage(string title, string content)
	{
		if( tweenGroupMessage)
		{
			// Title and content are set only when the panel opens, and the main objects are hidden
			// while it is shown. In End, a call closes the panel and ignores its arguments. While
			// tweening, the call and its message are dropped.
			if( nGroupMessage == TweenStateVal.Start)
			{
				alertGroup.messageObject1.SetActive(true);
				DisplayMainObjects(false);

				alertGroup.lblTitle1.text = title;
				alertGroup.lblContent1.text = content;

				nGroupMessage = TweenStateVal.TweeningToEnd;
				tweenGroupMessage.PlayForward();
			}
			else if( nGroupMessage == TweenStateVal.End)
			{
				nGroupMessage = TweenStateVal.TweeningToStart;
				tweenGroupMessage.PlayReverse();
			}
		}
	}

	public void StopTween_GroupMessage()
	{
		if( tweenGroupMessage)
		{
			if( nGroupMessage == TweenStateVal.TweeningToEnd)
			{
				nGroupMessage = TweenStateVal.End;
			}
			else if( nGroupMessage == TweenStateVal.TweeningToStart)
			{
				// Once the close finishes, the panel is deactivated and the main objects return.
				nGroupMessage = TweenStateVal.Start;

				alertGroup.messageObject1.SetActive(false);
				DisplayMainObjects(true);
			}
		}
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public void PlayTween_CameraZoom()
	{
		if( tweenCameraZoom)
		{
			if( nCameraZoom == TweenStateVal.Start)
			{
				// Duration is set before each play: 0.01 s makes the zoom-in almost instant, and
				// 0.4 s gives a visible zoom-out.
				tweenCameraZoom.duration = 0.01f;
				nCameraZoom = TweenStateVal.TweeningToEnd;
				tweenCameraZoom.PlayForward();
			}
			else if( nCameraZoom == TweenStateVal.End)
			{
				tweenCameraZoom.duration = 0.4f;
				nCameraZoom = TweenStateVal.TweeningToStart;
				tweenCameraZoom.PlayReverse();
			}
		}
	}

	public void StopTween_CameraZoom()
	{
		if( tweenCameraZoom)
		{
			if( nCameraZoom == TweenStateVal.TweeningToEnd)
			{
				nCameraZoom = TweenStateVal.End;
			}
			else if( nCameraZoom == TweenStateVal.TweeningToStart)
			{
				nCameraZoom = TweenStateVal.Start;
			}
		}
	}

	/// <summary>
	/// Passes the call to the main group controller.
	/// </summary>
	public void DisplayMainObjects(bool isVisible)
	{
		mainGroupUIController.DisplayMainObjects(isVisible);
	}
}
