/*
 * Opens and closes the reloading group panel with a position tween and runs a second "takeoff"
 * mode, in which list items show delete checkboxes and the list shifts by 100 units. Each mode
 * keeps a TweenStateVal. The Play methods start a transition only from Start or End, and the Stop
 * methods complete it, so calls made mid-transition do nothing. Awake gathers the manager, UI root
 * and avatar components by tag and gets the tweens from the assigned objects, and the other
 * methods rely on these. In takeoff mode the user can check items one at a time or all at once and
 * remove them from the avatar.
 */
using UnityEngine;

public class ReloadingGroupUIController : MonoBehaviour {
	
	public GameObject mainObject = null;
	public GameObject reloadingObject = null;
	public GameObject takeoffObject = null;
	public GameObject takeoffCtrls = null;
	public UIToggle chkSelectAll = null;
	
	private ProjectManager projectManager = null;
	private InterfaceManager interfaceManager = null;
	private UIController uiController = null;
	private AvatarController avatarControler = null;

	private TweenPosition tweenGroupReloading = null;	
	private TweenHeight tweenGroupReloadingTakeoff = null;	
	private TweenStateVal nGroupReloading = TweenStateVal.Start;
	private TweenStateVal nGroupReloadingTakeoff = TweenStateVal.Start;
	private UIScrollViewControl reloadingControl = null;

	private UIPanel PanelScript;
	private UISprite SpriteScript;
	
	void Awake() {
		GameObject manager = GameObject.FindWithTag("Manager");
		if (manager != null) {
			projectManager = manager.GetComponent<ProjectManager>();
			interfaceManager = manager.GetComponent<InterfaceManager>();
		}
	
		GameObject uiRoot = GameObject.FindWithTag("UIRoot");
		if (uiRoot != null) {
			uiController = uiRoot.GetComponent<UIController>();
		}
		
		GameObject avatar = GameObject.FindWithTag("Avatar");
		if (avatar != null) {
			avatarControler = avatar.GetComponent<AvatarController>();
		}
		
		if (mainObject == null || takeoffObject == null || chkSelectAll == null) {
			Debug.LogError("ReloadingGroupUIController - some public variables is none");
		}
		
		tweenGroupReloading = mainObject.GetComponent<TweenPosition>();
		tweenGroupReloadingTakeoff = takeoffObject.GetComponent<TweenHeight>();
		
		reloadingControl = reloadingObject.GetComponent<UIScrollViewControl>();
	}
	
	void Update() {
	}
	
	/// <summary>
	/// Acts only when the panel is fully open; in Start or during a transition it does nothing.
	/// </summary>
	public void CloseGroupWindow() {
		if(tweenGroupReloading && nGroupReloading == TweenStateVal.End)	{
			this.PlayTween_GroupReloading();
		}
	}
	
	/// <summary>
	/// Opens from Start and closes from End; calls made in either Tweening state are ignored until
	/// StopTween_GroupReloading completes the transition.
	/// </summary>
	public void PlayTween_GroupReloading() {
		if(tweenGroupReloading)	{
			if(nGroupReloading == TweenStateVal.Start)	{
				Debug.LogWarning("PlayTween_GroupReloading - Start");
				mainObject.SetActive(true);
				
				// The main UI stays hidden while the group is shown and comes back only when
				// StopTween_GroupReloading reaches Start.
				uiController.DisplayMainObjects(false);
				
				nGroupReloading = TweenStateVal.TweeningToEnd;
				tweenGroupReloading.PlayForward();
				
				// The list is refilled from the current model data each time the panel opens, and
				// the hint is checked only when that list is not empty.
				reloadingControl.SetModelDataInstance(projectManager.currentModelData);

				if (projectManager.currentModelData.dataList.Count > 0) {
					projectManager.CheckTishi("tishi_hz");
				}
			}
			else if(nGroupReloading == TweenStateVal.End)	{
				Debug.LogWarning("PlayTween_GroupReloading - End");
				
				// Leaves takeoff mode first, so items get their buy buttons back and upPanel moves
				// the list up again before the panel slides away.
				if(nGroupReloadingTakeoff == TweenStateVal.End)	{
					this.PlayTween_Takeoff();
				}
				
				nGroupReloading = TweenStateVal.TweeningToStart;
				tweenGroupReloading.PlayReverse();
				
				// Clears select-all so the next opening starts unchecked.
				chkSelectAll.value = false;
			}
		}
	}
	
	/// <summary>
	/// Completes whichever transition is running. Only the closing path deactivates mainObject and
	/// restores the main UI.
	/// </summary>
	public void StopTween_GroupReloading() {
		if(tweenGroupReloading)	{
			if(nGroupReloading == TweenStateVal.TweeningToEnd)	{
				nGroupReloading = TweenStateVal.End;
			}
			else if(nGroupReloading == TweenStateVal.TweeningToStart)	{
				nGroupReloading = TweenStateVal.Start;
			
				mainObject.SetActive(false);
				
				uiController.DisplayMainObjects(true);
			}
		}
	}
	
