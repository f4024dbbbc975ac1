/*
 * One entry in the reloading list. It shows a ModelDetailStruct's name, price and downloaded image
 * and offers a buy button. Delete mode swaps the button for a checkbox. Holding the entry for over
 * a second while not in delete mode asks the group controller to enter takeoff mode.
 */
using UnityEngine;
using System.Collections;

public class UIItemReloading : MonoBehaviour {
	
	public UITexture textureObject = null;
	public UILabel lblName = null;
	public UILabel lblPrice = null;
	public UIToggle chkDelete = null;
	
	public GameObject objBuyButton = null;
	public GameObject objDelCheckBox = null;
	
	private ModelDetailStruct detailInfo;
	
	private bool bDelState = false;
	
	private ProjectManager projectManager = null;
	private InterfaceManager interfaceManager = null;
	private UIController uiController = null;
	
	/// <summary>
	/// t1 is when the current press began, and t2 is the latest time checked in Update.
	/// </summary>
	private System.DateTime t1;
	private System.DateTime t2;
	private bool isPress = false;

	private string resAsset = string.Empty;
	
	private string resAssetName = string.Empty;
	
	void Awake() {
		GameObject manager = GameObject.FindWithTag("Manager");
		if (manager != null) {
			projectManager = manager.GetComponent<ProjectManager>();
			interfaceManager = manager.GetComponent<InterfaceManager>();
		}
		
		GameObject uiRoot = GameObject.FindWithTag("UIRoot");
		if (uiRoot != null) {
			uiController = uiRoot.GetComponent<UIController>();
		}
	}
	
	/// <summary>
	/// Fires at most once per press: after more than 1000 ms, for example pressed at 0 s and
	/// checked at 1.02 s, it clears isPress before calling PlayTween_Takeoff.
	/// </summary>
	void Update() {
		if(bDelState == false) {
			if(isPress == true) {
				t2 = System.DateTime.Now;
				if((t2-t1) > new System.TimeSpan(0, 0, 0, 0, 1000)) {
					isPress = false;
					uiController.reloadingGroupUIController.PlayTween_Takeoff();
				}
			}
		}
	}
	
	/// <summary>
	/// Presses are ignored in delete mode. Releasing before a second has passed cancels the
	/// long-press.
	/// </summary>
	void OnPress(bool isPressed) {
		if(bDelState == false) {
			if(isPressed) {
				isPress = true;
				t1 = System.DateTime.Now;
			}
			else {
				isPress = false;
			}
		}
	}

	public ModelDetailStruct GetDetailInfo() {
		return detailInfo;
	}
	
	public void OnClick_BuyButton()
	{
		// A GoodsId of zero or below shows an error message instead of the shop page.
		if (detailInfo.GoodsId > 0) {
			projectManager.ControlToMain("displayShopGoods", detailInfo.GoodsId.ToString());
		}
		else {
			projectManager.ControlToMain("displayError", "暂无此商品");	
		}
	}

	//删除效果
	public void ChangeDeleteMode(bool isDelete) {
		// Shows either the buy button or the delete checkbox, never both. bDelState also turns off
		// long-press detection.
		if(isDelete) {
			objBuyButton.SetActive(false);
			
			objDelCheckBox.SetActive(true);

		}
		else {
			objBuyButton.SetActive(true);
			objDelCheckBox.SetActive(false);
		}
		
		bDelState = isDelete;
	}
		
	public void SetClothInfomation(ModelDetailStruct clothInfo) {
		detailInfo = clothInfo;
		
		lblName.text = detailInfo.ResName;
		lblPrice.text = detailInfo.FormatedPrice;
		
		// The download starts only when an image address other than the empty string is set.
		if(detailInfo.ResImage != string.Empty) {
			StartCoroutine(downloadImage(detailInfo.ResImage));
		}
	}
	
	IEnumerator downloadImage(string imageAddr) {
		WWW www = new WWW(imageAddr);
		// Waits until the request finishes before assigning the texture to the item.
		yield return www;
		
		Texture2D texture = www.texture;
		textureObject.mainTexture = texture;
	}
}
