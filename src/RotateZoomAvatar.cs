/*
 * Turns touch input into avatar rotation and camera movement. A one-finger horizontal swipe spins
 * avatarObject around the world vertical axis, and a vertical swipe moves the camera up or down. A
 * two-finger pinch moves the camera along z, and moveCamera clamps every move to a band whose
 * allowed height depends on z. Touches over NGUI widgets other than the UI root are ignored, and
 * so are touches while the avatar is in Markup state. A mouse press and release on the avatar
 * within 200 ms plays its animation.
 */
using UnityEngine;

public class RotateZoomAvatar : MonoBehaviour {
	public TweenPosition tweenCamera;
	public GameObject avatarObject;

	private float axisX;
	private float tempSpeed;
	private float speedForAvatar1 = 2f;
	private float speedForAvatar2 = 4f;
	private float speedForCamera = 0.001f;

	private float fScreenTopPosY = 0.25f;
	private float fScreenDownPosY = -0.08f;
	private float fCameraTopPosY = 0.17f;
	private float fCameraDownPosY = 0.01f;

	private TweenStateVal nCameraZoomState;
	private System.DateTime t1;
	private System.DateTime t2;
	private bool isDoubleClick = false;
	private AvatarController avatarController;
	
	/// <summary>
	/// Finger positions from the previous pinch frame. The size change between frames is measured
	/// from these.
	/// </summary>
	private Touch oldTouch1;  //上次触摸点1(手指1)
	private Touch oldTouch2;  //上次触摸点2(手指2)

	// Use this for initialization
	void Start () {
		avatarController = avatarObject.GetComponent<AvatarController> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.touchCount <= 0)
			return;

		// A hovered object other than the UI root means a widget is under the finger, so the touch
		// is left to the UI.
		if (UICamera.hoveredObject != null && UICamera.hoveredObject.name != "UI Root")
		{
			return;
		}
		
		if ( avatarController.GetAvatarState() == AvatarState.Markup ) 
			return;

		//单点触摸， 水平上下为旋转模型
		if (Input.touchCount == 1)
		{
			//得到第一个触摸点
			Touch touch1 = Input.GetTouch(0);
			Vector2 deltaPos = touch1.deltaPosition;

			//判断触摸是否为水平滑动
			//水平滑动
			if (System.Math.Abs(deltaPos.x) > System.Math.Abs(deltaPos.y)) {
				// Rotates by deltaPos.x degrees about the world down axis, so a 10-pixel swipe
				// turns the avatar 10 degrees.
				avatarObject.transform.Rotate(Vector3.down * deltaPos.x, Space.World);		//  旋转模型
			} 
			//垂直滑动  控制camera移动
			else
			{
				// The 2000 divisor scales pixels to world units, and the sign is flipped. A
				// 40-pixel upward swipe gives 0.02 and moves the camera down by 0.02.
				float offsetY = deltaPos.y / 2000;
				if (offsetY != 0) {	
					moveCamera(-offsetY, 0);
				}
			}
		}

		//多点触摸,放大缩小视角
		else
		{
			//得到第一个触摸点
			Touch touch1 = Input.GetTouch(0);
			
			//得到第二个触摸点
			Touch touch2 = Input.GetTouch(1);
			
			//第二个点刚按下 做个初始化  
			if (touch2.phase == TouchPhase.Began)
			{
				// When the second finger first touches down, both touches become the baseline and
				// no zoom is applied. This stops an old baseline from causing a jump.
				oldTouch2 = touch2;
				oldTouch1 = touch1;
				return;
			}
			
			//计算老的两点距离和新的两点间距离，计算变化量
			float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
			float newDistance = Vector2.Distance(touch1.position, touch2.position);
			
			float offset = newDistance - oldDistance;

			// Dividing by the screen height makes the zoom independent of resolution. If the
			// fingers spread 100 pixels on a 1000-pixel-high screen, the camera moves 0.1 along z.
			float offsetZ = offset / (Screen.height);
			
			moveCamera (0, offsetZ);
			
			//每一次改变了量之后，充值上一次的触摸点
			oldTouch1 = touch1;
			oldTouch2 = touch2;
		}
	}

	void moveCamera(float offsetY, float offsetZ) 
	{
		Vector3 oldPos = tweenCamera.transform.position;
		Vector3 pos2 = new Vector3 (oldPos.x, oldPos.y + offsetY, oldPos.z + offsetZ);
		// z is held in [-0.25, -0.05]. The y band is then 0.1 ± 0.5·(z + 0.25). At z = -0.25 it
		// narrows to exactly 0.1, and at z = -0.05 it widens to [0.0, 0.2].
		if (pos2.z < -0.25f) {
			pos2.z = -0.25f;
		}
		else if (pos2.z > -0.05f) {
			pos2.z = -0.05f;
		}
		
		float fCameraLimitY = 0.1f - 0.5f * (pos2.z + 0.25f);
		float fScreenLimitY = 0.1f + 0.5f * (pos2.z + 0.25f);
		if (pos2.y > fScreenLimitY) {
			pos2.y = fScreenLimitY;
		}
		if (pos2.y < fCameraLimitY) {
			pos2.y = fCameraLimitY;
		}
		
		tweenCamera.transform.position = pos2;
	}

	void OnMouseDown() 
	{
		if (UICamera.hoveredObject != null && UICamera.hoveredObject.name != "UI Root")
		{
			return;
		}

		if ( avatarController.GetAvatarState() == AvatarState.Markup ) 
			return;

		// Unity calls OnMouseDown and OnMouseUp for presses on this object's collider. The press
		// time is stored here for the tap test on release.
		t2 = System.DateTime.Now;
		t1 = t2;
		return;
	}

	void OnMouseUp() 
	{
		if (UICamera.hoveredObject != null && UICamera.hoveredObject.name != "UI Root")
		{
			return;
		}

		if ( avatarController.GetAvatarState() == AvatarState.Markup ) 
			return;

		t2 = System.DateTime.Now;

		// A release under 200 ms after the press counts as a tap and plays the avatar animation.
		if ((t2 - t1) < new System.TimeSpan(0, 0, 0, 0, 200)) {
			avatarController.PlayAnimation();
			return;
		}
	}

	public void StopTween_CameraZoom()
	{
		if (tweenCamera != null)
		{
			// Moves the zoom state out of a Tweening value once the camera tween finishes, in the
			// same way as the panel tweens.
			if (nCameraZoomState == TweenStateVal.TweeningToEnd)
			{
				nCameraZoomState = TweenStateVal.End;
			}
			else if (nCameraZoomState == TweenStateVal.TweeningToStart)
			{
				nCameraZoomState = TweenStateVal.Start;
			}
		}
	}

	private float Rigid()
	{
		float tempSpeed2 = speedForAvatar1;
		if (tweenCamera != null)
		{
			if (nCameraZoomState == TweenStateVal.End)
			{
				tempSpeed2 = speedForAvatar1;
			}
			else
			{
				tempSpeed2 = speedForAvatar2;
			}
		}

		if (Input.GetMouseButton(0))
		{
			axisX = Input.GetAxis("Mouse X");

			if (tempSpeed < tempSpeed2)
			{
				tempSpeed += tempSpeed2 * Time.deltaTime * 5;
			}
			else
			{
				tempSpeed = tempSpeed2;
			}
		}
		return tempSpeed;
	}
}
