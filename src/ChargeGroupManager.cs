using UnityEngine;

/// <summary>
/// Holds only the charge UI controller reference and has no behaviour of its own.
/// </summary>
public class ChargeGroupManager : MonoBehaviour {
	public ChargeGroupUIController chargeGroupUIController;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
