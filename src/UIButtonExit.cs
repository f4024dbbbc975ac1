/*
 * Calls Application.Quit when its object receives NGUI's OnClick message; the other message
 * handlers have empty bodies.
 */
using UnityEngine;

public class UIButtonExit : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		Custom,
		OnEnable,
		OnDisable,
	}
	
	public Trigger trigger = Trigger.OnClick;
	
	void OnEnable ()
	{
		
	}
	
	void OnDisable ()
	{
		
	}
	
	void OnHover (bool isOver)
	{
		
	}
	
	void OnPress (bool isPressed)
	{
		
	}
	
	void OnClick ()
	{
		Application.Quit();
	}
	
	void OnSelect (bool isSelected)
	{
		
	}
}
