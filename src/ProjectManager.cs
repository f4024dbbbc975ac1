using UnityEngine;
using SimpleJSON;

/// <summary>
/// Sits on the Manager object: starts the app and bridges it to the Android app around it.
/// Commands go out through ControlToMain; the Android app sends SetSession, SetBodyInfo and
/// RequestModelInfo in by SendMessage, each with one string.
/// </summary>
public class ProjectManager : MonoBehaviour {
	public ModelGroupManager modelGroupManager;
	public BackgroundGroupManager backgroundGroupManager;
	public MarkupGroupManager markupGroupManager;
	public ModelManager currentModelData;
	public GameObject[] tishiObjects;

	[HideInInspector]
	public SessionInfo session;
	[HideInInspector]
	public ConfigStruct configInfo;
	[HideInInspector]
	public UserInfoStruct userInfo;

	private InterfaceManager interfaceManager;
	private UIController uiController;
	private AvatarController avatarController;

	void Awake () {
		interfaceManager = gameObject.GetComponent<InterfaceManager>();

		GameObject uiRoot = GameObject.FindWithTag(Tags.tagUIRoot);
		if (uiRoot != null) {
			uiController = uiRoot.GetComponent<UIController>();
		}
		GameObject avatarObject = GameObject.FindWithTag(Tags.tagAvatar);
		if (avatarObject != null) {
			avatarController = avatarObject.GetComponent<AvatarController>();
		}
	}

	void Start () {
		// The garments worn are all held here: one page, and nothing to ask of the server.
		currentModelData.SetLoadState(true);
		currentModelData.SetLoadedPageNum(1);
		interfaceManager.RequestAPI_Config();
		// The default background stands until the user's own arrives with LoadUserInfo.
		backgroundGroupManager.LoadBackgroundInfo();
	}

	/// <summary>
	/// True with a session; without one, messageType1 asks the Android app for its login view.
	/// </summary>
	public bool AuthSession(DisplayMessageType type) {
		if (session.sid != null && session.sid != string.Empty && session.uid > 0) {
			return true;
		}
		if (type == DisplayMessageType.messageType1) {
			ControlToMain("displayLogin");
		}
		return false;
	}

	/// <summary>
	/// "displayCharge" opens the charge panel here; every other command goes to the Android activity.
	/// </summary>
	public void ControlToMain(string command, string param = "") {
		if (command == "displayCharge") {
			uiController.chargeGroupUIController.PlayTween_GroupCharge();
			return;
		}
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call("ControlToMain", command, param);
	}

	public void SetConfig(JSONClass data) {
		configInfo.charge_point_1 = data["charge_point_1"].AsInt;
		configInfo.charge_point_2 = data["charge_point_2"].AsInt;
		configInfo.charge_point_3 = data["charge_point_3"].AsInt;
		configInfo.charge_point_4 = data["charge_point_4"].AsInt;
		uiController.SetConfigValue();
	}

	public void LoadUserInfo(JSONClass data) {
		userInfo.userid = data["userid"].AsInt;
		userInfo.phone = data["phone"].ToString().Replace("\"", string.Empty);
		userInfo.nickname = data["nickname"].ToString().Replace("\"", string.Empty);
		userInfo.points = data["points"].AsInt;
		userInfo.sex = data["sex"].AsInt;
		userInfo.background = data["background"].ToString().Replace("\"", string.Empty);
		uiController.SetPointsValue(userInfo.points);

		if (userInfo.background != string.Empty) {
			// The asset name is the file name without ".assetbundle", as ActiveBackground works it out.
			string assetName = string.Empty;
			int iPos = userInfo.background.LastIndexOf("/");
			if (iPos > 0) {
				assetName = userInfo.background.Substring(iPos + 1);
			}
			iPos = assetName.IndexOf(".assetbundle");
			if (iPos > 0) {
				assetName = assetName.Substring(0, iPos);
			}
			backgroundGroupManager.SetCurrentBackgroundInfo(assetName, userInfo.background);
			backgroundGroupManager.LoadBackgroundInfo();
		}
	}

	public void addPointsValue(int points) {
		userInfo.points += points;
		uiController.SetPointsValue(userInfo.points);
	}

	/// <summary>
	/// Shows the hint object named key the first time only.
	/// </summary>
	public void CheckTishi(string key) {
		if (PlayerPrefs.GetInt(key, 0) != 0) {
			return;
		}
		foreach (GameObject tishi in tishiObjects) {
			if (tishi != null && tishi.name == key) {
				tishi.SetActive(true);
				PlayerPrefs.SetInt(key, 1);
			}
		}
	}

	/// <summary>
	/// "face;eyebrow;eye;json": the textures made from the user's photo and the face landmarks.
	/// </summary>
	public void SetFaceInfo(string info) {
		string[] fields = info.Split(new char[] {';'}, 4);
		markupGroupManager.ResponseFaceInfo(fields[0], fields[1], fields[2], fields[3]);
	}

	public void SaveMyBodyInfo(string path) {
		ControlToMain("saveBodyInfo", avatarController.bodyInfoId + ";" + avatarController.GetBodyInfo() + ";" + path);
	}

	// Sent in by the Android app: "sid;uid".
	public void SetSession(string info) {
		string[] fields = info.Split(';');
		session.sid = fields[0];
		session.uid = int.Parse(fields[1]);
		interfaceManager.RequestAPI_UserInfo(session);
	}

	// Sent in by the Android app: "id;values".
	public void SetBodyInfo(string info) {
		string[] fields = info.Split(new char[] {';'}, 2);
		avatarController.SetBodyInfo(long.Parse(fields[0]), fields[1]);
	}

	// Sent in by the Android app: the res_id of a garment to put on.
	public void RequestModelInfo(string resId) {
		interfaceManager.RequestAPI_ModelInfo(int.Parse(resId));
	}
}
