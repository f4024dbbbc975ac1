using UnityEngine;

/// <summary>
/// Has no fields and no behaviour; Start and Update are empty.
/// </summary>
public class MainGroupManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
}
