/*
 * Dresses and shapes a character. LoadClothes decides which worn items a new item displaces,
 * downloads its asset bundle in a coroutine, parents the result under this object and refills
 * empty slots with default prefabs. ModifyBody turns every AvatarPart slider into additive
 * animation samples, bone offsets, a height shift and a material tint. Three dictionaries keyed by
 * slot type are shared: currentModel names what each slot wears, currentModel_Layer holds details
 * of downloaded items, and deleteModel lists asset names to destroy once a download ends. Children
 * are matched to those names through their ObjectValue component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarController : MonoBehaviour {
	
	/// <summary>
	/// Controls driven by sliders. Their array order sets the order of values in the GetBodyInfo
	/// string and each anim part's animation layer (index + 2), so reordering changes saved data.
	/// </summary>
	public AvatarPart[] avatarPart;
	/// <summary>
	/// Clip names PlayAnimation chooses among; with none it does nothing.
	/// </summary>
	public string[] touchAction;
	/// <summary>
	/// Clip played on every child Animation once a downloaded item has been put on.
	/// </summary>
	public string takeAction;
	/// <summary>
	/// Playback speed for the idle, touch and take clips.
	/// </summary>
	public float actionAnimSpeed = 1.0f;
	
	/// <summary>
	/// Set when ModifyBody changes a labelled, non-colour slider; SetBodyInfo and InitBodyInfo
	/// clear it.
	/// </summary>
	[HideInInspector]
	public bool isBodyInfoModified = false;

	/// <summary>
	/// Slot type to the asset name worn there, defaults included.
	/// </summary>
	private Dictionary<int, string>		currentModel = new Dictionary<int, string>();
	/// <summary>
	/// Slot type to full details, only for downloaded items. Defaults never appear here, which is
	/// how CanTogether and CheckDefaultModel tell the two apart.
	/// </summary>
	private Dictionary<int, ModelDetailStruct> currentModel_Layer = new Dictionary<int, ModelDetailStruct>();
	/// <summary>
	/// Slot type to the asset names to destroy. It is cleared at the start of each LoadClothes and
	/// read by DeleteModel after the download, so it holds what the latest LoadClothes scheduled.
	/// </summary>
	private Dictionary<int, string>		deleteModel = new Dictionary<int, string>();
	
	/// <summary>
	/// Prefabs LoadDefaultModel instantiates for slots 1, 2, 19 and 10.
	/// </summary>
	public DefaultInfo defaultInfo;
	
	/// <summary>
	/// Id given to the last SetBodyInfo call; -1 when no stored body is applied.
	/// </summary>
	[HideInInspector]
	public long bodyInfoId = -1;

	/// <summary>
	/// True after a touch or take clip starts, which makes ModifyBody return all clips to idle.
	/// Only RefreshAnimations clears it.
	/// </summary>
	private bool isPlayAction = false;
	private AvatarState avatarState;
	
	private ProjectManager projectManager;
	private InterfaceManager interfaceManager;
	private UIController uiController;
	private FaceController faceController;

	void Awake() {
		// Get Manager
		GameObject ManagerObject = GameObject.FindWithTag ("Manager");
		// Either object may be missing; the fields then stay null.
		if (ManagerObject != null)
		{
			projectManager = ManagerObject.GetComponent<ProjectManager>();	
			interfaceManager = ManagerObject.GetComponent<InterfaceManager>();	
		}
	
		GameObject UIRootObject = GameObject.FindWithTag("UIRoot");
		if (UIRootObject != null)
		{
			uiController = UIRootObject.GetComponent<UIController>(); 	
		}
				
		// Optional; ModifyBody skips its face-driven bone updates when this is null.
		faceController = gameObject.GetComponent<FaceController>();
		
		// Seeds the four default slots as worn, using the same keys and names LoadDefaultModel
		// adds back, so the first LoadClothes can displace them.
		currentModel.Add(1, "default_shangyi");
		currentModel.Add(2, "default_xiayi");
		currentModel.Add(10, "default_xie");
		currentModel.Add(19, "default_toufa");
		
		ResetPosition();
	}
	// Use this for initialization
	void Start () {
	
		// Idle speed is set before the first ModifyBody samples poses.
		Animation[] anims = gameObject.GetComponentsInChildren<Animation>();
		foreach (Animation _anim in anims)
		{
			_anim["idle"].speed = actionAnimSpeed;
		}
		
		// A null part skips the label step, so the -1 is unused; the call only re-applies the
		// current slider values.
		ModifyBody(null, -1f);
	}
	
	public void ResetPosition()
	{
		// Turns the avatar 180 degrees about Y.
		transform.localRotation = Quaternion.Euler(0, 180, 0);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public AvatarState GetAvatarState()
	{
		return avatarState;	
	}
	
	public void SetAvatarState(AvatarState state)
	{
		avatarState = state;	
	}
	
	/// <summary>
	/// Only downloaded items are checked, so a default item never counts.
	/// </summary>
	public bool hasClothing(int resId)
	{
		foreach (ModelDetailStruct modelInfo in currentModel_Layer.Values)
		{
			if (resId == modelInfo.ResId)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns true when the item in slot Key has to come off for model_1. Each item's ResTypeOther
	/// is a pipe-separated list of slot types it may be worn with; blank entries are skipped, and
	/// int.Parse throws on any other non-number. A downloaded item stays only if both lists name
	/// each other's type. A default stays only if model_1's list names its slot. Example: model_1
	/// of type 1 with "2|10" keeps default slots 2 and 10 but removes default slot 19.
	/// </summary>
	private bool	CanTogether(ModelDetailStruct model_1, int Key)
	{
		// A slot that is not worn has nothing to remove.
		if (!currentModel.ContainsKey(Key))
		{
			return false;
		}
		if (currentModel_Layer.ContainsKey(Key))
		{
			int			totalFlag = 0;
			
			ModelDetailStruct	model_2 = currentModel_Layer[Key];
			
			string[]	splitStringArray_1 = model_1.ResTypeOther.Split('|');
			string[]	splitStringArray_2 = model_2.ResTypeOther.Split('|');
			
			for (int i = 0; i < splitStringArray_1.Length; i++)
			{
				splitStringArray_1[i] = splitStringArray_1[i].Trim();
				if (splitStringArray_1[i] == string.Empty)
					continue;
				if (model_2.ResType == int.Parse(splitStringArray_1[i]))
				{
					totalFlag++;	
					break;
				}
			}
			for (int i = 0; i < splitStringArray_2.Length; i++)
			{
				splitStringArray_2[i] = splitStringArray_2[i].Trim();
				if (splitStringArray_2[i] == string.Empty)
					continue;
				if (model_1.ResType == int.Parse(splitStringArray_2[i]))
				{
					totalFlag++;	
					break;
				}
			}
			
			// Zero or one match means removal; only mutual listing (two matches) keeps both.
			return totalFlag < 2;
		}
		else
		{
			int			totalFlag = 0;
			
			string[]	splitStringArray_1 = model_1.ResTypeOther.Split('|');
			
			for (int i = 0; i < splitStringArray_1.Length; i++)
			{
				splitStringArray_1[i] = splitStringArray_1[i].Trim();
				if (splitStringArray_1[i] == string.Empty)
					continue;
				if (Key == int.Parse(splitStringArray_1[i]))
				{
					totalFlag++;	
					break;
				}
			}
			return totalFlag < 1;
		}
	}

	// Take the model on/off
	public void LoadClothes(ModelDetailStruct modelInfo)
	{
		// Toggles an item. It counts as taking off when its slot is filled and its asset name is
		// worn in any slot. Otherwise it is put on, and every item CanTogether rejects is dropped
		// from all bookkeeping and from projectManager's list.
		deleteModel.Clear();
		// take current model off?
		if (currentModel.ContainsKey(modelInfo.ResType) && currentModel.ContainsValue(modelInfo.ResAssetName))
		{
			// Taking off: bookkeeping is cleared first so LoadDefaultModel sees the slot as free
			// and instantiates its default before the old object is destroyed.
			Debug.Log ("ResAssetName : " + modelInfo.ResAssetName);
			projectManager.currentModelData.dataList.Remove(modelInfo);
			currentModel.Remove(modelInfo.ResType);
			currentModel_Layer.Remove(modelInfo.ResType);
			deleteModel.Add(modelInfo.ResType,  modelInfo.ResAssetName);
			LoadDefaultModel();
			DeleteModel();
			// Re-applies idle and the body shape to the changed set of children.
			gameObject.SendMessage("RefreshAnimations");
		}
		else 
		{
			// Keys are collected and removed afterwards because a Dictionary cannot change while
			// its Keys are enumerated.
			List<int> removeKey = new List<int>();
			foreach(int Key in currentModel.Keys)
			{
				if (CanTogether(modelInfo, Key))
				{
					// The break matters: removing from a List inside its own foreach would throw
					// on the next step.
					foreach (ModelDetailStruct modelDataTemp in projectManager.currentModelData.dataList)
					{
						if (modelDataTemp.ResAssetName == currentModel[Key])
						{
							projectManager.currentModelData.dataList.Remove(modelDataTemp);
							break;
						}
					}
					deleteModel.Add(Key, currentModel[Key]);
					currentModel_Layer.Remove(Key);
					removeKey.Add(Key);
				}
			}
			foreach (int Key in removeKey)
			{
				currentModel.Remove(Key);
			}
			// The new item's own slot survives the loop only when its list names its own type; it
			// is replaced here.
			if (currentModel.ContainsKey(modelInfo.ResType))
			{
				foreach (ModelDetailStruct modelDataTemp in projectManager.currentModelData.dataList)
				{
					if (modelDataTemp.ResAssetName == currentModel[modelInfo.ResType])
					{
						projectManager.currentModelData.dataList.Remove(modelDataTemp);
						break;
					}
				}
				deleteModel.Add(modelInfo.ResType,  currentModel[modelInfo.ResType]);
				currentModel.Remove(modelInfo.ResType);
				currentModel_Layer.Remove(modelInfo.ResType);
			}
			
			// Bookkeeping is updated before the download starts; the old objects stay visible
			// until the coroutine calls DeleteModel.
			currentModel.Add(modelInfo.ResType, modelInfo.ResAssetName);
			currentModel_Layer.Add(modelInfo.ResType, modelInfo);

			projectManager.currentModelData.dataList.Add( modelInfo);
			StartCoroutine(LoadMainGameObject(modelInfo.ResAssetName, modelInfo.ResAsset, modelInfo.ResType,true));
		}
	}
	
	/// <summary>
	/// Restarts idle from time 0 on every child Animation, clears the action flag and re-applies
	/// all sliders, since newly loaded children start unshaped. It is called through SendMessage
	/// after items change.
	/// </summary>
	public void RefreshAnimations()
	{
		Animation[] anims = gameObject.GetComponentsInChildren<Animation>();
		foreach (Animation _anim in anims)
		{
			_anim.Stop();
			_anim["idle"].speed = actionAnimSpeed;
			_anim["idle"].time = 0f;
			_anim.Play("idle");
		}	
		isPlayAction = false;
		ModifyBody(null, -1f);
	}
	
	public void PlayAnimation()
	{
		if (0 == touchAction.Length)
			return;
		// Picks a clip from the real-time clock rather than a random generator. Example: 12345 ms
		// with 3 clips gives 12345 % 3 = 0, the first clip.
		int elapsedMs = (int)(Time.realtimeSinceStartup * 1000);
		int actionIndex = elapsedMs % touchAction.Length;
		string defAnim = touchAction[actionIndex];
		
		Animation[] anims = gameObject.GetComponentsInChildren<Animation>();
		foreach (Animation _anim in anims)
		{
			_anim.Stop();
			_anim[defAnim].speed = actionAnimSpeed;
			_anim[defAnim].time = 0f;
			_anim.Play(defAnim);
		}
		
		isPlayAction = true;
	}
	
	public void PlayAnimation_TakeClothes()
	{
		Animation[] anims = gameObject.GetComponentsInChildren<Animation>();
		foreach (Animation _anim in anims)
		{
			_anim.Stop();
			_anim[takeAction].speed = actionAnimSpeed;
			_anim[takeAction].time = 0f;
			_anim.Play(takeAction);
		}
		
		isPlayAction = true;
	}
	
	/// <summary>
	/// Only sets the stored value of anim-type parts named part; nothing moves until ModifyBody
	/// runs again.
	/// </summary>
	public void ModifyFace(string part, float val)
	{
		for (int i = 0; i < avatarPart.Length; ++i)
		{
			if (avatarPart[i].contrlType == ControlType.anim && avatarPart[i].part == part)
				avatarPart[i].currentSliderValue = val;
		}
	}
	
	public string GetBodyInfo()
	{
		// Joins every slider value with '|' in avatarPart order; for example, 0.5 and 0.25 give
		// "0.5|0.25". With no parts the result is empty.
		string bodyInfoStr = string.Empty;
		for (int i = 0; i < avatarPart.Length; ++ i)
		{
			if (bodyInfoStr.Length == 0)
			{
				bodyInfoStr = avatarPart[i].currentSliderValue.ToString();
			}
			else 
			{
				bodyInfoStr = bodyInfoStr + "|" + avatarPart[i].currentSliderValue.ToString();
			}
		}
		return bodyInfoStr;
	}
	
	public void SetBodyInfo(long bodyID, string strInfo)
	{
		// Reads values back in GetBodyInfo order. Extra values are ignored, missing ones leave
		// later parts unchanged, and float.Parse throws on a non-number. Only parts with a label
		// and a non-colour type take the value; the others keep theirs.
		string[] infoArray = strInfo.Split('|');
			
		for (int i = 0; i < infoArray.Length; ++i)
		{
			if (i >= avatarPart.Length)
				break;
			AvatarPart tempAvatarPart = avatarPart[i];
			float val = float.Parse(infoArray[i]);
			if (tempAvatarPart.labelCurrentValue && tempAvatarPart.contrlType != ControlType.color) {			
				tempAvatarPart.currentSliderValue = val;
				tempAvatarPart.sliderCtrl.value = tempAvatarPart.currentSliderValue;
				// Maps the 0-1 slider onto startValue..endValue and truncates. Example: 150 to 190
				// at 0.5 gives 170, shown as "170cm".
				int currentValue = (int)(tempAvatarPart.startValue + (tempAvatarPart.endValue - tempAvatarPart.startValue) * tempAvatarPart.currentSliderValue);
				if (tempAvatarPart.valueUnit == "Cup") {
					string[] cupString = new string[7] {"A", "B", "C", "D", "E", "F", "G"};
					// Cup values 0-6 map to letters; 7 or more falls back to "A".
					if (currentValue >= cupString.Length) {
						currentValue = 0;
					}
					tempAvatarPart.labelCurrentValue.text = cupString[currentValue];
				} else {
					tempAvatarPart.labelCurrentValue.text = currentValue.ToString() + tempAvatarPart.valueUnit;
				}
			}
		}
		// Leaves the modified flag clear after applying stored values, then re-shapes the body.
		bodyInfoId = bodyID;
		isBodyInfoModified = false;
		ModifyBody(null, -1f);
	}
	
	/// <summary>
	/// Returns the same subset of parts as SetBodyInfo to their default slider values and forgets
	/// the body id.
	/// </summary>
	public void InitBodyInfo()
	{
		foreach (AvatarPart tempAvatarPart in avatarPart)
		{
			if (tempAvatarPart.labelCurrentValue && tempAvatarPart.contrlType != ControlType.color) {			
				tempAvatarPart.currentSliderValue = tempAvatarPart.defualtSliderValue;
				tempAvatarPart.sliderCtrl.value = tempAvatarPart.currentSliderValue;
				int currentValue = (int)(tempAvatarPart.startValue + (tempAvatarPart.endValue - tempAvatarPart.startValue) * tempAvatarPart.currentSliderValue);
				if (tempAvatarPart.valueUnit == "Cup") {
					string[] cupString = new string[7] {"A", "B", "C", "D", "E", "F", "G"};
					if (currentValue >= cupString.Length) {
						currentValue = 0;
					}
					tempAvatarPart.labelCurrentValue.text = cupString[currentValue];
				} else {
					tempAvatarPart.labelCurrentValue.text = currentValue.ToString() + tempAvatarPart.valueUnit;
				}
			}
		}
		bodyInfoId = -1;
		isBodyInfoModified = false;
		ModifyBody(null, -1f);
	}
	
	/// <summary>
	/// Applies every slider to every child that has an Animation. With a part, it first stores val
	/// and refreshes that part's label; with null it only re-applies stored values. Order: reset to
	/// idle, then anim parts, bone parts, and finally colour parts.
	/// </summary>
	public void ModifyBody(AvatarPart partCtrlInst, float val)
	{
		Animation[] anims = gameObject.GetComponentsInChildren<Animation>();
		
		if (isPlayAction)
		{
			foreach (Animation _anim in anims)
			{
				_anim.Stop();
				_anim["idle"].speed = actionAnimSpeed;
				_anim["idle"].time = 0f;
				_anim.Play("idle");
			}
		}
		
		if (partCtrlInst) {
			partCtrlInst.currentSliderValue = val;
			if (partCtrlInst.labelCurrentValue && partCtrlInst.contrlType != ControlType.color) {
				// Cup example: start 0, end 6 and val 0.5 give 3, shown as "D".
				int currentValue = (int)(partCtrlInst.startValue + (partCtrlInst.endValue - partCtrlInst.startValue) * val);
				if (partCtrlInst.valueUnit == "Cup") {
					string[] cupString = new string[7] {"A", "B", "C", "D", "E", "F", "G"};
					if (currentValue >= cupString.Length) {
						currentValue = 0;
					}
					partCtrlInst.labelCurrentValue.text = cupString[currentValue];
				} else {
					partCtrlInst.labelCurrentValue.text = currentValue.ToString() + partCtrlInst.valueUnit;
				}
				isBodyInfoModified = true;
			}
		}
		
		foreach (Animation _anim in anims)
		{
			GameObject mainObject = _anim.gameObject;
			
			for (int i = 0; i < avatarPart.Length; ++i)
			{
				if (avatarPart[i].contrlType == ControlType.anim) {
					string partName = avatarPart[i].part;
					
					if (_anim[partName])
					{
						// Layer index + 2 keeps each part on its own layer; additive blending at
						// full weight lets all parts stack on the pose.
						_anim[partName].layer = i + 2;
						_anim[partName].weight = 1.0f;
						_anim[partName].blendMode = AnimationBlendMode.Additive;
						
						AnimationClip partClip = _anim.GetClip(partName);
						// Poses the child at the slider's fraction of the clip; for example, 0.25
						// of a 2 s clip samples 0.5 s.
						partClip.SampleAnimation(mainObject, (partClip.length * avatarPart[i].currentSliderValue));
						_anim.Sample();
					}
				} else if (avatarPart[i].contrlType == ControlType.bone) {
					// markup bones take FaceController offsets by position: bone j gets
					// samplePointInfo[j], so the two lists must line up and samplePointInfo needs
					// at least as many entries.
					if (avatarPart[i].part.Equals("markup")) {
						for (int j = 0; j < avatarPart[i].boneCtrl.Count; ++j) {
							Transform markupTranform = mainObject.transform.Find(avatarPart[i].boneCtrl[j].bonePath);
							if (markupTranform != null && faceController != null) {
								markupTranform.localPosition = faceController.samplePointInfo[j].currOffset;
							}
						}
						continue;
					}
					
					// nose_3 refreshes the base of its first bone from face point 35 and of the
					// rest from point 43, then applies the usual slider delta below.
					if (avatarPart[i].part.Equals("nose_3")) {
						for (int j = 0; j < avatarPart[i].boneCtrl.Count; ++j) {
							BoneCtrlData ctrlData = avatarPart[i].boneCtrl[j];
							if (faceController != null) {
								if (j == 0) {
									ctrlData.baseValue = faceController.samplePointInfo[35].currOffset;
								} else {
									ctrlData.baseValue = faceController.samplePointInfo[43].currOffset;
								}
								avatarPart[i].boneCtrl[j] = ctrlData;
							}
						}	
					}
					foreach (BoneCtrlData boneCtrlData in avatarPart[i].boneCtrl)
					{
						Vector3 tempBaseValue = boneCtrlData.baseValue;
						// Below 0.5 delta1 applies, otherwise delta2, scaled by (v - 0.5) * 2. So
						// v = 0 gives base - delta1, 0.5 gives base, and 1 gives base + delta2;
						// 0.75 with delta2.y of 0.1 adds 0.05 to y.
						Vector3 delta = avatarPart[i].currentSliderValue < 0.5 ? boneCtrlData.delta1 : boneCtrlData.delta2;
						Transform ctrlTranform = mainObject.transform.Find(boneCtrlData.bonePath);
						tempBaseValue.x += delta.x * (avatarPart[i].currentSliderValue - 0.5f) * 2;
						tempBaseValue.y += delta.y * (avatarPart[i].currentSliderValue - 0.5f) * 2;
						tempBaseValue.z += delta.z * (avatarPart[i].currentSliderValue - 0.5f) * 2;
						// Bones not found under the child are skipped.
						if (ctrlTranform != null) {
							if (boneCtrlData.modifyMethod == ModifyMethod.position) {
								ctrlTranform.localPosition = tempBaseValue;	
							} else {
								ctrlTranform.localScale = tempBaseValue;	
							}
						}
					}
					// Moves the whole avatar vertically: a slider of 0 gives -0.012, 1 gives
					// +0.012.
					if (avatarPart[i].part.Equals("leg_3")) {
						Vector3	heightScale = transform.localPosition;
						heightScale.y = (avatarPart[i].currentSliderValue - 0.5f) * 0.024f;
						
						transform.localPosition = heightScale;
					}
				}
			}
		}	
	
		// Collected once; the colour pass looks here for the child tagged with type 19.
		ObjectValue[] newObjectValue = gameObject.GetComponentsInChildren<ObjectValue>();
		for (int i = 0; i < avatarPart.Length; i++) {
			if (avatarPart[i].contrlType == ControlType.color) {
				Color colorInstance = Color.black;
				// Blends between neighbouring colour stops only when there are two or more. With
				// fewer, the colour stays black and the label is left unchanged.
				if (avatarPart[i].colorValue.Length > 1)
				{
					// 根据bar 的颜色变化，计算不同颜色的值
					float colorUnit = 1.0f / (avatarPart[i].colorValue.Length - 1);
					// Example with 3 stops: colorUnit is 0.5, and v = 0.7 gives unit 1 and
					// localUnit 0.4, so the colour is 40% of the way from stop 1 to stop 2,
					// labelled with stop 1's name. v = 1.0 gives unit 2, the last stop exactly.
					int currentUnit = (int)(avatarPart[i].currentSliderValue / colorUnit);
					if (currentUnit == avatarPart[i].colorValue.Length - 1) {
						colorInstance = avatarPart[i].colorValue[currentUnit].color;
						avatarPart[i].labelCurrentValue.text = avatarPart[i].colorValue[currentUnit].name;
					}
					else {
						float localUnit = (avatarPart[i].currentSliderValue - currentUnit * colorUnit) / (colorUnit);
						colorInstance.r = avatarPart[i].colorValue[currentUnit].color.r + (avatarPart[i].colorValue[currentUnit + 1].color.r - avatarPart[i].colorValue[currentUnit].color.r) * localUnit;
						colorInstance.g = avatarPart[i].colorValue[currentUnit].color.g + (avatarPart[i].colorValue[currentUnit + 1].color.g - avatarPart[i].colorValue[currentUnit].color.g) * localUnit;
						colorInstance.b = avatarPart[i].colorValue[currentUnit].color.b + (avatarPart[i].colorValue[currentUnit + 1].color.b - avatarPart[i].colorValue[currentUnit].color.b) * localUnit;
						avatarPart[i].labelCurrentValue.text = localUnit < 0.5f ? avatarPart[i].colorValue[currentUnit].name : avatarPart[i].colorValue[currentUnit + 1].name;
					}
				}
				
				foreach (ObjectValue nv in newObjectValue) {
					// The colour goes only to the first child tagged with type 19. Within it, only
					// materials whose shader name contains "Transparent/Diffuse" are tinted.
					if (nv.intValue == 19) {
						SkinnedMeshRenderer instanceMeshRender = nv.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
						if (instanceMeshRender) {
							for (int j = 0; j < instanceMeshRender.materials.Length; j++) {
								if (instanceMeshRender.materials[j].shader.name.IndexOf("Transparent/Diffuse") >= 0) {
									instanceMeshRender.materials[j].color = colorInstance;
								}
							}
						}
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Downloads an item bundle, instantiates its main asset under the avatar and finishes the swap
	/// begun by LoadClothes. The waiting indicator is shown for the whole load. With cached true
	/// the bundle comes from Unity's cache under version 5; otherwise it is fetched fresh.
	/// </summary>
	IEnumerator LoadMainGameObject(string assetName, string path, int resType, bool cached) {
		WWW bundle;
		uiController.DisplayWaitingObject();
		if (cached == true){
			
			bundle = WWW.LoadFromCacheOrDownload(path, 5);	
		}
		else {
			bundle = new WWW(path);
		}
		yield return bundle;
		
		// A failed download wears nothing: what it replaced goes, and defaults fill the free slots.
		if (bundle.error != null) {
			DeleteModel();
			DeleteModelByStructure(currentModel_Layer[resType]);
			uiController.HideWaitingObject();
			yield break;
		}
		
		// Placed at the avatar's origin with its rotation and unit scale, as the default prefabs
		// are.
		GameObject newObj = GameObject.Instantiate(bundle.assetBundle.mainAsset) as GameObject;
		newObj.transform.parent = transform;
		newObj.transform.rotation = transform.rotation;
		newObj.transform.localScale = Vector3.one;
		newObj.transform.localPosition = Vector3.zero;

		// Yields one frame before tagging the object.
		yield return newObj;
		
		if (bundle.isDone)
		{
			// Tagging the child with asset name and slot type lets DeleteModel,
			// DeleteModelByStructure and ModifyBody's colour pass find it later.
			ObjectValue modelInstance = newObj.GetComponent<ObjectValue>();
			if (modelInstance != null) {
				modelInstance.stringValue = assetName;
				modelInstance.intValue = resType;
			}
			
			// Defaults are added before the replaced objects are destroyed.
			LoadDefaultModel();
			DeleteModel();
		}
		
		gameObject.SendMessage("RefreshAnimations");
		
		// Unload(false) frees the bundle but keeps the instantiated object.
		bundle.assetBundle.Unload(false);
		
		uiController.HideWaitingObject();
		// Runs after RefreshAnimations, so isPlayAction ends true.
		PlayAnimation_TakeClothes();
	
		interfaceManager.RequestAPI_ModelMission(projectManager.session, 5);
	}
		
	/// <summary>
	/// Folds one worn slot aKey into the flag for default slot tKey. The flag stays true once set;
	/// it becomes true if aKey is that slot, or if aKey holds a downloaded item whose list does not
	/// name tKey. A default in another slot never covers tKey.
	/// </summary>
	private bool	CheckDefaultModel(int aKey, int tKey, bool	isAlready)
	{
		if (isAlready || aKey == tKey)
			return true;
		
		if (currentModel_Layer.ContainsKey( aKey) )
		{
			ModelDetailStruct	model = currentModel_Layer[aKey];
			string[]	splitStringArray_2 = model.ResTypeOther.Split('|');
			
			bool tempsIsTrue = true;
			
			for (int i = 0; i < splitStringArray_2.Length; i++)
			{
				splitStringArray_2[i] = splitStringArray_2[i].Trim();
				if (splitStringArray_2[i] == string.Empty)
					continue;
				if (tKey == int.Parse(splitStringArray_2[i]))
				{
					tempsIsTrue = false;
					break;
				}
			}
			return tempsIsTrue;
		}
		return false;
	}
	
	private void LoadDefaultModel() 
	{
		bool	isShangYi = false;
		bool	isXiaYi = false;
		bool	isHead = false;
		bool	isXie = false;
		// A true flag means the slot is covered; each false one gets its default recorded and
		// instantiated.
		foreach(int Key in currentModel.Keys)
		{
			isShangYi = CheckDefaultModel(Key, 1, isShangYi);
			isXiaYi = CheckDefaultModel(Key, 2, isXiaYi);
			isXie = CheckDefaultModel(Key, 10, isXie);
			isHead = CheckDefaultModel(Key, 19, isHead);
		}
		
		if (!isShangYi)
		{
			// Add would throw on an existing key, but a worn key always sets its own flag, so only
			// free slots reach here.
			currentModel.Add(1, "default_shangyi");
			GameObject obj = GameObject.Instantiate(defaultInfo.shangyi) as GameObject;
			obj.transform.parent = transform;
			obj.transform.rotation = transform.rotation;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
		}	
		if (!isXiaYi)
		{
			currentModel.Add(2, "default_xiayi");
			GameObject obj = GameObject.Instantiate(defaultInfo.xiayi) as GameObject;
			obj.transform.parent = transform;
			obj.transform.rotation = transform.rotation;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
		}
		if (!isHead)
		{
			currentModel.Add( 19, "default_toufa");
			GameObject obj = GameObject.Instantiate(defaultInfo.toufa) as GameObject;
			obj.transform.parent = transform;
			obj.transform.rotation = transform.rotation;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
		}
		if (!isXie)
		{
			currentModel.Add(10, "default_xie");
			GameObject obj = GameObject.Instantiate(defaultInfo.xie) as GameObject;
			obj.transform.parent = transform;
			obj.transform.rotation = transform.rotation;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
		}
		
	}
	
	/// <summary>
	/// Destroys every child whose ObjectValue names an asset in deleteModel, whatever its slot;
	/// Destroy takes effect at the end of the frame.
	/// </summary>
	private void DeleteModel() 
	{
		ObjectValue[] objectValueArray = gameObject.GetComponentsInChildren<ObjectValue>();
		foreach (ObjectValue ov in objectValueArray)
		{
			if (deleteModel.ContainsValue(ov.stringValue))
				Destroy(ov.gameObject);
		}
		
	}
	
	/// <summary>
	/// Removes a downloaded item at once: destroys the children carrying its asset name, drops it
	/// from all bookkeeping and refills free slots with defaults.
	/// </summary>
	public void DeleteModelByStructure(ModelDetailStruct modelInfo)
	{
		ObjectValue[] objectValueArray = gameObject.GetComponentsInChildren<ObjectValue>();
		foreach (ObjectValue ov in objectValueArray)
		{
			if (ov.stringValue == modelInfo.ResAssetName)
				Destroy(ov.gameObject);
		}

		projectManager.currentModelData.dataList.Remove(modelInfo);
		currentModel.Remove(modelInfo.ResType);
		currentModel_Layer.Remove(modelInfo.ResType);
		
		LoadDefaultModel();
	}
}

/// <summary>
/// One slider-driven control. contrlType selects how ModifyBody uses it: an additive clip named
/// part, bone transforms from boneCtrl, or a colour blend over colorValue. Labels map the 0-1
/// slider onto startValue..endValue in valueUnit.
/// </summary>
public class AvatarPart : MonoBehaviour {
	
	public string part = "up_1";
	public string partDesc = string.Empty;
	public List<BoneCtrlData> boneCtrl = new List<BoneCtrlData> ();
	public ControlType contrlType;

	public UISlider sliderCtrl;
	public float currentSliderValue;
	public float defualtSliderValue = 0.5f;
	public UILabel labelCurrentValue;
	public int startValue = 0;
	public int endValue = 1;
	public string valueUnit = "cm";
	public ColorData[] colorValue;

	// Use this for initialization
	void Awake () {
		// Starts at the default value and pushes it to the slider when one is assigned.
		currentSliderValue = defualtSliderValue;
		if (sliderCtrl != null) {
			sliderCtrl.value = defualtSliderValue;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
}
