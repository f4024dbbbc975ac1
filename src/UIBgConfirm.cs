/*
 * A buy or renew dialog for a single background, in three steps: step1 (pick a price and buy),
 * step2 (success) and step3 (failure). SetBackgroundInfomation fills in the name and texts, builds
 * the price popup and preselects its first entry. The popup has one entry for each positive Price1
 * to Price3 and always a fourth entry. It also starts the image download. Choosing an entry stores
 * its option number (1 to 4) in priceObject's ObjectValue, and OnClick_BtnBuy sends that number
 * with ResId to the buy request. SetResultState then shows the price paid or the error message.
 * priceDesc is indexed by option number, and index 0 holds the text used for a zero price.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBgConfirm : MonoBehaviour {
	
	public UILabel lblTitle;
	public UITexture textureObject;
	public UILabel lblName;
	public GameObject step1Group;
	public GameObject priceObject;
	public GameObject popupListObject;
	public GameObject popupMark;
	public GameObject[] priceItem;
	public GameObject step2Group;
	public UILabel lblSuccessMsg;
	public UILabel lblResPrice;
	public GameObject step3Group;
	public UILabel lblFailureMsg;
	public UILabel lblResMessage;
	
	/// <summary>
	/// Index 1–4: suffix added after that option's price. Index 0: text shown instead of a zero
	/// price. Awake logs an error when fewer than five entries are set.
	/// </summary>
	public string[] priceDesc;
	
	private string resAsset = string.Empty;
	private string resAssetName = string.Empty;
	private BackgroundDetailStruct detailInfo;
	/// <summary>
	/// Number of popup entries filled by the last SetBackgroundInfomation call, at most four.
	/// </summary>
	private int priceCount;
	private bool isNewBuy = true;
	/// <summary>
	/// True while the price popup is open. Buying is blocked until an entry is picked.
	/// </summary>
	private bool isExpandPriceList = false;

	private ProjectManager projectManager;
	private InterfaceManager interfaceManager;
	private UIController uiController;
	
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
		
		if (priceDesc.Length < 5)
		{
			Debug.LogError("UIBgConfirm.priceDesc is not enough");
		}
		
		// A ResId of 0 means no background is loaded. Buy and Reset act only when ResId is greater
		// than 0.
		detailInfo.ResId = 0;
	}
	
	void Update () 
	{
	
	}
	
	public BackgroundDetailStruct GetDetailInfo()
	{
		return detailInfo;
	}

	public void OnClick_BtnBuy()
	{
		if (detailInfo.ResId > 0 && isExpandPriceList == false)
		{
			ObjectValue priceValue = priceObject.GetComponent<ObjectValue>();
			// The request carries the selected option number, not the price itself.
			interfaceManager.RequestAPI_BuyBackground(projectManager.session, detailInfo.ResId, priceValue.intValue);
		}
	}

	public void OnClick_BtnReset()
	{
		if (detailInfo.ResId > 0)
		{
			step2Group.SetActive(false);
			step3Group.SetActive(false);
			step1Group.SetActive(true);
		}
	}

	public void OnClick_BtnPrice()
	{
		// The popup opens only when there is more than one option to choose from.
		if (priceCount > 1)
		{
			isExpandPriceList = true;
			popupListObject.SetActive(true);
		}
	}

	public void OnClick_SelectPriceItem(ObjectValue value)
	{
		isExpandPriceList = false;
		popupListObject.SetActive(false);
		
		ObjectValue priceValue = priceObject.GetComponent<ObjectValue>();
		UILabel priceLabel = priceObject.GetComponentInChildren<UILabel>();
		
		int price;
		// Maps the option number to its price. Any value outside 1–4 falls back to option 4 and is
		// rewritten to 4 on the clicked item as well.
		switch (value.intValue)
		{
		case 1 : price = detailInfo.Price1; break;
		case 2 : price = detailInfo.Price2; break;
		case 3 : price = detailInfo.Price3; break;
		case 4 : price = detailInfo.Price4; break;
		default : price = detailInfo.Price4; value.intValue = 4; break;
		}
		
		priceValue.intValue = value.intValue;
		priceLabel.text = price + priceDesc[value.intValue];
		
		// A zero price replaces the "0 + suffix" text with priceDesc[0].
		if (price == 0)
		{
			priceLabel.text = priceDesc[0];
		}
	}

	public void SetBackgroundInfomation(BackgroundDetailStruct backgroundInfo, bool isNew)
	{
		detailInfo = backgroundInfo;
		isNewBuy = isNew;

		// Both branches return the dialog to step1. Only the title and the result texts differ
		// between buying and renewing.
		if (isNewBuy)
		{
			lblTitle.text = "购    买";
			lblSuccessMsg.text = "购买成功";
			lblFailureMsg.text = "购买失败";
			
			step2Group.SetActive(false);
			step3Group.SetActive(false);
			step1Group.SetActive(true);
		}
		else
		{
			lblTitle.text = "续    费";
			lblSuccessMsg.text = "续费成功";
			lblFailureMsg.text = "续费失败";
			
			step2Group.SetActive(false);
			step3Group.SetActive(false);
			step1Group.SetActive(true);
		}
		
		resAsset = backgroundInfo.ResAsset;
		lblName.text = backgroundInfo.ResName;
		if (resAsset != string.Empty)
		{
			int iPos = resAsset.LastIndexOf("/");
			if (iPos > 0)
			{
				resAssetName = resAsset.Substring(iPos+1);
			}
			iPos = resAssetName.IndexOf(".assetbundle");
			if (iPos > 0)
			{
				resAssetName = resAssetName.Substring(0, iPos);
			}
		}
		
		isExpandPriceList = false;
		popupListObject.SetActive(false);
		ObjectValue priceValue = priceObject.GetComponent<ObjectValue>();
		UILabel priceLabel = priceObject.GetComponentInChildren<UILabel>();
		
		// Each positive Price1–3 fills the next free slot in order. With Price1 = 0, Price2 = 30
		// and Price3 = 0, slot 0 gets option 2. A slot counts only if it has both an ObjectValue
		// and a UILabel.
		priceCount = 0;
		ObjectValue priceItemValue;
		UILabel priceItemLabel;
		if (detailInfo.Price1 > 0)
		{
			priceItemValue = priceItem[priceCount].GetComponent<ObjectValue>();
			priceItemLabel = priceItem[priceCount].GetComponentInChildren<UILabel>();
			if (priceItemValue != null && priceItemLabel != null)
			{
				priceItemLabel.text = detailInfo.Price1 + priceDesc[1];
				priceItemValue.intValue = 1;
				priceItem[priceCount].SetActive(true);
				priceCount++;
			}
		}
		if (detailInfo.Price2 > 0)
		{
			priceItemValue = priceItem[priceCount].GetComponent<ObjectValue>();
			priceItemLabel = priceItem[priceCount].GetComponentInChildren<UILabel>();
			if (priceItemValue != null && priceItemLabel != null)
			{
				priceItemLabel.text = detailInfo.Price2 + priceDesc[2];
				priceItemValue.intValue = 2;
				priceItem[priceCount].SetActive(true);
				priceCount++;
			}
		}
		if (detailInfo.Price3 > 0)
		{
			priceItemValue = priceItem[priceCount].GetComponent<ObjectValue>();
			priceItemLabel = priceItem[priceCount].GetComponentInChildren<UILabel>();
			if (priceItemValue != null && priceItemLabel != null)
			{
				priceItemLabel.text = detailInfo.Price3 + priceDesc[3];
				priceItemValue.intValue = 3;
				priceItem[priceCount].SetActive(true);
				priceCount++;
			}
		}
		
		// Option 4 is always added in the next slot. It shows priceDesc[0] when Price4 is not
		// positive.
		priceItemValue = priceItem[priceCount].GetComponent<ObjectValue>();
		priceItemLabel = priceItem[priceCount].GetComponentInChildren<UILabel>();
		if (priceItemValue != null && priceItemLabel != null)
		{
			if (detailInfo.Price4 > 0)
			{
				priceItemLabel.text = detailInfo.Price4 + priceDesc[4];
			}
			else
			{
				priceItemLabel.text = priceDesc[0];
			}
			priceItemValue.intValue = 4;
			priceItem[priceCount].SetActive(true);
			priceCount++;
		}
		
		// Slots beyond the filled count, up to the fourth, are hidden.
		for (int i = priceCount; i < 4; i++)
		{
			priceItem[i].SetActive(false);		
		}
		
		UISprite popupListSprite = popupListObject.GetComponent<UISprite>();
		// The popup is 300 wide and 20 + 50 per entry high, so three entries give 170.
		popupListSprite.SetDimensions(300, 20+50*priceCount);
		
		// The first slot's option and text become the current selection, so Buy works without
		// opening the popup.
		priceItemValue = priceItem[0].GetComponent<ObjectValue>();
		priceItemLabel = priceItem[0].GetComponentInChildren<UILabel>();
		priceValue.intValue = priceItemValue.intValue;
		priceLabel.text = priceItemLabel.text;
		
		// The dropdown mark appears only when there is more than one option.
		popupMark.SetActive(priceCount > 1);
		
		StartCoroutine(downloadImage(backgroundInfo.ResImage));
	}

	IEnumerator downloadImage(string imageAddr)
	{
		WWW www = new WWW(imageAddr);
		// The texture is assigned once the request has finished.
		yield return www;
		
		Texture2D texture2D = www.texture;
		textureObject.mainTexture = texture2D;
	}

	public void SetResultState(int price, int buytype, string errMsg)
	{
		step1Group.SetActive(false);
		
		// An empty errMsg means success. buytype indexes priceDesc, so it must lie within that
		// array.
		if (errMsg == string.Empty)
		{
			if (price > 0)
			{
				lblResPrice.text = price + priceDesc[buytype];
			}
			else
			{
				lblResPrice.text = priceDesc[0];
			}
			step2Group.SetActive(true);
		}
		else
		{
			lblResMessage.text = errMsg;
			step3Group.SetActive(true);
		}
	}
}
