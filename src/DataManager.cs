using UnityEngine;

/// <summary>
/// Holds a load flag and the last loaded page number beside dataMark; the setters store values
/// unchecked.
/// </summary>
public class DataManager : MonoBehaviour {
	public string dataMark;

	private bool isLoaded = false;
	private int loadedPageNum = 0;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public bool GetLoadState() {
		return isLoaded;
	}
	public void SetLoadState(bool state) {
		isLoaded = state;
	}

	public int GetLoadedPageNum() {
		return loadedPageNum;
	}
	public void SetLoadedPageNum(int pagenum) {
		loadedPageNum = pagenum;
	}
}
