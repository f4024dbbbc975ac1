/*
 * Runs two slide-in panels: a charge panel (mainObject) listing point packages, and a pay panel
 * (payObject) confirming one purchase. Each panel has its own TweenStateVal field, so it moves
 * Start → TweeningToEnd → End → TweeningToStart → Start. A Play method starts a tween and a Stop
 * method settles the state, in that order. Opening either panel hides the UIController's main
 * objects, and settling a reverse tween shows them again. A charge button fills the pay text from
 * its label and a fixed price, then opens the pay panel if ProjectManager.AuthSession allows it.
 */
using UnityEngine;

public class ChargeGroupUIController : MonoBehaviour {
	public GameObject mainObject;
	public UILabel labelPoints;
	public UILabel labelChargePoint1;
	public UILabel labelChargePoint2;
	public UILabel labelChargePoint3;
	public UILabel labelChargePoint4;

	public GameObject payObject;
	public UILabel labelPointsForPay;
	public UILabel labelPayDesc1;
	public UILabel labelPayDesc2;

	private ProjectManager projectManager;
	private InterfaceManager interfaceManager;
	private UIController uiController;

	private TweenPosition tweenGroupCharge;
	private TweenPosition tweenGroupPay;
	
	/// <summary>
	/// Play methods act only in Start or End, and Stop methods only in the two tweening states, so
	/// a Play call made while a panel is still moving is ignored.
	/// </summary>
	private TweenStateVal nGroupCharge = TweenStateVal.Start;
	private TweenStateVal nGroupPay = TweenStateVal.Start;

	/// <summary>
	/// In the first format, {0} takes the points text from the clicked package label; in the
	/// second, {0} takes the price passed by the button handler.
	/// </summary>
	string payDesc1 = "你确定要购买{0}个金币，";
    string payDesc2 = "需要支付{0}元！";

	void Awake ()
	{
		// foundObject
		GameObject managerObj = GameObject.FindWithTag ("Manager");
		if (managerObj != null) {
			projectManager = (ProjectManager)managerObj.GetComponent ("ProjectManager");
			interfaceManager = (InterfaceManager)managerObj.GetComponent ("InterfaceManager");
		}
		
		GameObject uiControllerObj = GameObject.FindWithTag ("UIRoot");
		if (uiControllerObj != null) {
			uiController = (UIController)uiControllerObj.GetComponent ("UIController");
		}
		
		// Missing inspector assignments are only logged here; Awake carries on regardless.
		if (mainObject == null || labelPoints == null || labelChargePoint1 == null || labelChargePoint2 == null || labelChargePoint3 == null || labelChargePoint4 == null || payObject == null || labelPointsForPay == null || labelPayDesc1 == null || labelPayDesc2 == null) {
			Debug.LogError ("ChargeGroupUIController - some public variables is none");
		}
		
		tweenGroupCharge = (TweenPosition)mainObject.GetComponent ("TweenPosition");
		tweenGroupPay = (TweenPosition)payObject.GetComponent ("TweenPosition");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Reverses only panels that are fully open (End); a panel still tweening is left as it is.
    /// </summary>
    public void CloseGroupWindow()
    {
			if (tweenGroupCharge && nGroupCharge == TweenStateVal.End) {
				this.PlayTween_GroupCharge ();
			}
			if (tweenGroupPay && nGroupPay == TweenStateVal.End) {
				this.PlayTween_GroupPay ();
			}
    }

    public void PlayTween_GroupCharge()
    {
        if (tweenGroupCharge)
        {
            switch (nGroupCharge)
            {
                case TweenStateVal.Start:
                    mainObject.SetActive(true);
                    // The main objects stay hidden until StopTween_GroupCharge settles the reverse
                    // tween back to Start.
                    uiController.DisplayMainObjects(false);
                    nGroupCharge = TweenStateVal.TweeningToEnd;
                    tweenGroupCharge.PlayForward();
                    break;
                case TweenStateVal.End:
                    nGroupCharge = TweenStateVal.TweeningToStart;
                    tweenGroupCharge.PlayReverse();
                    break;
            }
        }
    }

    public void StopTween_GroupCharge()
    {
        if (tweenGroupCharge)
        {
            // A finished forward tween only records End; a finished reverse tween also deactivates
            // the panel and restores the main objects.
            if (nGroupCharge == TweenStateVal.TweeningToEnd)
            {
                nGroupCharge = TweenStateVal.End;
            }
            else if (nGroupCharge == TweenStateVal.TweeningToStart)
            {
                nGroupCharge = TweenStateVal.Start;
                mainObject.SetActive(false);
                uiController.DisplayMainObjects(true);
            }
        }
    }

    public void PlayTween_GroupPay()
    {
        if (tweenGroupPay) {
            switch (nGroupPay) {
            case TweenStateVal.Start:
                payObject.SetActive (true);
                uiController.DisplayMainObjects(false);
                nGroupPay = TweenStateVal.TweeningToEnd;
                tweenGroupPay.PlayForward ();
                break;
            case TweenStateVal.End:
                nGroupPay = TweenStateVal.TweeningToStart;
                tweenGroupPay.PlayReverse ();
                break;
            }
        }
    }
    
    public void StopTween_GroupPay()
    {
        if (tweenGroupPay) {
            if (nGroupPay == TweenStateVal.TweeningToEnd) {
                nGroupPay = TweenStateVal.End;
            } else if (nGroupPay == TweenStateVal.TweeningToStart) {
                nGroupPay = TweenStateVal.Start;
                payObject.SetActive (false);
                uiController.DisplayMainObjects(true);
            }
        }
    }

    /// <summary>
    /// Each package button passes a fixed price of 3, 5, 10 or 20 with its label's text. For
    /// example, OnClick_Charge_02 with a label reading 500 puts 500 into the first description and
    /// 5 into the second.
    /// </summary>
    public void OnClick_Charge_01(UILabel points)
    {
        displayPayWindow (3f, points.text);
    }

    public void OnClick_Charge_02(UILabel points)
    {
        displayPayWindow (5f, points.text);
    }

    public void OnClick_Charge_03(UILabel points)
    {
        displayPayWindow (10f, points.text);
    }

    public void OnClick_Charge_04(UILabel points)
    {
        displayPayWindow (20f, points.text);
    }

    private void displayPayWindow(float payMoney, string buyPoint)
    {
        // If AuthSession with messageType1 returns false, the labels are left unchanged and the
        // pay panel stays closed.
        if (projectManager.AuthSession (DisplayMessageType.messageType1)) {
            labelPayDesc1.text = string.Format (payDesc1, buyPoint);
            labelPayDesc2.text = string.Format (payDesc2, payMoney);
            PlayTween_GroupPay ();
        }
    }
}
