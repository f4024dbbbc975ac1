/*
 * Loads and swaps the scene background under backgroundObject, and fills two paged background
 * lists from server JSON. LoadBackgroundInfo either replaces the backgrounds with the default
 * prefab when the address is empty, or starts a coroutine that downloads an asset bundle, parents
 * its main asset under backgroundObject, tags it with the asset name and destroys the other tagged
 * children. SetCurrentBackgroundInfo and ActiveBackground record the applied background so the
 * parameterless LoadBackgroundInfo can restore it later. LoadBackgroundList and
 * LoadMyBackgroundList append one page to backgroundData or myBackgroundData, mark the list
 * complete when the server reports no more pages, and ask BackgroundGroupUIController to show the
 * next page.
 */
using UnityEngine;
using System;
using System.Collections;
using SimpleJSON;

public class BackgroundGroupManager : MonoBehaviour 
{
	public GameObject backgroundObject;
	public BackgroundManager backgroundData;
	public BackgroundManager myBackgroundData;
	public GameObject defaultBackground;
	public BackgroundGroupUIController backgroundGroupUIController;

	private UIController uiController;

	/// <summary>
	/// Address and name of the applied background. Both start empty, so calling the parameterless
	/// LoadBackgroundInfo before anything is set shows the default prefab.
	/// </summary>
	private string currBackgroundAsset = string.Empty;
	private string currBackgroundAssetName = string.Empty;
	
	void Awake() 
	{
		//  UIController Object 정의
		GameObject uiRoot = GameObject.FindWithTag("UIRoot");
		if (uiRoot != null)
		{
			uiController = uiRoot.GetComponent<UIController>();
		}
	}

	void Update () 
	{

	}

	//	배경을 불러온다.
	public void LoadBackgroundInfo(string assetName, string assetAddr)
	{
		if (assetAddr == string.Empty)
		{
			// Every child carrying an ObjectValue is removed before the default is added. Children
			// without that component are not found here and stay.
			foreach(ObjectValue m in backgroundObject.GetComponentsInChildren<ObjectValue>())
				GameObject.Destroy(m.gameObject);
			GameObject obj = Instantiate(defaultBackground) as GameObject;
			// The parent is set first and local scale and position are reset afterwards, so the
			// instance sits at the container's origin at unit scale and takes the container's
			// world rotation.
			obj.transform.parent = backgroundObject.transform;
			obj.transform.rotation = backgroundObject.transform.rotation;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
		}
		else
		{
			StartCoroutine(LoadBackgroundAsset(assetName, assetAddr, true));  //load background object
		}
	}
	
	//	배경을 불러온다.
	public void LoadBackgroundInfo()
	{
		LoadBackgroundInfo(currBackgroundAssetName, currBackgroundAsset);
	}
	
	//	현재 적용을 배경정보를 저장한다
	public void SetCurrentBackgroundInfo(string assetName, string assetAddr)
	{
		currBackgroundAssetName = assetName;
		currBackgroundAsset = assetAddr;
	}

	/// <summary>
	/// The waiting indicator is shown before the request starts. It is hidden after the if block,
	/// so it goes away both after a load and after a reported download error.
	/// </summary>
	private IEnumerator LoadBackgroundAsset(string assetName, string path, bool cached = true)
	{
		WWW bundle;
		Debug.Log (path);
		uiController.DisplayWaitingObject ();
		if (cached)
		{
			// With caching, the bundle comes from Unity's cache when one is stored for this URL
			// and version, and is downloaded otherwise.
			bundle = WWW.LoadFromCacheOrDownload(path, 5);
		}
		else
		{
			bundle = new WWW(path);
		}
		
		// Suspends the coroutine until the download finishes.
		yield return bundle;

		if (bundle.isDone && bundle.error == null)
		{
			UnityEngine.GameObject model = (GameObject)UnityEngine.Object.Instantiate(bundle.assetBundle.mainAsset);
			model.transform.parent = backgroundObject.transform;
			model.transform.rotation = backgroundObject.transform.rotation;
			model.transform.localScale = Vector3.one;
			model.transform.localPosition = Vector3.zero;
			
			// Yielding a plain object makes Unity resume the coroutine on the next frame, before
			// the new instance is tagged and old backgrounds are cleared.
			yield return model;

			ObjectValue modelInstance = model.GetComponent<ObjectValue>();
			if (modelInstance != null)
			{
				// The name tag is what lets the new instance survive the cleanup below.
				modelInstance.stringValue = assetName;
			}

			// Every tagged child whose name differs from assetName is destroyed, and the new
			// instance is kept. For example, loading "beach" removes a child tagged "forest" but
			// keeps any child already tagged "beach".
			ObjectValue[] models = backgroundObject.GetComponentsInChildren<ObjectValue>();
			foreach(ObjectValue m in models)
			{
				if (m.stringValue != assetName)
				{
					GameObject.Destroy(m.gameObject);
				}
			}
			// Passing false frees the bundle's own data while leaving the instantiated background
			// in the scene.
			bundle.assetBundle.Unload(false);
         }
		uiController.HideWaitingObject ();
	}

