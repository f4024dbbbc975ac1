/*
 * A clothing list button. SetClothInfomation stores the entry and downloads its thumbnail into
 * textureObject, and a click loads the entry onto the avatar. For ResType 19 inside a scroll view,
 * the click first adjusts the main group's body and hair tweens.
 */
using UnityEngine;
using System.Collections;

public class UIButtonClothing : MonoBehaviour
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
	
	[HideInInspector]
	public UIScrollViewControl parentScrollView;
	public Trigger trigger = Trigger.OnClick;
	public UITexture textureObject;
	
	private ModelDetailStruct info;
	private AvatarController avatar;
	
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
		// The avatar is looked up again on every click; entries with no asset name are ignored.
		GameObject avatarObject = GameObject.FindWithTag(Tags.tagAvatar);
		if( avatarObject ) {
			avatar = avatarObject.GetComponent<AvatarController>();
		}	
		
		if( avatar != null && info.ResAssetName != string.Empty ) {
			
			// Plays the body control tween only from End and the hair tween only from Start, so
			// repeated clicks do not toggle them back.
			if( parentScrollView != null && info.ResType == 19) {
				Debug.LogWarning("Hair Button -- " + info.ResType);
				
				if (parentScrollView.uiController.mainGroupUIController.nGroupBodyCtrlState == TweenStateVal.End) {
					parentScrollView.uiController.mainGroupUIController.PlayTween_GroupBodyCtrl();
				}
				if (parentScrollView.uiController.mainGroupUIController.nGroupHairState == TweenStateVal.Start) {
					parentScrollView.uiController.mainGroupUIController.PlayTween_GroupHair();
				}
					
			}

			avatar.LoadClothes(info);
		}
	}
	
	void OnSelect (bool isSelected)
	{

	}
	
	public void SetClothInfomation(ModelDetailStruct clothInfo)
	{
		info = clothInfo;
		
		if( info.ResImage != string.Empty ) {
			// Entries without an image keep whatever texture the button already shows.
			StartCoroutine(downloadImage(info.ResImage));
		}
	}
	
	private IEnumerator downloadImage(string imageAddr)
	{
		WWW www = new WWW(imageAddr);
		yield return www;
		
		if( www.isDone ) {
			Texture2D texture2D = www.texture;
			
			textureObject.mainTexture = texture2D;			
		}	
	}
}
