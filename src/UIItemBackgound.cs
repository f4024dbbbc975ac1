/*
 * Fills one background list item from a BackgroundDetailStruct and handles its buy, activate and
 * preview buttons. SetBackgroundInfomation sets the labels and button states from the price and
 * expiry. It also derives the asset name from the asset path and loads the preview image. The
 * download runs at once if the object is active; otherwise OnEnable starts it later. The buttons
 * pass the stored details to the background UI, ProjectManager's background manager or
 * InterfaceManager.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIItemBackgound : MonoBehaviour
{
	public UITexture textureObject;
	public UILabel lblName;
	public UILabel lblPrice;
	public UILabel lblExpireDate;
	public UIButton btnPay;
	public UIButton btnActive;
	public GameObject spriteUsed;

	private BackgroundDetailStruct detailInfo;

	private ProjectManager projectManager;
	private InterfaceManager interfaceManager;
	private UIController uiController;
	private string resAsset = string.Empty;
	private string resAssetName = string.Empty;

	/// <summary>
	/// Set once data arrives and cleared when the image download finishes, so re-enabling the item
	/// does not download again.
	/// </summary>
	private bool neededDownImg = false;
	private UISprite sprite = null;

	void Awake ()
	{
		// find object
		GameObject managerObj = GameObject.FindWithTag ("Manager");
		if (managerObj != null) {
			projectManager = (ProjectManager)managerObj.GetComponent ("ProjectManager");
			interfaceManager = (InterfaceManager)managerObj.GetComponent ("InterfaceManager");
		}
		
		GameObject uiControllerObj = GameObject.FindWithTag ("UIRoot");
		if (uiControllerObj != null) {
			uiController = (UIController)uiControllerObj.GetComponent ("UIController");
		}

		sprite = (UISprite)gameObject.GetComponent ("UISprite");

		// OnLoad
		if (spriteUsed != null) {
			spriteUsed.SetActive (false);
		}
	}

	// Update is called once per frame
	void Update () {
		
	}

	void OnEnable()
	{
		if (neededDownImg) {
			// The sprite stays hidden until downloadImage assigns the texture and turns it back
			// on.
			if (detailInfo.ResImage != string.Empty) {
				sprite.enabled = false;
				StartCoroutine (this.downloadImage (detailInfo.ResImage));
			}
		}
	}

	public BackgroundDetailStruct GetDetailInfo()
	{
		return detailInfo;
	}

	public void OnClick_BuyButton()
	{
		// Each button does nothing until SetBackgroundInfomation has derived a non-empty asset
		// name.
		if (resAssetName != string.Empty) {
			// Here a "forever" item is one whose ExpireTime is -1.
			bool isForever = detailInfo.ExpireTime == -1;
			uiController.backgroundGroupUIController.Display_GroupBackgroundConfirm (isForever);
			
			UIBgConfirm uiBgConfirm = uiController.backgroundGroupUIController.confirmContentGroup.GetComponent<UIBgConfirm>();
			uiBgConfirm.SetBackgroundInfomation (this.detailInfo, isForever);
		}
	}

	public void OnClick_ActiveButton()
	{
		if (resAssetName != string.Empty) {
			uiController.backgroundGroupUIController.PlayTween_GroupBackground ();
			interfaceManager.RequestAPI_ActiveBackground (projectManager.session, detailInfo.ResId);
		}
	}

	public void OnClick_PreviewButton()
	{
		if (resAssetName != string.Empty) {
			uiController.backgroundGroupUIController.PlayTween_GroupBackground2 ();
			projectManager.backgroundGroupManager.LoadBackgroundInfo (resAssetName, resAsset);
		}
	}

	public void SetBackgroundInfomation(BackgroundDetailStruct backgroundInfo)
	{
		detailInfo = backgroundInfo;
		resAsset = backgroundInfo.ResAsset;
		lblName.text = backgroundInfo.ResName;
		
		if(lblPrice!=null)
		{
			if (backgroundInfo.Price4 == 0) {
				lblPrice.text = "免费";
			} else {
				lblPrice.text = backgroundInfo.Price4 + "金币";
			}
		}
		if (lblExpireDate != null) 
		{
			// ExpireTime 0 marks a permanent item: buying is disabled and the activate button
			// follows IsActive.
			if (detailInfo.ExpireTime == 0) {
				btnPay.SetState(UIButtonColor.State.Disabled, true);
				btnPay.isEnabled = false;
				lblExpireDate.text = "永久";
				btnActive.SetState(UIButtonColor.State.Normal, true);
				btnActive.isEnabled = true;
				
				setActiveState (detailInfo.IsActive);
			} else {
				btnPay.SetState(UIButtonColor.State.Normal, true);
				btnPay.isEnabled = true;
				lblExpireDate.text = InterfaceManager.ConvertTimestampToDateString(detailInfo.ExpireTime, 1);
				
				// Once an item has expired, activation is disabled and setActiveState is skipped,
				// so the used marker keeps whatever state it had.
				if (detailInfo.ExpireTime < InterfaceManager.GetCurrentTime()) {
					btnActive.SetState(UIButtonColor.State.Disabled, true);
					btnActive.isEnabled = false;
				} else {
					btnActive.SetState(UIButtonColor.State.Normal, true);
					btnActive.isEnabled = true;
					setActiveState (detailInfo.IsActive);
				}
			}
		}
		
		if (resAsset != string.Empty) {
			// For example, "bg/forest.assetbundle" becomes "forest.assetbundle" and then "forest".
			// If there is no slash, or the only slash is at index 0, the name stays as it was
			// (empty on first use).
			int lastIndex = resAsset.LastIndexOf ("/");
			if (lastIndex > 0) {
				resAssetName = resAsset.Substring (lastIndex + 1);
			}
			lastIndex = resAssetName.IndexOf (".assetbundle");
			if (lastIndex > 0) {
				resAssetName = resAssetName.Substring (0, lastIndex);
			}
		}

		neededDownImg = true;
		// A coroutine cannot start on an inactive object, so in that case the download waits for
		// OnEnable.
		if (gameObject.activeInHierarchy) {
			StartCoroutine (this.downloadImage (detailInfo.ResImage));
		}
	}
	
	void setActiveState(bool isActive)
	{
		if (isActive) {
			btnActive.SetState(UIButtonColor.State.Disabled, true);
			btnActive.isEnabled = false;
		} else {
			btnActive.SetState(UIButtonColor.State.Normal, true);
			btnActive.isEnabled = true;
		}
		// The used marker is shown exactly when the item is the active background.
		spriteUsed.SetActive (isActive);
	}

	IEnumerator downloadImage(string imageAddr)
	{
		WWW www = new WWW (imageAddr);
		
		yield return www;
		
		// The downloaded texture is applied and the sprite is shown again.
		Texture2D texture2D = www.texture;
		textureObject.mainTexture = texture2D;	
		sprite.enabled = true;
		neededDownImg = false;
	}
}
