/*
 * Builds the avatar's made-up face and eye textures by downloading one overlay image per makeup
 * category and alpha-blending them onto a base texture. Each call to ProcessMarkupOnFace starts a
 * numbered round. It counts the overlay downloads it starts, and each LoadResourceImage coroutine
 * counts itself in when its download ends. The last one to arrive starts processMarkup, which
 * composites the face and then starts processEyeMarkup for the eye. markupInfo keeps a preview
 * value (tmpval) and a committed value (currval) per category; ApplyMarkupOnFace commits the
 * preview, while BackMarkupOnFace restores it and recomposites.
 */
using UnityEngine;
using System.Collections;

public class MarkupGroupManager : MonoBehaviour
{
	/// <summary>
	/// Indices into markupInfo. The same index also selects the matching panel in
	/// MarkupGroupUIController.markupPannels, because ChangeMarkupState uses one index for both.
	/// </summary>
	private const int MARKUP_FENDI 		= 01;
	private const int MARKUP_CHUNCAI 	= 02;
	private const int MARKUP_SAIHONG 	= 03;
	private const int MARKUP_MEIMAO 	= 05;
	private const int MARKUP_YANXIAN 	= 06;
	private const int MARKUP_JIEMAO 	= 07; 
	private const int MARKUP_MEITONG 	= 08;
	private const int MARKUP_YANYING 	= 09;
	private const int MARKUP_YANPI 		= 10;   //眼皮
	
	/// <summary>
	/// One entry per category, indexed by the constants above, so the array must be longer than the
	/// largest of them. Each entry supplies prename, deltaX and deltaY, holds the preview and
	/// committed choices (0 or less means no overlay) and owns the downloaded overlay texture.
	/// </summary>
	public MarkupInfo[] markupInfo;
	
	public GameObject faceObject;		//FaceObject
	public GameObject eyelashObject;	//睫毛baseObject
	public GameObject eyeObject;		//眼睛baseObject
	
	public MarkupGroupUIController markupGroupUIController;
	
	private UIController uiController;
	private AvatarController avatarController;
	private FaceController faceController;
	private InterfaceManager interfaceManager;
	private int requestResCount;
	private int recivedResCount;
	/// <summary>
	/// Incremented at the start of every round; LoadResourceImage compares it with the value it
	/// captured to tell whether its result is stale.
	/// </summary>
	private int markupRound;
	
	private string defaultFaceTexture = string.Empty;
	private string defaultMeimaoTexture = string.Empty;
	private string defaultEyeTexture = string.Empty;
	/// <summary>
	/// Paths of the textures made from the user's photo; while one is empty, the bundled default
	/// above is used in its place.
	/// </summary>
	private string currentFaceTexture = string.Empty;
	private string currentMeimaoTexture = string.Empty;
	private string currentEyeTexture = string.Empty;
	
	void Awake () {
		//Find other component..
		GameObject uirootObject = GameObject.FindWithTag(Tags.tagUIRoot);
		if( uirootObject != null ) {
			uiController = uirootObject.GetComponent<UIController>();
		}
		
		GameObject avatarObject = GameObject.FindWithTag(Tags.tagAvatar);
		if( avatarObject != null ) {
			avatarController = avatarObject.GetComponent<AvatarController>();
			faceController = avatarObject.GetComponent<FaceController>();						
		}
		
		GameObject managerObject = GameObject.FindWithTag(Tags.tagManager);
		if( managerObject != null ) {
			interfaceManager = managerObject.GetComponent<InterfaceManager>();
		}
		
		// Bundled default textures are read from inside the application package through the
		// jar:file scheme, which WWW can load on Android.
		defaultFaceTexture = "jar:file://" + Application.dataPath + "!/assets/face.png";
		defaultMeimaoTexture = "jar:file://" + Application.dataPath + "!/assets/meimao.png";
		defaultEyeTexture = "jar:file://" + Application.dataPath + "!/assets/eye.png";
	}

	void Update () {
		
	}
	
