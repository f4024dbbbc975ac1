/*
 * Empty component: its Start and Update do nothing.
 */
using UnityEngine;

public class ReloadingGroupManager : MonoBehaviour
{
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