	/// <summary>
	/// Undoes downPanel by adding 100 to the list's local y, the panel's top anchor, and the
	/// sprite's anchors. After a down/up pair the net change is zero; for example, y goes 0 → -100
	/// → 0. StopTween_Takeoff then moves TweeningToStart to Start, and the takeoff controls are
	/// hidden.
	/// </summary>
	void upPanel()
	{
		Vector3 move = reloadingControl.transform.localPosition;
		reloadingControl.transform.localPosition = new Vector3(move.x, move.y+100, move.z);
		Debug.LogWarning("upPanel");

		PanelScript = reloadingControl.transform.GetComponent<UIPanel>();
		PanelScript.topAnchor.absolute = PanelScript.topAnchor.absolute+100;

		SpriteScript = takeoffObject.transform.GetComponent<UISprite>();
		SpriteScript.topAnchor.absolute = SpriteScript.topAnchor.absolute+100;
		SpriteScript.bottomAnchor.absolute = SpriteScript.bottomAnchor.absolute+100;

		this.StopTween_Takeoff();
		takeoffCtrls.SetActive(false);
	}
	/// <summary>
	/// Shifts the list and its anchors down by 100, then completes the takeoff transition. From
	/// TweeningToEnd this sets End and shows the takeoff controls.
	/// </summary>
	void downPanel()
	{
		Vector3 move = reloadingControl.transform.localPosition;
		reloadingControl.transform.localPosition = new Vector3(move.x, move.y-100, move.z);
		Debug.LogWarning("downPanel");

		PanelScript = reloadingControl.transform.GetComponent<UIPanel>();
		PanelScript.topAnchor.absolute = PanelScript.topAnchor.absolute-100;

		SpriteScript = takeoffObject.transform.GetComponent<UISprite>();
		SpriteScript.topAnchor.absolute = SpriteScript.topAnchor.absolute-100;
		SpriteScript.bottomAnchor.absolute = SpriteScript.bottomAnchor.absolute-100;

		this.StopTween_Takeoff();
	}
	
	
	/// <summary>
	/// Entering from Start puts every item into delete mode and schedules downPanel. Leaving from
	/// End restores the items and schedules upPanel.
	/// </summary>
	public void PlayTween_Takeoff()	{
		if(tweenGroupReloadingTakeoff)	{
			
			if(nGroupReloadingTakeoff == TweenStateVal.Start)	{
				Debug.LogWarning("PlayTween_Takeoff - Start");
				
				takeoffObject.SetActive(true);
				takeoffCtrls.SetActive(true);
				
				UIItemReloading[] scripts = reloadingObject.GetComponentsInChildren<UIItemReloading>();
				foreach (UIItemReloading script in scripts) {
					script.ChangeDeleteMode(true);
				}
				
				// The state stays TweeningToEnd until downPanel runs 0.3 s later, so repeated
				// calls in that window are ignored.
				nGroupReloadingTakeoff = TweenStateVal.TweeningToEnd;

				//move
				Invoke("downPanel", 0.3f);
			}
			else if(nGroupReloadingTakeoff == TweenStateVal.End)	{
				Debug.LogWarning("PlayTween_Takeoff - End");
				
				UIItemReloading[] scripts = reloadingObject.GetComponentsInChildren<UIItemReloading>();
				foreach (UIItemReloading script in scripts) {
					script.ChangeDeleteMode(false);
				}
				
				nGroupReloadingTakeoff = TweenStateVal.TweeningToStart;
				Invoke("upPanel", 0.1f);
			}
		}
	}
	
	public void StopTween_Takeoff()	{
		if(tweenGroupReloadingTakeoff)	{
			if(nGroupReloadingTakeoff == TweenStateVal.TweeningToEnd)
            {
				takeoffCtrls.SetActive(true);
				nGroupReloadingTakeoff = TweenStateVal.End;
			}
			else if(nGroupReloadingTakeoff == TweenStateVal.TweeningToStart) {
				nGroupReloadingTakeoff = TweenStateVal.Start;
			}
		}
	}
	
	/// <summary>
	/// Copies the select-all value to every UIToggle under the list, which includes each item's
	/// delete checkbox.
	/// </summary>
	public void OnChange_SelectAll() {
		if(chkSelectAll) {
			UIToggle[] scripts = reloadingObject.GetComponentsInChildren<UIToggle>();
			foreach (UIToggle script in scripts) {
				script.value = chkSelectAll.value;
			}
		}
	}
	
	/// <summary>
	/// Asks the avatar to delete the model of each item whose delete box is checked, then toggles
	/// the group panel. From End this closes it, which also leaves takeoff mode.
	/// </summary>
	public void OnClick_TakeoffBtn() {
		UIItemReloading[] scripts = reloadingObject.GetComponentsInChildren<UIItemReloading>();
		foreach (UIItemReloading script in scripts) {
			if (script.chkDelete.value) {
				avatarControler.DeleteModelByStructure(script.GetDetailInfo());
			}
		}
		
		PlayTween_GroupReloading();
	}
}
