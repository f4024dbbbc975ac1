/*
 * Keeps the entries ModelGroupManager appends page by page; paging state is inherited.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelManager : DataManager
{
	public List<ModelDetailStruct> dataList = new List<ModelDetailStruct>();
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