	//处理点击保存按钮后回来的数据
	public void ResponseFaceInfo(string facepath, string eyebrowpath, string eyepath, string json) 
	{
		// Textures made from the user's photo lie in persistentDataPath; an empty path keeps the one in use.
		if (facepath != string.Empty) currentFaceTexture = "file://" + Application.persistentDataPath + "/" + facepath;
		if (eyebrowpath != string.Empty) currentMeimaoTexture = "file://" + Application.persistentDataPath + "/" + eyebrowpath;
		if (eyepath != string.Empty) currentEyeTexture = "file://" + Application.persistentDataPath + "/" + eyepath;
		//若是新建项目,先取消睫毛的显示.
		eyelashObject.SetActive(false);
		faceController.SetFaceInfo(json);
		avatarController.ModifyBody(null, -1.0f);
		avatarController.ResetPosition();
		
		markupGroupUIController.InitMarkupControls();
		markupGroupUIController.PlayTween_GroupMarkup();
		
		// catIdx -1 composites from the present preview values without changing any selection.
		ProcessMarkupOnFace(-1, 0);
	}
	
	public void ApplyMarkupOnFace()
	{
		// Commits the previewed choices; the face already shows them, so no recomposite is needed.
		for( int i = 0; i < markupInfo.Length; i ++ ) {
			markupInfo[i].currval = markupInfo[i].tmpval;
		}
	}
	
	public void BackMarkupOnFace()
	{
		// Discards the previewed choices, then recomposites so the face matches the committed ones
		// again.
		for( int i = 0; i < markupInfo.Length; i ++ ) {
			markupInfo[i].tmpval = markupInfo[i].currval;
		}
		
		ProcessMarkupOnFace(-1, 0);
	}
	
	/////////////////////////////////
	//处理妆容操作.
	
	public void ProcessMarkupOnFace(int catIdx, int subIdx)
	{
		// A negative catIdx skips the selection update and only recomposites.
		if( catIdx >= 0 ) {
			markupInfo[catIdx].tmpval = subIdx;
			//选择标志增效果
			markupGroupUIController.ChangeMarkupState(catIdx);
		}
		
		string workaddr = "http://" + interfaceManager.webIP + "/data/markup/";
		string markupitem = string.Empty;

		// The counters are reset on every call, which starts a new round. Requests still in flight
		// from an earlier round are dropped when they finish, so they cannot set off the composite.
		requestResCount = 0;
		recivedResCount = 0;
		markupRound ++;
		
		int[] markups = { 
			MARKUP_FENDI, MARKUP_CHUNCAI, MARKUP_SAIHONG, MARKUP_MEIMAO, MARKUP_YANXIAN, 
				MARKUP_JIEMAO, MARKUP_MEITONG, MARKUP_YANYING, MARKUP_YANPI };
		
		// Downloads start in this array's order, but the blending order is fixed separately in
		// processMarkup.
		foreach( int index in markups ) {
			// A positive preview value downloads that numbered overlay from the server.
			if( markupInfo[index].tmpval > 0 ) {
				requestResCount ++;
				
				// For example, tmpval 3 requests prename_3.png from the markup folder.
				markupitem = markupInfo[index].prename + "_" + markupInfo[index].tmpval + ".png";
				//从服务器加载资源.
				StartCoroutine(LoadResourceImage(index, workaddr + markupitem, false));
			}
			else {
				switch (index) {
				// MARKUP_MEIMAO never goes without a texture: with no choice it reloads the user's
				// own image or the bundled default, so it is always blended in and always counted
				// as a request.
				case MARKUP_MEIMAO :
					//默认睫毛
					requestResCount ++;
					markupitem = currentMeimaoTexture == string.Empty ? defaultMeimaoTexture : currentMeimaoTexture;
					//从默认路径加载原图资源.
					StartCoroutine(LoadResourceImage(index, markupitem, false));
					break;
				
				default:
					// Other categories with no choice free their overlay and clear the reference,
					// which makes processSubMarkup skip them.
					Destroy(markupInfo[index].texture);
					markupInfo[index].texture = null;
					break;
				}
			}
		}
		
		if( requestResCount == 0 ) {
			StartCoroutine(processMarkup());			
		}
	}
	
	/// <summary>
	/// Downloads one overlay into markupInfo[catindex]. The round is captured before yielding, and
	/// the completion checks run in a later frame, after ProcessMarkupOnFace has finished counting
	/// the requests of its round.
	/// </summary>
	public IEnumerator LoadResourceImage(int catindex, string imageAddr, bool isWaiting) 
	{
		if( isWaiting ) {
			uiController.DisplayWaitingObject();
		}
		
		int round = markupRound;
		WWW www = new WWW(imageAddr);
		yield return www;
		if( round != markupRound ) {
			yield break;
		}
				
		if( www.isDone ) {
			// A failed download still counts as received, so the round can finish; the category
			// keeps its previous texture.
			if( www.error == null ) {
				// The old overlay is destroyed before it is replaced, so each category holds at
				// most one texture.
				Destroy(markupInfo[catindex].texture);
				markupInfo[catindex].texture = www.texture;
			}
			
			recivedResCount ++;
		}
		
		// The counters reset only after the composite has been started.
		if( recivedResCount >= requestResCount ) {
			// With three requests, the first two arrivals leave recivedResCount at 1 and 2; only
			// the third passes the test and starts the composite.
			StartCoroutine(processMarkup());			
			recivedResCount = 0;
			requestResCount = 0;
		}				
		yield break;	
	}
	
