/*
 * Holds one paged list of background entries. InitData resets the inherited load state, the page
 * counter and the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundManager : DataManager 
{
	public List<BackgroundDetailStruct> dataList = new List<BackgroundDetailStruct>();

	void Start()
	{

	}

	void Update() 
	{

	}

	//  데이터 초기화
	public void InitData()
	{
		SetLoadState(false);
		SetLoadedPageNum(0);
		
		dataList.Clear ();
	}
}
