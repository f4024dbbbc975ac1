/*
 * Shared enums and [Serializable] structs that Unity can store and show in the inspector. They
 * cover screenshot purposes, UI alert parts, tween states, resource records, face and bone
 * adjustment data, and session and user info. The other files read some of them:
 * ReloadingGroupUIController keeps its state in TweenStateVal, and UIItemReloading displays a
 * ModelDetailStruct.
 */
using UnityEngine;
using System;

public enum ScreenShotPurpose{
	Save=0,
	Share,
	Article,
	BodySave
}
public enum DisplayMessageType{
	onlyCheck=0,
	messageType1
}
[Serializable]
public struct AlertGroup
{
	public GameObject messageObject0;
	public UISprite sprtWaitingLoad;
	public GameObject messageObject1;
	public UILabel lblTitle1;
	public UILabel lblContent1;
}
[Serializable]
public struct DefaultInfo
{
	public GameObject shangyi;
	public GameObject xiayi;
	public GameObject toufa;
	public GameObject xie;
}
public enum AvatarState {
	Normal=0,
	Markup
}

public enum ScrollViewType {
	model=0,
	background,
	myBackground
}

/// <summary>
/// A four-step cycle, Start → TweeningToEnd → End → TweeningToStart → Start. The controller only
/// starts a transition from Start or End, and only completes one from the two Tweening states.
/// </summary>
public enum TweenStateVal {
	Start = 0,
	TweeningToEnd,
	TweeningToStart,
	End,
}

[Serializable]
public struct BackgroundDetailStruct {
	public int ResId;
	public string ResName;
	public string ResImage;
	public string ResAsset;
	public int Price1;
	public int Price2;
	public int Price3;
	public int Price4;
	public int ExpireTime;
	public bool IsActive;
}

[Serializable]
public struct MarkupInfo {
	public string desc;//描述
	public string prename;
	public int currval;//最终实数值
	public int tmpval;//浮动可变实数值
	public int deltaX;
	public int deltaY;
	
	/// <summary>
	/// Hidden from the inspector, but as a public field it is still serialized.
	/// </summary>
	[HideInInspector]
	public Texture2D texture;
}

[Serializable]
public struct BoneCtrlData {
	public string bonePath; // 骨骼层级路径
	public Vector3 baseValue;
	public Vector3 delta1;
	public Vector3 delta2;
	
	public ModifyMethod modifyMethod;
}

[Serializable]
public struct ColorData {
	public string name;
	public Color color;
}

public enum ControlType{
	anim=0,
	bone,
	color
}

[Serializable]
public struct RealFaceInfo
{
	public Vector2 contour_chin;
	public Vector2 contour_left1;
	public Vector2 contour_right1;
	public Vector2 contour_right2;
	public Vector2 contour_right3;
	public Vector2 contour_right4;
	public Vector2 contour_right5;
	public Vector2 contour_right6;
	public Vector2 contour_right7;
	public Vector2 contour_right8;
	public Vector2 contour_right9;
	public Vector2 nose_tip;
	public Vector2 nose_left;
	public Vector2 nose_right;
}

[Serializable]
public struct SessionInfo {
	
	public string sid;
	public int uid;
}

/// <summary>
/// This struct has no [Serializable], so Unity does not serialize it or show it in the inspector.
/// </summary>
public struct UserInfoStruct {
	
	public int userid;
	public string phone;
	public string nickname;
	public int points;
	public int sex;
	public string background;
}

/// <summary>
/// UIItemReloading shows ResName and FormatedPrice and downloads ResImage as an image address. It
/// treats a GoodsId above zero as buyable.
/// </summary>
[Serializable]
public struct ModelDetailStruct {
	
	public int ResId;
	public int ResType;
	public string ResName;
	public string ResImage;
	public string ResTypeOther;
	public string ResAsset;
	public string ResAssetName;
	public int GoodsId;
	public string FormatedPrice;
}

[Serializable]
public struct ConfigStruct {
	
	public int charge_point_1;
	public int charge_point_2;
	public int charge_point_3;
	public int charge_point_4;
	public string[] modelLayer;
}

[Serializable]
public struct SampleFaceInfo{
	public string	sampleDesc;
	public Vector2[] samples;
	public float value;
}

[Serializable]
public struct SamplePointInfo{
	
	public string pointName;
	public Vector3 defaultOffset;
	public Vector2 defaultPosition;
	public Vector2 stepOffset;
	public Vector3 currOffset;
}

public enum ModifyMethod {
	/// <summary>
	/// The trailing comments give each method's neutral value: no offset for position, unit size
	/// for scale.
	/// </summary>
	position=0,//x,y,z //{0,0,0}
	scale,//x=l,y=w,z=h //{1,1,1}
}
