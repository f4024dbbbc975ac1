/*
 * Fits the avatar face to landmark points read from JSON. SetFaceInfo reads named points, scales
 * them by the ratio of the model's nose width to the real one, and sets each samplePointInfo
 * offset that AvatarController.ModifyBody later copies onto bones. It also normalizes the chin and
 * contour points and passes the value of the closest preset in sampleFaceInfo to ModifyFace as the
 * "face" slider. Presets are normalized in place once in Awake, so both sides are compared in the
 * same frame.
 */
using UnityEngine;
using SimpleJSON;

public class FaceController : MonoBehaviour {
	
	public SamplePointInfo[] samplePointInfo;
	public SampleFaceInfo[] sampleFaceInfo;
	public Vector2 sampleNoseTip;	
	public float stepAlpha;
	public RealFaceInfo realFaceInfo;
	
	private AvatarController avatarControler;
	/// <summary>
	/// Ensures the presets are normalized only once.
	/// </summary>
	private bool isInitialized = false;
	private Vector2[] faceInfo;
	
	/// <summary>
	/// Points per contour; presets with fewer are logged and left out.
	/// </summary>
	private int  sampleCount = 10;
	/// <summary>
	/// Target length and angle of the last contour point after normalization.
	/// </summary>
	private float lineLengh0 = 100;
	private float lineAngle0 = 0.7853982f; // 45度
	