	/// <summary>
	/// Each round starts from the base face texture (the user's or the bundled default), not from
	/// the last composite, so overlays from earlier rounds do not pile up.
	/// </summary>
	private IEnumerator processMarkup()
	{
		//一轮妆容处理开始
		//原图加载（若已经套过的妆则是套后的图,若是初次套则是原图）
		//开始合成
		string filePath = currentFaceTexture == string.Empty ? defaultFaceTexture : currentFaceTexture;
		
		WWW www = new WWW(filePath);
		yield return www;
		
		if( www.isDone ) {
			
			//load
			Texture2D mainTexture = www.texture;
			//获得原图mainTexute的像素
			Color32[] pixels = mainTexture.GetPixels32();
			//获得mainTexture的宽高
			int facewidth = mainTexture.width;
			int faceheight = mainTexture.height;
			
			//合成底妆 
			processSubMarkup(MARKUP_FENDI, ref pixels, facewidth, faceheight);		
			//合成唇彩 
			processSubMarkup(MARKUP_CHUNCAI, ref pixels, facewidth, faceheight);			
			//合成腮红 
			processSubMarkup(MARKUP_SAIHONG, ref pixels, facewidth, faceheight);									
			//合成眼皮 
			processSubMarkup(MARKUP_YANPI, ref pixels, facewidth, faceheight);						
			//合成眉毛
			processSubMarkup(MARKUP_MEIMAO, ref pixels, facewidth, faceheight);			
			//合成眼线 
			processSubMarkup(MARKUP_YANXIAN, ref pixels, facewidth, faceheight);						
			//合成睫毛底形 
			processSubMarkup(MARKUP_JIEMAO, ref pixels, facewidth, faceheight);						
			//合成瞳影 
			processSubMarkup(MARKUP_YANYING, ref pixels, facewidth, faceheight);
		
			//合成瞳孔 
			StartCoroutine(this.processEyeMarkup());
			//瞳孔的原图一定要写没有颜色的图片
		  
			//合成后的Mark设置
			Destroy(mainTexture);
			mainTexture = new Texture2D(facewidth, faceheight);
			// The name marks the texture as this component's composite, so on the next round the
			// material loop below can tell it apart and destroy it.
			mainTexture.name = this.name;
			mainTexture.SetPixels32(pixels);			
			mainTexture.Apply();			
					
			//Mark合成后 替换Face上的texture
			SkinnedMeshRenderer render = faceObject.GetComponent<SkinnedMeshRenderer>();
			if( render ) {
				for( int i = 0; i < render.materials.Length; i ++ ) {
					// Only materials whose name contains mod_face_c5 receive the composite.
					if( render.materials[i].name.IndexOf("mod_face_c5") >= 0 ) {
						// The composite it replaces is freed; the scene's own texture stays.
						if( render.materials[i].mainTexture != null && render.materials[i].mainTexture.name == this.name ) {
							Destroy(render.materials[i].mainTexture);
						}
					   	 	render.materials[i].mainTexture = mainTexture;
					}
				}
			}	
			// - 合成后的Mark设置 - 
			
			uiController.HideWaitingObject(); 
			uiController.projectManager.CheckTishi("tishi_hua");
		}
				
		yield break;
	}
	
