/*
 * Fills an NGUI scroll view's grid page by page from a model or background data manager, with
 * scrollType choosing which one. Set*DataInstance resets the counters and starts
 * refreshScrollView, which clears the grid, resets the scroll position and loads the first page
 * one frame later. Each page copies up to pageSize items from the manager's dataList. If the
 * manager has not loaded that page yet and is not loading, InterfaceManager is asked for it. A
 * finished drag whose constraint offset y is at most 1 loads another page. The first page is
 * padded with noneitem copies up to minItemCount.
 */
using UnityEngine;
using System.Collections;

public class UIScrollViewControl : MonoBehaviour
{
	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public ScrollViewType scrollType;
	public GameObject item;
	public GameObject noneitem;
	public GameObject grid;
	private UIScrollView scrollView;

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	private InterfaceManager interfaceManager;
	private ProjectManager projectManager;
	[HideInInspector]
	public UIController uiController;
	private ModelManager modelDataInstance;
	private BackgroundManager backgroundDataInstance;

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	private int currPageNum = 0;
	private int itemCount = 0;
	public int minItemCount = 6;
	/// <summary>
	/// Used both to slice dataList and as the page size in each request.
	/// </summary>
	private int pageSize = 10;

	/// <summary>
	/// Vector3.zero marks this as unset, so the first refresh records the view's starting local
	/// position.
	/// </summary>
	private Vector3 startPosition = Vector3.zero;

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	// Use this for initialization
	void Start ()
	{
	
	}

	void Awake()
	{
		GameObject objManager = GameObject.FindWithTag("Manager");
		if( objManager != null)
		{
			interfaceManager = objManager.GetComponent<InterfaceManager>();
			projectManager = objManager.GetComponent<ProjectManager>();
		}

		GameObject objUIRoot = GameObject.FindWithTag("UIRoot");
		if( objUIRoot != null)
		{
			uiController = objUIRoot.GetComponent<UIController>();
		}

		scrollView = this.transform.GetComponent<UIScrollView>();
	}

	/// <summary>
	/// Subscribing in OnEnable and removing in OnDisable keeps one handler attached while the view
	/// is active.
	/// </summary>
	void OnEnable()
	{
		scrollView.onDragFinished += OnDragFinished;
	}

	void OnDisable()
	{
		scrollView.onDragFinished -= OnDragFinished;
	}

	void OnDragFinished()
	{
		scrollView.UpdateScrollbars(true);

		// Uses bounds.min as both arguments; an offset y of at most 1 triggers the next page.
		Vector3 constraint = scrollView.panel.CalculateConstrainOffset(scrollView.bounds.min, scrollView.bounds.min);
		if (constraint.y <= 1f) {
			getInfo();
		}
		flushRank();
	}
	
