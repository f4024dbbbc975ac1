/*
 * Turns JSON model records from the server into ModelDetailStruct entries. LoadModelList appends
 * one page of a list to the ModelManager whose dataMark matches, records whether more pages remain
 * and asks the UI to show the next page. LoadModelInfo parses a single record and loads it onto
 * the avatar directly.
 */
using UnityEngine;
using SimpleJSON;

public class ModelGroupManager : MonoBehaviour
{	
	public ModelManager[] modelData;
	public ModelGroupUIController modelGroupUIController;
	
	void Start()
	{
	}
	
	void Update ()
	{
	}
	
	public void LoadModelList(string datamark, JSONArray jsonArr_modellist, JSONClass jsonClass_paginated)
	{

		if( jsonArr_modellist == null || jsonClass_paginated == null ) {
			return;
		}
		
		ModelManager dataMgr = null;
		// The loop does not stop at a match, so if two managers share a mark, the last one wins.
		for( int i = 0; i < modelData.Length; i ++ ) {
			if( modelData[i].dataMark == datamark ) {
				dataMgr = modelData[i];
			}
		}

		// A manager already flagged as fully loaded ignores further pages.
		if( dataMgr != null && dataMgr.GetLoadState() == false ) {
			int moreItem = jsonClass_paginated["more"].AsInt;
			foreach( JSONNode childNode in jsonArr_modellist ) {
				
				ModelDetailStruct info = new ModelDetailStruct();
				
				info.ResId = childNode["res_id"].AsInt;
				info.ResType = childNode["res_type"].AsInt;
				// ToString on a SimpleJSON string node keeps the surrounding quotes, which Replace
				// strips.
				info.ResName = childNode["res_name"].ToString().Replace("\"", string.Empty);
				info.ResImage = childNode["res_img"].ToString().Replace("\"", string.Empty);
				info.ResAsset = childNode["res_asset"].ToString().Replace("\"", string.Empty);
				info.ResTypeOther = childNode["res_type_other"].ToString().Replace("\"", string.Empty);
				info.ResAssetName = string.Empty;

				info.GoodsId = childNode["goods_id"].AsInt;
				info.FormatedPrice = childNode["shop_price"].ToString().Replace("\"", string.Empty);
				
				if( info.ResAsset != string.Empty ) {
					// Derives the asset name from the path: a/b/coat.assetbundle gives
					// coat.assetbundle, then coat. With no slash, or a slash only at position 0,
					// the name stays empty, and entries with an empty name are never loaded onto
					// the avatar.
					int findPos = info.ResAsset.LastIndexOf("/");
					if( findPos > 0 ) {
						info.ResAssetName = info.ResAsset.Substring(findPos + 1);
					}	
					
					findPos = info.ResAssetName.IndexOf(".assetbundle");
					if( findPos > 0 ) {
						info.ResAssetName = info.ResAssetName.Substring(0, findPos);
					}
				}
				
				//数据添加
				dataMgr.dataList.Add(info);
			}
			
			// A more value of 0 marks the last page; the page count advances either way.
			dataMgr.SetLoadState(moreItem == 0);
			dataMgr.SetLoadedPageNum(dataMgr.GetLoadedPageNum() + 1);
		
			modelGroupUIController.LoadNextPage_ClothList();
		}
	}	
	
	public void LoadModelInfo(JSONClass jsonClass_info) 
	{
		if( jsonClass_info == null ) {
			return;
		}		
		
		ModelDetailStruct info = new ModelDetailStruct();

		info.ResId = jsonClass_info["res_id"].AsInt;
		info.ResType = jsonClass_info["res_type"].AsInt;
		info.ResName = jsonClass_info["res_name"].ToString().Replace("\"", string.Empty);
		info.ResImage = jsonClass_info["res_img"].ToString().Replace("\"", string.Empty);
		info.ResAsset = jsonClass_info["res_asset"].ToString().Replace("\"", string.Empty);
		info.ResTypeOther = jsonClass_info["res_type_other"].ToString().Replace("\"", string.Empty);
		info.ResAssetName = string.Empty;
		
		info.GoodsId = jsonClass_info["goods_id"].AsInt;
		info.FormatedPrice = jsonClass_info["shop_price"].ToString().Replace("\"", string.Empty);
		
		Debug.LogWarning("LoadModelInfo" + info.ResImage);
		
		if( info.ResAsset != string.Empty ) {
			int findPos = info.ResAsset.LastIndexOf("/");
			if( findPos > 0 ) {
				info.ResAssetName = info.ResAsset.Substring(findPos + 1);
			}	
			
			findPos = info.ResAssetName.IndexOf(".assetbundle");
			if( findPos > 0 ) {
				info.ResAssetName = info.ResAssetName.Substring(0, findPos);
			}
		}
		
		AvatarController avatarController = null;
		GameObject avatarObject = GameObject.FindWithTag(Tags.tagAvatar);
		if( avatarObject != null ) {
			avatarController = avatarObject.GetComponent<AvatarController>();
		}			
		
		// Records without an asset name, or with no avatar in the scene, are parsed but not
		// applied.
		if( avatarController != null && info.ResAssetName != string.Empty ) {
			avatarController.LoadClothes(info);
		}
	}
}