	void Awake ()
	{
		avatarControler = gameObject.GetComponent<AvatarController>();
		
		InitSamplesData();
	}
	// Use this for initialization
	void InitSamplesData () {	
		if (isInitialized)
			return;
		isInitialized = true;
		
		for (int i = 0; i < sampleFaceInfo.Length; i++)
		{	
			if (sampleFaceInfo[i].samples.Length < sampleCount)
			{
				Debug.Log("Sample (" + sampleFaceInfo[i].sampleDesc + ") count error");	
			}
			else 
			{
				calculateFaceInfomation(ref sampleFaceInfo[i].samples);
			}
		}
		for (int i = 0; i < samplePointInfo.Length; i++)
		{
			// Every point starts at its default offset until SetFaceInfo runs.
			samplePointInfo[i].currOffset.x = samplePointInfo[i].defaultOffset.x;
			samplePointInfo[i].currOffset.y = samplePointInfo[i].defaultOffset.y;
			samplePointInfo[i].currOffset.z = samplePointInfo[i].defaultOffset.z;
		}
		
		
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	
	public void SetFaceInfo(string json)
	{
		// An empty string skips parsing and reuses realFaceInfo as it stands.
		if (json != string.Empty) {
			
			JSONClass jsonFace;
			
			JSONNode js = JSON.Parse(json);
			jsonFace = js["contour_chin"].AsObject;
			realFaceInfo.contour_chin.x = jsonFace["x"].AsFloat;
			realFaceInfo.contour_chin.y = jsonFace["y"].AsFloat;
			jsonFace = js["contour_left1"].AsObject;
			realFaceInfo.contour_left1.x = jsonFace["x"].AsFloat;
			realFaceInfo.contour_left1.y = jsonFace["y"].AsFloat;
			jsonFace = js["contour_right1"].AsObject;
			realFaceInfo.contour_right1.x = jsonFace["x"].AsFloat;
			realFaceInfo.contour_right1.y = jsonFace["y"].AsFloat;
			jsonFace = js["contour_right2"].AsObject;
			realFaceInfo.contour_right2.x = jsonFace["x"].AsFloat;
			realFaceInfo.contour_right2.y = jsonFace["y"].AsFloat;
			jsonFace = js["contour_right3"].AsObject;
			realFaceInfo.contour_right3.x = jsonFace["x"].AsFloat;
			realFaceInfo.contour_right3.y = jsonFace["y"].AsFloat;
			jsonFace = js["contour_right4"].AsObject;
			realFaceInfo.contour_right4.x = jsonFace["x"].AsFloat;
			realFaceInfo.contour_right4.y = jsonFace["y"].AsFloat;
			jsonFace = js["contour_right5"].AsObject;
			realFaceInfo.contour_right5.x = jsonFace["x"].AsFloat;
			realFaceInfo.contour_right5.y = jsonFace["y"].AsFloat;		
			jsonFace = js["contour_right6"].AsObject;
			realFaceInfo.contour_right6.x = jsonFace["x"].AsFloat;
			realFaceInfo.contour_right6.y = jsonFace["y"].AsFloat;
			jsonFace = js["contour_right7"].AsObject;
			realFaceInfo.contour_right7.x = jsonFace["x"].AsFloat;
			realFaceInfo.contour_right7.y = jsonFace["y"].AsFloat;
			jsonFace = js["contour_right8"].AsObject;
			realFaceInfo.contour_right8.x = jsonFace["x"].AsFloat;
			realFaceInfo.contour_right8.y = jsonFace["y"].AsFloat;
			jsonFace = js["contour_right9"].AsObject;
			realFaceInfo.contour_right9.x = jsonFace["x"].AsFloat;
			realFaceInfo.contour_right9.y = jsonFace["y"].AsFloat;
			jsonFace = js["nose_tip"].AsObject;
			realFaceInfo.nose_tip.x = jsonFace["x"].AsFloat;
			realFaceInfo.nose_tip.y = jsonFace["y"].AsFloat;
			jsonFace = js["nose_left"].AsObject;
			realFaceInfo.nose_left.x = jsonFace["x"].AsFloat;
			realFaceInfo.nose_left.y = jsonFace["y"].AsFloat;
			jsonFace = js["nose_right"].AsObject;
			realFaceInfo.nose_right.x = jsonFace["x"].AsFloat;	
			realFaceInfo.nose_right.y = jsonFace["y"].AsFloat;
			
			// Converts real distances to model units from the nose width: model points 41 minus 37
			// over real nose_right minus nose_left, capped at 1.7.
			float scaleRatio = (samplePointInfo[ 41 ].defaultPosition.x - samplePointInfo[ 37 ].defaultPosition.x) / (realFaceInfo.nose_right.x - realFaceInfo.nose_left.x);
			
			if (scaleRatio > 1.7f) {
				scaleRatio = 1.7f;
			}
			
			for (int i = 0; i < samplePointInfo.Length; i++)
			{
				jsonFace = js[samplePointInfo[i].pointName].AsObject;
				Vector2 ptInfo;
				ptInfo.x = jsonFace["x"].AsFloat;
				ptInfo.y = jsonFace["y"].AsFloat;
				
				// A zero per-axis step falls back to stepAlpha.
				float stepOffsetXVal = samplePointInfo[i].stepOffset.x != 0 ? samplePointInfo[i].stepOffset.x : stepAlpha;
				float stepOffsetYVal = samplePointInfo[i].stepOffset.y != 0 ? samplePointInfo[i].stepOffset.y : stepAlpha;
				// Offset = default + (model distance from the nose tip - scaled real distance from
				// the nose tip) * step. Example: defaultPosition.x equal to sampleNoseTip.x, a
				// real point 10 left of the nose tip, scale 1 and step 0.01 give default - 0.1.
				samplePointInfo[i].currOffset.x = samplePointInfo[i].defaultOffset.x + 
												(sampleNoseTip.x - samplePointInfo[i].defaultPosition.x - (realFaceInfo.nose_tip.x - ptInfo.x) * scaleRatio) * 
												stepOffsetXVal;
				samplePointInfo[i].currOffset.y = samplePointInfo[i].defaultOffset.y + 
												(sampleNoseTip.y - samplePointInfo[i].defaultPosition.y - (realFaceInfo.nose_tip.y - ptInfo.y) * scaleRatio) * 
												stepOffsetYVal;
			}
		}
		
		faceInfo = new Vector2[sampleCount];
		// Point 0 must be the chin because normalization anchors on point 0 and scales on the last
		// point.
		faceInfo[0] = realFaceInfo.contour_chin;
		faceInfo[1] = realFaceInfo.contour_right9;
		faceInfo[2] = realFaceInfo.contour_right8;
		faceInfo[3] = realFaceInfo.contour_right7;
		faceInfo[4] = realFaceInfo.contour_right6;
		faceInfo[5] = realFaceInfo.contour_right5;
		faceInfo[6] = realFaceInfo.contour_right4;
		faceInfo[7] = realFaceInfo.contour_right3;
		faceInfo[8] = realFaceInfo.contour_right2;
		faceInfo[9] = realFaceInfo.contour_right1;
		
		calculateFaceInfomation(ref faceInfo);
		
		int approximatedSampleFace = getApproximatedSampleFace(faceInfo);
		if ( approximatedSampleFace >= 0) {
			// Only sets the slider value; the face shape changes on the next ModifyBody.
			avatarControler.ModifyFace("face", sampleFaceInfo[ approximatedSampleFace ].value);
		}
	}
	
	/// <summary>
	/// Normalizes a contour in place: moves point 0 to the origin and flips y, then rotates and
	/// scales every point so the last one lies 100 units out at 45 degrees. Angles come from Asin(y
	/// / r). Example: a last point of (0, 50) has angle 90 degrees and r 50, so everything turns by
	/// -45 degrees and doubles, and (0, 50) becomes about (70.7, 70.7).
	/// </summary>
	private void calculateFaceInfomation(ref Vector2[] samples)
	{
		if (samples.Length < sampleCount)
			return;
			
		for (int i = 1; i < sampleCount; i++)
		{
			samples[i].x -= samples[0].x;
			samples[i].y = samples[0].y - samples[i].y;
		}
		samples[0] = Vector2.zero;
		
		float xTemp, yTemp, rTemp, aTemp, newATemp, newRTemp;
		float lineATemp, newLineATemp, newLineRTemp;
		
		xTemp = samples[sampleCount-1].x;
		yTemp = samples[sampleCount-1].y;
		rTemp = Mathf.Sqrt(xTemp * xTemp + yTemp * yTemp);
		// A last point on the anchor leaves the contour only translated.
		if (rTemp == 0)
			return;
		aTemp = Mathf.Asin(yTemp / rTemp);
		newATemp = aTemp - lineAngle0;
		newRTemp = rTemp / lineLengh0;
		
		for (int i = 1; i < sampleCount; i++)
		{
			xTemp = samples[i].x;
			yTemp = samples[i].y;
			rTemp = Mathf.Sqrt(xTemp * xTemp + yTemp * yTemp);
			// A point on the anchor stops the loop, leaving the later points only translated.
			if (rTemp == 0) {
				break;
			}
			lineATemp = Mathf.Asin(yTemp / rTemp);
			newLineATemp = lineATemp - newATemp;
			newLineRTemp = rTemp / newRTemp;
			samples[i].x = newLineRTemp * Mathf.Cos(newLineATemp);
			samples[i].y = newLineRTemp * Mathf.Sin(newLineATemp);
		}		
	}
	
	/// <summary>
	/// Sums the point-by-point distances for points 1 to 9 and returns the preset with the lowest
	/// total. On a tie the earlier preset wins. Presets with fewer than sampleCount points are
	/// skipped. It returns -1 when there are no presets.
	/// </summary>
	private int getApproximatedSampleFace(Vector2[] realdata)
	{
		int currentFace = -1;
		float distanceFace = 0;
		
		float xTemp, yTemp;
		float tempDis;
		
		for (int i = 0; i < sampleFaceInfo.Length; i++)
		{
			if (sampleFaceInfo[i].samples.Length < sampleCount)
				continue;
			tempDis = 0;
			// Point 0 is skipped because normalization puts it at the origin on both sides.
			for (int j = 1; j < sampleCount; j++)
			{
				xTemp = sampleFaceInfo[i].samples[j].x - realdata[j].x;
				yTemp = sampleFaceInfo[i].samples[j].y - realdata[j].y;
				tempDis += Mathf.Sqrt(xTemp * xTemp + yTemp * yTemp);
			}
			
			if (currentFace == -1 || distanceFace > tempDis) {
				currentFace = i;
				distanceFace = tempDis;
			}
			
			Debug.Log(i + " ==== " + tempDis);
		}
		
		return currentFace;
	}
	
}
