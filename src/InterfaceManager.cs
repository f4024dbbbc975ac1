/*
 * Sends signed POST requests to a web API and routes each reply to the part of the game that uses
 * it. Each RequestAPI method packs its parameters into a Hashtable, in some cases only after
 * ProjectManager.AuthSession passes. It then starts the GetWebData coroutine, which serialises the
 * table to a JSON-like string, adds a timestamp and an MD5 signature header, and optionally shows
 * a waiting indicator. When the request succeeds, the reply is dispatched by interface name to the
 * matching ResponseAPI method. That method parses it with SimpleJSON, checks the status block and
 * passes the data block to ProjectManager, its group managers or the UIController. The static time
 * helpers shift times by 28800 seconds in opposite directions, and GetWebData adds the offset
 * back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using SimpleJSON;

public class InterfaceManager : MonoBehaviour {
    public string apiIP = "127.0.0.1:80";
    public string webIP = "127.0.0.1:80";
    
    private ProjectManager projectManager;
	private UIController uiController;

	/// <summary>
	/// No code in this class assigns device, so it keeps its default of 0 and is sent as "device"
	/// in most requests.
	/// </summary>
	private int device;
	private static Dictionary<string, int> bm;

	///
	/// 框架方法
	///

	// Awake
	void Awake ()
	{
		// find object
		GameObject uiControllerObj = GameObject.FindWithTag ("UIRoot");
		if (uiControllerObj != null) {
			uiController = (UIController)uiControllerObj.GetComponent ("UIController");
		}
		
		projectManager = (ProjectManager)gameObject.GetComponent ("ProjectManager");
	}
	
	// Update
	void Update () {

	}

    ///
	/// API请求方法
    ///
    
	public void RequestAPI_Config() {
        string interfaceName = "config";

        // With an empty table, the JSON body sent is "{}".
        Hashtable formParams = new Hashtable();
        StartCoroutine (this.GetWebData (interfaceName, formParams));
    }

    public void RequestAPI_UserInfo(SessionInfo session) {
		string interfaceName = "user_info";
		
		Hashtable formParams = new Hashtable();
		formParams.Add("sessionid", session.sid);
        formParams.Add("userid", session.uid);
		formParams.Add("device", device);

        // Passing false skips the waiting indicator for this request.
        StartCoroutine (this.GetWebData (interfaceName, formParams, false));
    }

    public void RequestAPI_ModelList(string dataMark, int pageNum, int pageSize) {
		string interfaceName = "model_list";
		
		Hashtable formParams = new Hashtable();
		formParams.Add ("datamark", dataMark);
		formParams.Add("device", device);
        formParams.Add("page_size", pageSize);
        formParams.Add("page", pageNum);
		
		StartCoroutine(this.GetWebData(interfaceName, formParams));
    }

    public void RequestAPI_ModelInfo(int resId) {
		string interfaceName = "model_info";

		Hashtable formParams = new Hashtable();
        formParams.Add("res_id", resId);
        formParams.Add("device", device);

        StartCoroutine (this.GetWebData (interfaceName, formParams));
    }

    public void RequestAPI_BackgroundList(int pageNum, int pageSize)
    {
        string interfaceName = "background_list";

        Hashtable formParams = new Hashtable();
        formParams.Add("device", device);
        formParams.Add("page_size", pageSize);
        formParams.Add("page", pageNum);

        StartCoroutine(this.GetWebData(interfaceName, formParams));
    }

    public void RequestAPI_MyBackgroundList(SessionInfo session, int pageNum, int pageSize)
    {
        string interfaceName = "my_background";

        // AuthSession with onlyCheck gates the request; when it fails, nothing is sent.
        if (projectManager.AuthSession (DisplayMessageType.onlyCheck)) {
			Hashtable formParams = new Hashtable();
			formParams.Add("sessionid", session.sid);
            formParams.Add("userid", session.uid);
			formParams.Add("device", device);
            formParams.Add("page_size", pageSize);
            formParams.Add("page", pageNum);
			
			StartCoroutine(this.GetWebData(interfaceName, formParams));
        } 
    }

    public void RequestAPI_BuyBackground(SessionInfo session, int resId, int buytype)
    {
        string interfaceName = "buy_3dbg";

        if (projectManager.AuthSession (DisplayMessageType.messageType1)) {
			Hashtable formParams = new Hashtable();
			formParams.Add("sessionid", session.sid);
            formParams.Add("userid", session.uid);
			formParams.Add("res_id", resId);
			formParams.Add("buytype", buytype);
			
			StartCoroutine(this.GetWebData(interfaceName, formParams));
        } 
    }

	public void RequestAPI_ActiveBackground(SessionInfo session, int resId)
	{
		string interfaceName = "active_3dbg";
		
		if (projectManager.AuthSession (DisplayMessageType.messageType1)) {
			Hashtable formParams = new Hashtable();
			formParams.Add("sessionid", session.sid);
			formParams.Add("userid", session.uid);
            formParams.Add("device", device);
            formParams.Add("res_id", resId);
			
			StartCoroutine(this.GetWebData(interfaceName, formParams, false));
		} 
	}

	public void RequestAPI_ModelMission(SessionInfo session, int mission_id) 
	{
		string interfaceName = "model_mission";
		
		if (projectManager.AuthSession (DisplayMessageType.onlyCheck)) {
			// For example, uid 42 and mission 3 give the key "42_mission_3". The request is sent
			// only while that flag is 0, and ResponseAPI_ModelMission sets it to 1, so each
			// mission is reported at most once per user on this device.
			string keyCode = session.uid + "_mission_" + mission_id;
			if (PlayerPrefs.GetInt(keyCode, 0) == 0) {
				Hashtable formParams = new Hashtable();
				formParams.Add("sessionid", session.sid);
				formParams.Add("userid", session.uid);
				formParams.Add("mission_id", mission_id);
				
				StartCoroutine(this.GetWebData(interfaceName, formParams, false));
			}
		} 
	}

	///
	/// API响应方法
	///
	public void ResponseAPI_Config(string jsonStr, string apiName) {
		// Every response handler follows the same pattern: parse, check the status with a display
		// mode, then pass on the "data" node. onlyCheck handlers fail silently.
		JSONNode jsonNode = JSON.Parse (jsonStr);
		
		if (this.checkResponseAPI_State (apiName, jsonNode, DisplayMessageType.onlyCheck)) {
			JSONClass jsonData = jsonNode ["data"].AsObject; 
			projectManager.SetConfig(jsonData);
		}
	}

    public void ResponseAPI_UserInfo(string jsonStr, string apiName)
    {
        JSONNode jsonNode = JSON.Parse(jsonStr);

		if (this.checkResponseAPI_State (apiName, jsonNode, DisplayMessageType.onlyCheck)) {
			JSONClass jsonData = jsonNode["data"].AsObject;
            projectManager.LoadUserInfo(jsonData);
        }
    }
    
    public void ResponseAPI_ModelList(string jsonStr, string apiName)
    {
        JSONNode jsonNode = JSON.Parse(jsonStr);

		if (this.checkResponseAPI_State (apiName, jsonNode, DisplayMessageType.messageType1)) {
			JSONClass jsonData = jsonNode["data"].AsObject;
			// ToString on a SimpleJSON string node keeps the surrounding quotes, and Replace
			// strips them, so "\"abc\"" becomes abc.
			string dataMark = jsonData ["datamark"].ToString().Replace("\"", string.Empty);

			JSONArray jsonModelList = jsonData ["modellist"].AsArray;
			// Pagination is read from the top level of the reply, not from inside data.
			JSONClass jsonPaginated = jsonNode["paginated"].AsObject;
			projectManager.modelGroupManager.LoadModelList (dataMark, jsonModelList, jsonPaginated);
        }
    }

    public void ResponseAPI_ModelInfo(string jsonStr, string apiName)
    {
        JSONNode jsonNode = JSON.Parse(jsonStr);

		if (this.checkResponseAPI_State (apiName, jsonNode, DisplayMessageType.messageType1)) {
			JSONClass jsonData = jsonNode["data"].AsObject;
			projectManager.modelGroupManager.LoadModelInfo(jsonData);
        }
    }

    public void ResponseAPI_BackgroundList(string jsonStr, string apiName)
    {
        JSONNode jsonNode = JSON.Parse(jsonStr);

		if (this.checkResponseAPI_State (apiName, jsonNode, DisplayMessageType.messageType1)) {
			JSONArray backgroundList = jsonNode ["data"].AsArray;
			JSONClass jsonPaginated = jsonNode["paginated"].AsObject;
			projectManager.backgroundGroupManager.LoadBackgroundList (backgroundList, jsonPaginated);
        }
    }

    public void ResponseAPI_MyBackgroundList(string jsonStr, string apiName)
    {
        JSONNode jsonNode = JSON.Parse(jsonStr);

		if (this.checkResponseAPI_State (apiName, jsonNode, DisplayMessageType.onlyCheck)) {
			JSONArray backgroundList = jsonNode ["data"].AsArray;
			JSONClass jsonPaginated = jsonNode["paginated"].AsObject;
			projectManager.backgroundGroupManager.LoadMyBackgroundList (backgroundList, jsonPaginated);
        }
    }

	public void ResponseAPI_ModelMission(string jsonStr, string apiName)
	{
		JSONNode jsonNode = JSON.Parse(jsonStr);
		
		if (this.checkResponseAPI_State (apiName, jsonNode, DisplayMessageType.onlyCheck)) {
			// The data field holds the mission id, and the key is rebuilt exactly as in
			// RequestAPI_ModelMission so the same PlayerPrefs flag is marked.
			string missionId = projectManager.session.uid + "_mission_" + (string)jsonNode["data"];
			PlayerPrefs.SetInt(missionId, 1);
		}
	}

    public void ResponseAPI_BuyBackground(string jsonStr, string apiName)
    {
        JSONNode jsonNode = JSON.Parse(jsonStr);

		// The error string is used here instead of checkResponseAPI_State, so the confirm dialog
		// shows the result itself; an empty string means success.
		string errMessage = this.checkResponseAPI_ErrMessage (apiName, jsonNode);
		if (errMessage == string.Empty) {
			JSONClass jsonData = jsonNode ["data"].AsObject;
			int buyPrice = jsonData ["price"].AsInt;
			int buyType = jsonData ["buytype"].AsInt;
			
			uiController.backgroundGroupUIController.ResetMyBackgroundData();
			uiController.backgroundGroupUIController.SetGroupBackgroundConfirm (buyPrice, buyType, string.Empty);
			// After a successful purchase, the price is deducted from the local points through
			// addPointsValue with a negative amount.
			uiController.projectManager.addPointsValue(-buyPrice);
		} else {
			uiController.backgroundGroupUIController.SetGroupBackgroundConfirm (0, 0, errMessage);
		}
    }

	public void ResponseAPI_ActiveBackground(string jsonStr, string apiName)
	{
		JSONNode jsonNode = JSON.Parse(jsonStr);
		
		if (this.checkResponseAPI_State (apiName, jsonNode, DisplayMessageType.messageType1)) {
			JSONClass jsonData = jsonNode["data"].AsObject;
			projectManager.backgroundGroupManager.ActiveBackground(jsonData);
		}
	}

	///
	/// API处理方法
	///
	private bool checkResponseAPI_State(string apiName, JSONNode node, DisplayMessageType dispType)
	{
		// A reply counts as successful only when status.succeed is 1. If there is no status
		// object, the method returns false with no message, whatever the display mode.
		JSONClass jsonStatus = node ["status"].AsObject;
		if (jsonStatus != null) {
			int nSucceed = jsonStatus ["succeed"].AsInt;
			if (nSucceed == 1) {
				return true;
			} else {
				switch (dispType) {
				case DisplayMessageType.onlyCheck:
					break;
				case DisplayMessageType.messageType1:
					int errCode = jsonStatus ["error_code"].AsInt;
					string errMessage = jsonStatus ["error_desc"].ToString().Replace("\"", string.Empty);
					// Error code 100 sends control to the login display instead of showing the
					// server's error text.
					if (errCode == 100) {
						projectManager.ControlToMain("displayLogin", string.Empty);
					} else {
						uiController.PlayTween_GroupMessage ("系统通知", errMessage);
					}
					Debug.Log ("API (" + apiName + ") Error : " + errCode + " - " + errMessage);
					break;
				}
			}
		}
		return false;
	}


	private string checkResponseAPI_ErrMessage(string apiName, JSONNode node)
	{
		string errMessage = string.Empty;
		JSONClass jsonStatus = node ["status"].AsObject;
		if (jsonStatus != null) {
			int nSucceed = jsonStatus ["succeed"].AsInt;
			if (nSucceed != 1) {
				int errCode = jsonStatus ["error_code"].AsInt;
				errMessage = jsonStatus ["error_desc"].ToString().Replace("\"", string.Empty);
				Debug.Log ("API (" + apiName + ") Error : " + errCode + " - " + errMessage);
			}
		}
		return errMessage;
	}

	///
	/// 基础方法
	///

	IEnumerator GetWebData(string interfaceName, Hashtable formParams, bool showWaitingObj = true)
	{
		WWWForm form = new WWWForm ();
		string paramString = string.Empty;
		// Every entry becomes "key":"value" with the value always quoted, comma-separated, in the
		// Hashtable's enumeration order. For example, res_id 7 and device 0 give
		// {"res_id":"7","device":"0"}, or the same pairs in the other order.
		foreach (DictionaryEntry de in formParams) {
			if(paramString != string.Empty) {
				paramString += ",";
			}
			paramString = paramString + "\"" +  de.Key + "\":\"" + de.Value + "\"";
		}
		paramString = "{" + paramString + "}";
		form.AddField ("json", paramString);
		
		// GetCurrentTime subtracts 28800, and adding it back here sends the unshifted second
		// count.
		long timestamp = GetCurrentTime () + 28800;
		form.AddField ("timestamp", timestamp.ToString ());
		
		// The signature is the MD5 of a salt, the exact JSON text, the timestamp string and the
		// salt again. Changing how paramString or the timestamp is formatted changes the
		// signature.
		string kaSign = getMd5Value ("SIGN_SALT_PLACEHOLDER" + paramString + timestamp.ToString () + "SIGN_SALT_PLACEHOLDER");
		
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add ("CALMENIX-Sign", kaSign);
		headers.Add ("CALMENIX-App-Version", "2.0.0");
		headers.Add ("CALMENIX-Os-Type", "1");
		    
		// waiting window start
		if (showWaitingObj) {
			uiController.DisplayWaitingObject ();
		}
        
		// The interface name travels in the url query parameter, for example
		// "/?url=/unity/model_list".
		string requestUrl = "http://" + apiIP + "/?url=/unity/" + interfaceName;
        
		WWW www = new WWW(requestUrl, form.data, headers);
		yield return www;
        
		// Dispatch depends on the same interface-name strings used by the RequestAPI methods; a
		// name with no case is dropped. When the request fails, no handler runs, and only the
		// waiting indicator is cleared.
		if (www.isDone && www.error == null) {
			// waiting window end
			if (showWaitingObj) {
				uiController.HideWaitingObject();
			}

			switch(interfaceName) {
			case "config":
				this.ResponseAPI_Config(www.text, interfaceName);
				break;
			case "user_info":
				this.ResponseAPI_UserInfo(www.text, interfaceName);
				break;
			case "model_list":
                this.ResponseAPI_ModelList(www.text, interfaceName);
				break;
			case "model_info":
				this.ResponseAPI_ModelInfo(www.text, interfaceName);
				break;
			case "background_list":
				this.ResponseAPI_BackgroundList(www.text, interfaceName);
				break;
			case "my_background":
				this.ResponseAPI_MyBackgroundList(www.text, interfaceName);
				break;
			case "buy_3dbg":
				this.ResponseAPI_BuyBackground(www.text, interfaceName);
				break;
			case "active_3dbg":
				this.ResponseAPI_ActiveBackground(www.text, interfaceName);
				break;
			case "model_mission":
				this.ResponseAPI_ModelMission(www.text, interfaceName);
				break;
			}
		} else if (showWaitingObj) {
			uiController.HideWaitingObject();
		}
	}
    
    public string getMd5Value(string sSecret)
    {
        MD5 md5 = MD5.Create();
        // ASCII encoding turns any non-ASCII character into '?' before hashing.
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(sSecret);
        byte[] hashBytes = md5.ComputeHash(bytes);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++) {
            // Each byte becomes two uppercase hex digits, and the whole string is lowercased at
            // the end, giving 32 lowercase hex characters.
            sb.Append(hashBytes[i].ToString("X2"));
        }
        return sb.ToString().ToLower();
    }

	public static string ConvertTimestampToDateString(int timestamp, int dateType) {
		// Shifts the input by +28800 seconds before it is converted.
		timestamp = timestamp + 28800;
		System.DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
		
		// Appending seven zeros multiplies the seconds by 10,000,000, the number of TimeSpan ticks
		// per second.
		long lTime = long.Parse(timestamp + "0000000");
		System.TimeSpan toNow = new System.TimeSpan(lTime);
		System.DateTime dtResult = dtStart.Add(toNow);

		// With the invariant culture, "d" gives MM/dd/yyyy and "T" gives HH:mm:ss, so the split
		// indices below are fixed.
		string shortTime = dtResult.ToString("d", System.Globalization.CultureInfo.InvariantCulture);
		string longTime = dtResult.ToString("T", System.Globalization.CultureInfo.InvariantCulture);
        string[] shortTimes = shortTime.Split('/');
        string[] longTimes = longTime.Split(':');

		string returnStr = string.Empty;
        switch (dateType)
        {
            // dateType 1 rearranges [MM, dd, yyyy] into yyyy.MM.dd; any other value gives
            // yyyy/MM/dd HH:mm:ss.
            case 1:
                returnStr = shortTimes[2] + "." + shortTimes[0] + "." + shortTimes[1];
                break;
            default:
                returnStr = shortTimes[2] + "/" + shortTimes[0] + "/" + shortTimes[1] + " " + longTimes[0] + ":" + longTimes[1] + ":" + longTimes[2];
                break;
        }
		return returnStr;
	}

    public static int GetCurrentTime()
	{
		// The epoch is converted to local time, so the difference below is counted from local
		// midnight.
		DateTime dt1970 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
		//获取当前时间
		DateTime dtNow = DateTime.Now;
        TimeSpan result = dtNow - dt1970;
		long nowtime=(long)Math.Round(result.TotalMilliseconds, MidpointRounding.AwayFromZero);

        // Milliseconds are rounded away from zero, then integer division truncates them to whole
        // seconds before the 28800 shift.
        int currentTime = (int)(nowtime / 1000L);
		currentTime = currentTime - 28800;
        return currentTime; 
	}
}