	/// <summary>
	/// Alpha-blends one category's overlay into pixels in place, with the overlay's lower-left
	/// corner at (deltaX, deltaY). GetPixels32 arrays are row-major from the bottom row, so y
	/// counts upward and the index is y * width + x. The loops stop at the face's right and top
	/// edges, and overlay parts beyond them are dropped.
	/// </summary>
	private void processSubMarkup(int catIndex, ref Color32[] pixels, int facewidth, int faceheight)
	{
		//不需要进行妆容时 
		if( markupInfo[catIndex].texture == null ) {
			return;
		}
		
		//需要进行妆容时 
		Texture2D texture = markupInfo[catIndex].texture;
		Color32[] markPixels = texture.GetPixels32();
		//mark图片的起点位置 = Xgap,Ygap
		int markerX = markupInfo[catIndex].deltaX;
		int markery = markupInfo[catIndex].deltaY;
		
		//扫描处理所有Pixels 
		for (int y = markery; (y < faceheight) && (y < (markery + texture.height)); y ++) {
			for (int x = markerX; (x < facewidth) && (x < (markerX + texture.width)); x ++) {
				Color32 oriPixel = pixels[y * facewidth + x];
				Color32 markPixel = markPixels[(y - markery) * texture.width + (x - markerX)];
				
				//如果mark图片的该颜色的透明度大于0时分别处理Red Green Blue 
				if (markPixel.a > 0) {
					// Alpha is divided by 256, so an opaque pixel (255) gives about 0.996. For
					// example, a = 128 gives 0.5, and a base r of 200 under an overlay r of 100
					// becomes 200*0.5 + 100*0.5 = 150; the byte cast truncates any fraction.
					float alpha = markPixel.a / 256.0f;
					oriPixel.r = (byte)(oriPixel.r * (1.0f - alpha) + markPixel.r * (alpha));
					oriPixel.g = (byte)(oriPixel.g * (1.0f - alpha) + markPixel.g * (alpha));
					oriPixel.b = (byte)(oriPixel.b * (1.0f - alpha) + markPixel.b * (alpha));
				}
				
				//加载到Pixels数组中 
				pixels[y * facewidth + x] = oriPixel;
			}
		}
	}
	
	/// <summary>
	/// Follows the same steps as processMarkup, but for the eye. Only the MARKUP_MEITONG overlay is
	/// blended, onto the user's or the default eye texture, and the result goes to materials named
	/// mod_eye_c_4. It starts only after every load of the round has finished.
	/// </summary>
	private IEnumerator processEyeMarkup()
	{
		string filePath = currentEyeTexture == string.Empty ? defaultEyeTexture : currentEyeTexture;

		WWW www = new WWW(filePath);
		yield return www;
		
		if( www.isDone ) {
			//load
			Texture2D mainTexture = www.texture;
			//获得原图mainTexute的像素
			Color32[] pixels = mainTexture.GetPixels32();
			//获得mainTexture的宽高
			int facewidth = mainTexture.width;
			int faceheight = mainTexture.height;
			
			//合成瞳孔 
			processSubMarkup(MARKUP_MEITONG, ref pixels, facewidth, faceheight);
			
			//合成后的Mark设置
			Destroy(mainTexture);
			mainTexture = new Texture2D(facewidth, faceheight);
			mainTexture.name = this.name;
			mainTexture.SetPixels32(pixels);			
			mainTexture.Apply();			
					
			//Mark合成后 替换Eye上的texture
			SkinnedMeshRenderer render = eyeObject.GetComponent<SkinnedMeshRenderer>();
			if( render ) {
				for( int i = 0; i < render.materials.Length; i ++ ) {
					if( render.materials[i].name.IndexOf("mod_eye_c_4") >= 0 ) {
						// The composite it replaces is freed; the scene's own texture stays.
						if( render.materials[i].mainTexture != null && render.materials[i].mainTexture.name == this.name ) {
							Destroy(render.materials[i].mainTexture);
						}
					   	 	render.materials[i].mainTexture = mainTexture;
					}
				}
			}	
			// - 合成后的Mark设置 - 
		}		
	}
	// - 处理妆容操作. -
	
	private IEnumerator processFaceImage(string filename)
	{
		//path of the saved face image
		string filePath = "file://" + Application.persistentDataPath + "/" + filename;
		//starts to load the image
		WWW www = new WWW(filePath);
        
		//wait for the load to finish
		yield return www;
		//assign the loaded image to the renderer.materials.mainTexture property
		if (www.isDone) {
			//load
			Texture2D mainTexture = www.texture;
			// Unlike processMarkup, this puts the saved image from persistentDataPath on the face
			// materials unchanged, without blending or renaming it.
			SkinnedMeshRenderer render = faceObject.GetComponent<SkinnedMeshRenderer>();
			if( render ) {
				for( int i = 0; i < render.materials.Length; i ++ ) {
					if( render.materials[i].name.IndexOf("mod_face_c5") >= 0 ) {
					   	 	render.materials[i].mainTexture = mainTexture;
					}
				}
			}	
		}
	}
}