	void flushRank( )
	{
		// Lays out the grid now and also sets repositionNow for NGUI's next grid update.
		grid.GetComponent<UIGrid>().Reposition();
		grid.GetComponent<UIGrid>().repositionNow = true;
		NGUITools.SetDirty(grid);
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
	public void SetModelDataInstance(ModelManager data)
	{
		// Null data is ignored. The object is activated before StartCoroutine because Unity cannot
		// start a coroutine on an inactive object.
		if( data == null)	 return;

		currPageNum = 0;
		itemCount = 0;

		modelDataInstance = data;

		this.gameObject.SetActive(true);
		StartCoroutine(refreshScrollView());
	}

	public void SetBackgroundDataInstance(BackgroundManager data, bool isRefresh)
	{
		if( data == null)	 return;
		// Once background data is set, later calls are ignored unless isRefresh is true.
		if( backgroundDataInstance != null && isRefresh == false)	 return;

		currPageNum = 0;
		itemCount = 0;

		backgroundDataInstance = data;

		this.gameObject.SetActive(true);
		StartCoroutine(refreshScrollView());
	}
	
	public void LoadNextPage()
	{
		getInfo();
		flushRank();
	}

	IEnumerator refreshScrollView()
	{
		//清空原有的数据
		for( int i = 0; i < grid.transform.childCount; i++ )
		{
			GameObject go = grid.transform.GetChild(i).gameObject;
			// Destroy takes effect at the end of the frame, so childCount stays stable during this
			// loop; the yield below lets the old items go before new ones are added.
			Destroy(go);
		}

		if( startPosition == Vector3.zero)
		{
			startPosition = this.transform.localPosition;
		}

		scrollView.SetDragAmount(0, 0, false);
		scrollView.SetDragAmount(0, 0, true);

		this.transform.localPosition = startPosition;

		// 刷新滚动条
		SubPanelPosition subPanel = this.GetComponent<SubPanelPosition>();
		if( subPanel != null)
		{
			subPanel.autoAdjustTop();
		}

		yield return null;

		// Runs one frame after the clear, with the scroll and position already reset.
		LoadNextPage();
	}

	void getInfo( )
	{
		switch( scrollType)
		{
		case ScrollViewType.model:
			getModelInfo();
			break;
			
		case ScrollViewType.background:
			getBackgroundInfo();
			break;

		case ScrollViewType.myBackground:
			getBackgroundInfo();
			break;
		}
	}

	void getModelInfo()
	{
		if( modelDataInstance == null)	 return;

		int loadedPageNum = modelDataInstance.GetLoadedPageNum();
		bool loadState = modelDataInstance.GetLoadState();
		if( currPageNum < loadedPageNum)
		{
			// Example: with currPageNum 1 and pageSize 10, indices 10 to 19 are tried. With 14
			// entries in dataList, items 10 to 13 are added and itemCount grows by 4.
			int begin = currPageNum * pageSize;

			for( int i = begin; i < begin + pageSize; i++)
			{
				if( i < modelDataInstance.dataList.Count)
				{
					GameObject itemObject = NGUITools.AddChild(grid, item);
					itemObject.SetActive(true);
					
					UIButtonClothing sc = itemObject.GetComponent<UIButtonClothing>();
					if( sc != null)
					{
						sc.parentScrollView = this;
						sc.SetClothInfomation(modelDataInstance.dataList[i]);
					}
					
					UIItemReloading sc2 = itemObject.GetComponent<UIItemReloading>();
					if( sc2 != null)
					{
						sc2.SetClothInfomation(modelDataInstance.dataList[i]);
					}
	
					itemCount++;
				}
			}

			// The page counts as consumed even when it held fewer than pageSize items.
			currPageNum++;

			appendNoneItem();
		}
		else if(!loadState)
		{
			// Requests page loadedPageNum + 1. Items for it are built by a later getInfo call once
			// GetLoadedPageNum exceeds currPageNum.
			interfaceManager.RequestAPI_ModelList(modelDataInstance.dataMark, loadedPageNum + 1, pageSize);
		}
	}

	void getBackgroundInfo()
	{
		if( backgroundDataInstance == null)	 return;

		int loadedPageNum = backgroundDataInstance.GetLoadedPageNum();
		bool loadState = backgroundDataInstance.GetLoadState();
		if( currPageNum < loadedPageNum)
		{
			int begin = currPageNum * pageSize;
			
			for( int i = begin; i < begin + pageSize; i++)
			{
				if( i < backgroundDataInstance.dataList.Count)
				{
					GameObject itemObject = NGUITools.AddChild(grid, item);
					itemObject.SetActive(true);
					
					UIItemBackgound sc = itemObject.GetComponent<UIItemBackgound>();
					if( sc != null)
					{
						sc.SetBackgroundInfomation(backgroundDataInstance.dataList[i]);
					}
					
					itemCount++;
				}
			}
			
			currPageNum++;

			appendNoneItem();
		}
		else if(!loadState)
		{
			// The background type requests the public list; myBackground requests the list for
			// projectManager.session.
			if( scrollType == ScrollViewType.background)
			{
				interfaceManager.RequestAPI_BackgroundList(loadedPageNum + 1, pageSize);
			}
			else
			{
				interfaceManager.RequestAPI_MyBackgroundList(projectManager.session, loadedPageNum + 1, pageSize);
			}
		}
	}
		
	void appendNoneItem()
	{
		// Applies only after the first page. Example: with minItemCount 6 and 4 items, 2
		// placeholders are added.
		if( noneitem != null && currPageNum == 1 && itemCount < minItemCount)
		{
			for( int i = 0; i < minItemCount - itemCount; i++)
			{
				GameObject itemObject = NGUITools.AddChild(grid, noneitem);
				itemObject.SetActive(true);
			}
		}
	}
}