	//  네트위크로 부터 얻은 배경 리스트 정보를 설정한다.
	public void LoadBackgroundList(JSONArray jsonArr_backgoundlist, JSONClass jsonClass_paginated)
	{
		if (jsonArr_backgoundlist == null || jsonClass_paginated == null)
		{
			return;
		}

		BackgroundManager backgroundData = this.backgroundData;
		// Pages are only added while the list is not yet fully loaded. After the last page,
		// further responses are ignored until InitData clears the load state.
		if (backgroundData != null && !backgroundData.GetLoadState())
		{
			// A "more" value of 0 marks the last page, and it sets the load state at the end of
			// the loop.
			int more = jsonClass_paginated ["more"].AsInt;
			
			foreach(JSONNode jsonData in jsonArr_backgoundlist) 
			{
				BackgroundDetailStruct detailStruct = new BackgroundDetailStruct();
				detailStruct.ResId = jsonData["res_id"].AsInt;
				// SimpleJSON's ToString returns the value as JSON text with its quotes. Replace
				// strips every double quote, turning "\"Sky\"" into Sky.
				detailStruct.ResName = jsonData["res_name"].ToString().Replace("\"", string.Empty);
				detailStruct.ResImage = jsonData["res_img"].ToString().Replace("\"", string.Empty);
				detailStruct.ResAsset = jsonData["res_asset"].ToString().Replace("\"", string.Empty);
				detailStruct.Price1 = jsonData["res_price1"].AsInt;
				detailStruct.Price2 = jsonData["res_price2"].AsInt;
				detailStruct.Price3 = jsonData["res_price3"].AsInt;
				detailStruct.Price4 = jsonData["res_price4"].AsInt;
				// Store entries carry no expiry (-1) and are never marked active.
				detailStruct.ExpireTime = -1;
				detailStruct.IsActive = false;
				
				backgroundData.dataList.Add(detailStruct);
			}
			backgroundData.SetLoadState(more == 0);
			backgroundData.SetLoadedPageNum(backgroundData.GetLoadedPageNum()+1);
			
			// The UI controller passes this on to the store scroll view so it can show the newly
			// added entries.
			backgroundGroupUIController.LoadNextPage_BackgoundList();
		}
	}

	//  네트위크로 부터 얻은 내 배경 리스트 정보를 설정한다.
	public void LoadMyBackgroundList(JSONArray jsonArr_backgoundlist, JSONClass jsonClass_paginated)
	{
		// Works like LoadBackgroundList but fills myBackgroundData and asks the owned-list view
		// for its next page.
		if (jsonArr_backgoundlist == null || jsonClass_paginated == null)
		{
			return;
		}

		BackgroundManager backgroundData = this.myBackgroundData;
		if (backgroundData != null && !backgroundData.GetLoadState())
		{
			int more = jsonClass_paginated ["more"].AsInt;
			
			foreach(JSONNode jsonData in jsonArr_backgoundlist) 
			{
				BackgroundDetailStruct detailStruct = new BackgroundDetailStruct();
				detailStruct.ResId = jsonData["res_id"].AsInt;
				detailStruct.ResName = jsonData["res_name"].ToString().Replace("\"", string.Empty);
				detailStruct.ResImage = jsonData["res_img"].ToString().Replace("\"", string.Empty);
				detailStruct.ResAsset = jsonData["res_asset"].ToString().Replace("\"", string.Empty);
				detailStruct.Price1 = jsonData["res_price1"].AsInt;
				detailStruct.Price2 = jsonData["res_price2"].AsInt;
				detailStruct.Price3 = jsonData["res_price3"].AsInt;
				detailStruct.Price4 = jsonData["res_price4"].AsInt;
				// Owned entries take their expiry and active flag from the server. An is_active
				// value of 1 gives true, and any other value gives false.
				detailStruct.ExpireTime = jsonData["expiretime"].AsInt;
				detailStruct.IsActive = jsonData["is_active"].AsInt == 1;
				
				backgroundData.dataList.Add(detailStruct);
			}
			backgroundData.SetLoadState(more == 0);
			backgroundData.SetLoadedPageNum(backgroundData.GetLoadedPageNum()+1);
			
			backgroundGroupUIController.LoadNextPage_MyBackgoundList();
		}
	}

	//  적용 설정
	public void ActiveBackground(JSONClass jsonClass_data)
	{
		if (jsonClass_data == null)
		{
			return;
		}

		string resName = jsonClass_data["res_name"].ToString().Replace("\"", string.Empty);
		string resAsset = jsonClass_data["res_asset"].ToString().Replace("\"", string.Empty);
		string resAssetName = string.Empty;
		
		// An empty res_asset applies nothing and leaves the owned list untouched.
		if (resAsset != string.Empty)
		{
			// Derives the bundle name from the path. For example, "a/bg/forest.assetbundle"
			// becomes "forest.assetbundle" and then "forest". If there is no slash, or the only
			// slash is first, the name stays empty.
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
			
			// Both fields are stored before the reload, because the parameterless
			// LoadBackgroundInfo reads them.
			currBackgroundAssetName = resAssetName;
			currBackgroundAsset = resAsset;
			
			LoadBackgroundInfo();
			
			// Clears the owned list and flags it, so the owned tab reloads the list the next time
			// it opens.
			backgroundGroupUIController.ResetMyBackgroundData();
		}
	}
}
