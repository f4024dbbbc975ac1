using UnityEngine;

/// <summary>
/// Plain holder for one int and one string; stringValue starts empty.
/// </summary>
public class ObjectValue : MonoBehaviour {
	public int intValue;
	public string stringValue = string.Empty;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
