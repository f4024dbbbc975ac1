// The player's scene: the objects, public fields and NGUI wiring that the app's Unity scene holds,
// built in code as Unity's scene load would build them (the host's part).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Example
{
	public static class AppScene
	{
		// The clothes categories: the server's datamarks, one ModelManager and one category button each.
		public static readonly string[] categories = { "shangyi", "xiayi", "qunzi", "waitao", "xie", "wazi", "toufa" };
		// markupInfo is indexed by MarkupGroupManager's constants; 0 and 4 are no make-up layer.
		static readonly string[] markupNames = { "", "fendi", "chuncai", "saihong", "", "meimao", "yanxian", "jiemao", "meitong", "yanying", "yanpi" };
		/// <summary>
		/// Each row goes with the markupNames entry at the same index. Column 0 becomes that
		/// MarkupInfo's deltaX and column 1 its deltaY in Build's make-up loop.
		/// </summary>
		static readonly int[,] markupOffsets = { {0, 0}, {32, 32}, {48, 16}, {16, 48}, {0, 0}, {40, 96}, {24, 72}, {24, 80}, {0, 0}, {24, 76}, {72, 76} };
		/// <summary>
		/// Each name becomes a hidden child of UI Root with a sprite and a button that hides it
		/// again. ProjectManager.tishiObjects receives them in this same order.
		/// </summary>
		static readonly string[] hints = { "tishi_main", "tishi_size", "tishi_share", "tishi_hua", "tishi_hz" };
		// The face's sample points; 37 and 41 are the nose's left and right, 35 and 43 carry the nose bones.
		static readonly string[] facePoints = {
			"contour_chin", "contour_left1", "contour_left2", "contour_left3", "contour_left4", "contour_left5",
			"contour_left6", "contour_left7", "contour_left8", "contour_left9", "contour_right1", "contour_right2",
			"contour_right3", "contour_right4", "contour_right5", "contour_right6", "contour_right7", "contour_right8",
			"contour_right9", "left_eye_left_corner", "left_eye_right_corner", "left_eye_top", "left_eye_bottom",
			"right_eye_left_corner", "right_eye_right_corner", "right_eye_top", "right_eye_bottom",
			"left_eyebrow_left_corner", "left_eyebrow_right_corner", "right_eyebrow_left_corner",
			"right_eyebrow_right_corner", "mouth_left_corner", "mouth_right_corner", "mouth_upper_lip_top",
			"mouth_lower_lip_bottom", "nose_contour_lower_middle", "nose_contour_left1", "nose_left",
			"nose_contour_left2", "nose_contour_right1", "nose_contour_right2", "nose_right", "nose_contour_left3",
			"nose_tip" };
		/// <summary>
		/// These are x, y pairs for facePoints 19 to 43, the 25 points after the contour. Point i
		/// reads featureXY[(i - 19) * 2] and the entry after it. For example, point 19
		/// (left_eye_left_corner) is (70, 100) and point 43 (nose_tip) is (100, 125).
		/// </summary>
		static readonly float[] featureXY = {
			70, 100, 90, 100, 80, 95, 80, 105, 110, 100, 130, 100, 120, 95, 120, 105,
			65, 85, 92, 85, 108, 85, 135, 85, 85, 160, 115, 160, 100, 152, 100, 168,
			100, 135, 92, 105, 83, 128, 88, 133, 108, 105, 112, 133, 117, 128, 95, 134, 100, 125 };

		/// <summary>
		/// This holds the UI Root made by the latest Build. Each call to Build replaces it.
		/// </summary>
		static GameObject uiRoot;

		/// <summary>
		/// Builds the scene with the server at apiAddress ("127.0.0.1:port"); Awake runs at the end.
		/// </summary>
		public static void Build(string apiAddress)
		{
			// Every object, field and callback below is set up between BeginScene and the EndScene
			// call at the bottom of this method. That is how they are all in place before the
			// components' Awake runs.
			PlayerLoop.BeginScene();

			// Each root object is a scene root with no parent. Game.Find looks roots up by these
			// names, so renaming one changes the paths that commands use.
			GameObject manager = Obj("Manager", null);
			manager.tag = Tags.tagManager;
			uiRoot = Obj("UI Root", null);
			uiRoot.tag = Tags.tagUIRoot;
			GameObject camera = Obj("Main Camera", null);
			camera.tag = "MainCamera";
			// This starting position is copied into the make-up zoom's "from" transform further
			// down. Moving the camera here also moves where that zoom starts.
			camera.transform.position = new Vector3(0, 0.1f, -0.15f);
			GameObject avatar = Obj("Avatar", null);
			avatar.tag = Tags.tagAvatar;
			GameObject background = Obj("Background", null);

			// All of the data managers live on the Manager object. ProjectManager gets direct
			// references to the three group managers rather than looking them up.
			ProjectManager pm = manager.AddComponent<ProjectManager>();
			InterfaceManager im = manager.AddComponent<InterfaceManager>();
			// The API address and the web address are both set to the same server address.
			im.apiIP = apiAddress;
			im.webIP = apiAddress;
			ModelGroupManager mgm = manager.AddComponent<ModelGroupManager>();
			BackgroundGroupManager bgm = manager.AddComponent<BackgroundGroupManager>();
			MarkupGroupManager mkm = manager.AddComponent<MarkupGroupManager>();
			pm.modelGroupManager = mgm;
			pm.backgroundGroupManager = bgm;
			pm.markupGroupManager = mkm;

			// Every UI controller shares the UI Root object. Each group manager is then handed the
			// UI controller of its own group.
			UIController ui = uiRoot.AddComponent<UIController>();
			MainGroupUIController main = uiRoot.AddComponent<MainGroupUIController>();
			ModelGroupUIController model = uiRoot.AddComponent<ModelGroupUIController>();
			BackgroundGroupUIController bg = uiRoot.AddComponent<BackgroundGroupUIController>();
			ChargeGroupUIController charge = uiRoot.AddComponent<ChargeGroupUIController>();
			ReloadingGroupUIController worn = uiRoot.AddComponent<ReloadingGroupUIController>();
			MarkupGroupUIController markup = uiRoot.AddComponent<MarkupGroupUIController>();
			mgm.modelGroupUIController = model;
			bgm.backgroundGroupUIController = bg;
			mkm.markupGroupUIController = markup;

			AvatarController ac = avatar.AddComponent<AvatarController>();
			FaceController fc = avatar.AddComponent<FaceController>();
			RotateZoomAvatar rz = avatar.AddComponent<RotateZoomAvatar>();

			// Manager: the data of each list.
			GameObject models = Obj("Models", manager);
			// There is one ModelManager per category, at the same index as in categories. The
			// category buttons built further down depend on this pairing.
			mgm.modelData = new ModelManager[categories.Length];
			for (int i = 0; i < categories.Length; i++) {
				mgm.modelData[i] = Add<ModelManager>(models, categories[i]);
				mgm.modelData[i].dataMark = categories[i];
			}
			// The worn list is a separate ModelManager directly under Manager. It is not part of
			// modelData.
			pm.currentModelData = Add<ModelManager>(manager, "Worn");
			bgm.backgroundData = Add<BackgroundManager>(manager, "Backgrounds");
			bgm.myBackgroundData = Add<BackgroundManager>(manager, "MyBackgrounds");
			bgm.backgroundObject = background;
			// The default background is a prefab, made through Prefab and kept outside the scene.
			bgm.defaultBackground = Prefab("DefaultBackground");

			// UI Root: the hub's alerts.
			GameObject waiting = Obj("Waiting", uiRoot, false);
			ui.alertGroup.messageObject0 = waiting;
			ui.alertGroup.sprtWaitingLoad = Add<UISprite>(waiting, "Spinner", false);
			GameObject message = Obj("Message", uiRoot, false);
			// When the message tween finishes it calls StopTween_GroupMessage. The Close button
			// replays the tween, passing two empty strings as the method's arguments.
			Tween<TweenPosition>(message, On(ui, "StopTween_GroupMessage"));
			ui.alertGroup.messageObject1 = message;
			ui.alertGroup.lblTitle1 = Label(message, "Title");
			ui.alertGroup.lblContent1 = Label(message, "Content");
			Button(message, "Close", On(ui, "PlayTween_GroupMessage", string.Empty, string.Empty));
			Obj("Quit", uiRoot).AddComponent<UIButtonExit>();
			Button(uiRoot, "Home", On(ui, "OnClick_HomeButton"));

			List<GameObject> hintObjects = new List<GameObject>();
			foreach (string hint in hints) {
				GameObject hintObject = Obj(hint, uiRoot, false);
				hintObject.AddComponent<UISprite>();
				// hintObject is declared inside the loop, so each lambda hides its own hint and
				// not the last one.
				hintObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => hintObject.SetActive(false)));
				hintObjects.Add(hintObject);
			}
			pm.tishiObjects = hintObjects.ToArray();

			// The main screen.
			GameObject mainGroup = Obj("Main", uiRoot);
			main.labelPoints = Label(mainGroup, "Points", "0");
			Button(mainGroup, "Charge", On(main, "OnClick_Charge"));
			Button(mainGroup, "Shop", On(main, "OnClick_ShopButton"));
			Button(mainGroup, "MyInfo", On(main, "OnClick_MyInfoButton"));
			Button(mainGroup, "Society", On(main, "OnClick_SocietyButton"));
			Button(mainGroup, "ExpertTest", On(main, "OnClick_ExpertTestButton"));
			Button(mainGroup, "Exit", On(main, "OnClick_ExitButton"));
			Button(mainGroup, "Markup", On(main, "OnClick_MarkupButton"));
			Button(mainGroup, "Test", On(main, "OnClick_TestButton"));
			Button(mainGroup, "Photo", On(main, "OnClick_PhotoButton"));
			Button(mainGroup, "Body", On(main, "PlayTween_GroupBodyCtrl"));
			Button(mainGroup, "Worn", On(worn, "PlayTween_GroupReloading"));
			Button(mainGroup, "Background", On(bg, "PlayTween_GroupBackground"));
			// The test face is the photo landmarks serialised as JSON by FaceJson, keyed by the
			// facePoints names.
			main.testFaceInfo = FaceJson(PhotoPoints());

			GameObject photo = Obj("Photo", uiRoot, false);
			Button(photo, "Share", On(main, "OnClick_ShareButton"));
			Button(photo, "Article", On(main, "OnClick_ArticleButton"));
			Button(photo, "Save", On(main, "OnClick_SaveButton"));
			Button(photo, "Back", On(main, "OnClick_PhotoBackButton"));
			// photoGroup holds just the one Photo panel, which starts inactive.
			main.photoGroup = new GameObject[] { photo };

			main.screenShot1Object = Obj("Shutter1", uiRoot);
			main.screenShot1Object.AddComponent<UISprite>();
			// Both shutters use 0.15 s, overriding the 0.25 s that Tween sets. Only the first
			// shutter reports its end, through StopTween_ScreenShot.
			Tween<TweenHeight>(main.screenShot1Object, On(main, "StopTween_ScreenShot")).duration = 0.15f;
			main.screenShot2Object = Obj("Shutter2", uiRoot);
			main.screenShot2Object.AddComponent<UISprite>();
			Tween<TweenHeight>(main.screenShot2Object, null).duration = 0.15f;

			// The wardrobe: the category bar and the list of a category.
			GameObject wardrobe = Obj("Wardrobe", uiRoot);
			main.mainHideGroup = new GameObject[] { mainGroup, wardrobe };
			model.backgroundObject = Obj("Bar", wardrobe);
			Tween<TweenHeight>(model.backgroundObject, null);
			// NextArrow returns a button with an invisible sprite and a UIScrollBar. Making it the
			// category view's horizontal scroll bar means scrolling raises OnChange_ScrollCateBar,
			// and clicking the arrow calls OnClick_ScrollCateNext.
			model.categoryNextBtn = NextArrow(wardrobe, "CategoryNext", On(model, "OnClick_ScrollCateNext"), On(model, "OnChange_ScrollCateBar"));
			model.categoryObject = Obj("Categories", wardrobe, false);
			Tween<TweenAlpha>(model.categoryObject, On(model, "StopTween_Category"));
			UIScrollView categoryView = ScrollView(model.categoryObject, UIScrollView.Movement.Horizontal);
			categoryView.horizontalScrollBar = model.categoryNextBtn.GetComponent<UIScrollBar>();
			model.clothNextBtn = NextArrow(wardrobe, "ClothNext", On(model, "OnClick_ScrollClothNext"), On(model, "OnChange_ScrollClothBar"));
			// The clothes arrow stays hidden until a category button shows it.
			model.clothNextBtn.SetActive(false);
			model.clothListObject = Obj("Clothes", wardrobe, false);
			// The clothes list makes items from the ClothItem template, with NoneItem as the empty
			// entry. Its vertical scroll bar is the clothes arrow's UIScrollBar.
			UIScrollViewControl clothList = List(model.clothListObject, ScrollViewType.model, ClothItem(), NoneItem());
			clothList.GetComponent<UIScrollView>().verticalScrollBar = model.clothNextBtn.GetComponent<UIScrollBar>();
			GameObject categoryGrid = Obj("Grid", model.categoryObject);
			categoryGrid.AddComponent<UIGrid>();
			// This copies the arrow into a local variable, so the lambdas below keep the object
			// built here even if model.clothNextBtn is reassigned later.
			GameObject clothNext = model.clothNextBtn;
			for (int i = 0; i < categories.Length; i++) {
				// A category button runs three delegates in order: load that category's
				// ModelManager into the clothes list, tell the model controller about the click,
				// then show the clothes arrow.
				Button(categoryGrid, categories[i], On(clothList, "SetModelDataInstance", mgm.modelData[i]),
					On(model, "OnClick_ClothCategoryButton"), new EventDelegate(() => clothNext.SetActive(true)));
			}
			model.clothBtnObject = Button(wardrobe, "ClothesButton", On(model, "PlayTween_Category")).gameObject;
			model.backBtnObject = Button(wardrobe, "Back", On(model, "OnClick_ClothBackButton")).gameObject;
			// The back button starts hidden, and the clothes button starts shown.
			model.backBtnObject.SetActive(false);

			// The hair and body panels, and the avatar with its parts.
			main.hairObject = Obj("Hair", uiRoot, false);
			Tween<TweenPosition>(main.hairObject, On(main, "StopTween_GroupHair"));
			Button(main.hairObject, "Close", On(main, "PlayTween_GroupHair"));
			main.bodyCtrlObject = Obj("Body", uiRoot, false);
			Tween<TweenPosition>(main.bodyCtrlObject, On(main, "StopTween_GroupBodyCtrl"));
			GameObject page1 = Obj("Page1", main.bodyCtrlObject);
			GameObject page2 = Obj("Page2", main.bodyCtrlObject, false);
			// Page1 starts active and Page2 inactive. Next and Prev switch between them through
			// bodyCtrlpage.
			main.bodyCtrlpage = new GameObject[] { page1, page2 };
			Button(main.bodyCtrlObject, "Next", On(main, "OnClick_NextBtn_BodyCtrlWindow"));
			Button(main.bodyCtrlObject, "Prev", On(main, "OnClick_PrevBtn_BodyCtrlWindow"));
			Button(main.bodyCtrlObject, "Create", On(main, "OnClick_BodyCreate"));
			Button(main.bodyCtrlObject, "Save", On(main, "OnClick_BodySave"));
			Button(main.bodyCtrlObject, "Select", On(main, "OnClick_BodySelect"));
			Button(main.bodyCtrlObject, "Close", On(main, "PlayTween_GroupBodyCtrl"));
			// BuildAvatar must run after the body pages and the hair panel exist, because it adds
			// slider rows to them. It must also run before the three Finds below. Those read
			// .gameObject on Body/Face, Body/Eye and Body/Eyelash, which BuildAvatar creates, and
			// they would throw without them.
			BuildAvatar(avatar, ac, fc, rz, camera, page1, page2, main.hairObject);
			mkm.faceObject = avatar.transform.Find("Body/Face").gameObject;
			mkm.eyeObject = avatar.transform.Find("Body/Eye").gameObject;
			mkm.eyelashObject = avatar.transform.Find("Body/Eyelash").gameObject;

			// The charge and pay panels.
			charge.mainObject = Obj("Charge", uiRoot, false);
			Tween<TweenPosition>(charge.mainObject, On(charge, "StopTween_GroupCharge"));
			charge.labelPoints = Label(charge.mainObject, "Points", "0");
			UILabel[] chargePoints = new UILabel[4];
			for (int i = 0; i < 4; i++) {
				GameObject pack = Obj("Pack" + (i + 1), charge.mainObject);
				chargePoints[i] = Label(pack, "Points");
				// Each pack passes its own points label to a numbered handler. For example, i = 0
				// gives "Pack1" and "OnClick_Charge_01".
				pack.AddComponent<UIButton>().onClick.Add(On(charge, "OnClick_Charge_0" + (i + 1), chargePoints[i]));
			}
			charge.labelChargePoint1 = chargePoints[0];
			charge.labelChargePoint2 = chargePoints[1];
			charge.labelChargePoint3 = chargePoints[2];
			charge.labelChargePoint4 = chargePoints[3];
			Button(charge.mainObject, "Close", On(charge, "PlayTween_GroupCharge"));
			charge.payObject = Obj("Pay", uiRoot, false);
			Tween<TweenPosition>(charge.payObject, On(charge, "StopTween_GroupPay"));
			charge.labelPointsForPay = Label(charge.payObject, "Points", "0");
			charge.labelPayDesc1 = Label(charge.payObject, "Desc1");
			charge.labelPayDesc2 = Label(charge.payObject, "Desc2");
			Button(charge.payObject, "Close", On(charge, "PlayTween_GroupPay"));

			// The background window, its preview and its confirm dialog.
			bg.mainObject = Obj("BgWindow", uiRoot, false);
			Tween<TweenPosition>(bg.mainObject, On(bg, "StopTween_GroupBackground"));
			// tab1Object and tab2Object are the "On" children under each tab button, not the
			// buttons themselves.
			bg.tab1Object = Obj("On", Button(bg.mainObject, "Tab1", On(bg, "OnClick_BtnTab1_BackgroundWindow")).gameObject);
			bg.tab2Object = Obj("On", Button(bg.mainObject, "Tab2", On(bg, "OnClick_BtnTab2_BackgroundWindow")).gameObject);
			bg.backgroundObject = Obj("Shop", bg.mainObject);
			// The shop list and the owned list use different item templates (BackgroundItem(false)
			// and BackgroundItem(true)). The owned list starts inactive.
			List(bg.backgroundObject, ScrollViewType.background, BackgroundItem(false), NoneItem());
			bg.myBackgroundObject = Obj("Mine", bg.mainObject, false);
			List(bg.myBackgroundObject, ScrollViewType.myBackground, BackgroundItem(true), NoneItem());
			Button(bg.mainObject, "Close", On(bg, "PlayTween_GroupBackground"));
			// The preview panel is made active, directly under UI Root, unlike the other panels
			// here.
			bg.main2Object = Obj("Preview", uiRoot);
			Tween<TweenPosition>(bg.main2Object, On(bg, "StopTween_GroupBackground2"));
			Button(bg.main2Object, "Close", On(bg, "PlayTween_GroupBackground2"));
			// The confirm dialog sits inside the background window and starts hidden. BuildConfirm
			// wires its Content child.
			bg.confirmObject = Obj("Confirm", bg.mainObject, false);
			bg.confirmContentGroup = Obj("Content", bg.confirmObject);
			BuildConfirm(bg.confirmContentGroup.AddComponent<UIBgConfirm>(), bg);

			// The clothes worn.
			worn.mainObject = Obj("Worn", uiRoot, false);
			Tween<TweenPosition>(worn.mainObject, On(worn, "StopTween_GroupReloading"));
			worn.reloadingObject = Obj("List", worn.mainObject);
			// The worn list passes null as its empty-entry template.
			List(worn.reloadingObject, ScrollViewType.model, WornItem(), null);
			worn.takeoffObject = Obj("Takeoff", worn.mainObject, false);
			worn.takeoffObject.AddComponent<UISprite>();
			Tween<TweenHeight>(worn.takeoffObject, null);
			worn.takeoffCtrls = Obj("TakeoffCtrls", worn.mainObject, false);
			// The SelectAll toggle and the Takeoff button share the TakeoffCtrls parent, which
			// starts inactive.
			worn.chkSelectAll = Add<UIToggle>(worn.takeoffCtrls, "SelectAll");
			worn.chkSelectAll.onChange.Add(On(worn, "OnChange_SelectAll"));
			Button(worn.takeoffCtrls, "Takeoff", On(worn, "OnClick_TakeoffBtn"));
			Button(worn.mainObject, "Close", On(worn, "PlayTween_GroupReloading"));

			// The make-up panel: a category button and a panel of items for each layer.
			markup.mainObject = Obj("Markup", uiRoot, false);
			Tween<TweenPosition>(markup.mainObject, On(markup, "StopTween_GroupMarkup"));
			markup.categoryObject = Obj("Categories", markup.mainObject);
			GameObject panels = Obj("Panels", markup.mainObject);
			markup.markupGroup = new GameObject[] { markup.categoryObject, panels };
			// Both arrays are sized to markupNames and indexed the same way. Empty names keep
			// their MarkupInfo values but leave their panel slot null.
			markup.markupPannels = new GameObject[markupNames.Length];
			mkm.markupInfo = new MarkupInfo[markupNames.Length];
			for (int i = 0; i < markupNames.Length; i++) {
				mkm.markupInfo[i].prename = markupNames[i];
				mkm.markupInfo[i].desc = markupNames[i];
				mkm.markupInfo[i].deltaX = markupOffsets[i, 0];
				mkm.markupInfo[i].deltaY = markupOffsets[i, 1];
				// Indices 0 and 4 have empty names, so they get no category button and no panel.
				if (markupNames[i] == string.Empty) {
					continue;
				}
				UIButton category = Button(markup.categoryObject, markupNames[i]);
				// The category button carries its layer name in an ObjectValue and passes its own
				// GameObject to OnClick_CategoryButton.
				category.gameObject.AddComponent<ObjectValue>().stringValue = markupNames[i];
				category.onClick.Add(On(markup, "OnClick_CategoryButton", category.gameObject));
				markup.markupPannels[i] = Obj(markupNames[i], panels);
				// Each layer panel gets four items, Item0 to Item3. Each item records its layer
				// index and its sub index, and has a hidden "Chosen" marker.
				for (int sub = 0; sub <= 3; sub++) {
					UIItemMarkup item = Add<UIItemMarkup>(markup.markupPannels[i], "Item" + sub);
					item.catIndex = i;
					item.subIndex = sub;
					item.selectObject = Obj("Chosen", item.gameObject, false);
				}
			}
			Button(markup.mainObject, "Back", On(markup, "OnClick_BackButton"));
			Button(markup.mainObject, "Apply", On(markup, "OnClick_ApplyButton"));

			// The main camera: the make-up zoom, from where it stands to close in front of the face,
			// and the avatar's camera moves.
			TweenTransform zoom = Tween<TweenTransform>(camera, On(ui, "StopTween_CameraZoom"));
			zoom.from = Obj("CameraFar", null).transform;
			zoom.from.position = camera.transform.position;
			zoom.to = Obj("CameraNear", null).transform;
			zoom.to.position = new Vector3(0, 0.1f, -0.05f);
			rz.tweenCamera = Tween<TweenPosition>(camera, On(rz, "StopTween_CameraZoom"));
			rz.avatarObject = avatar;

			PlayerLoop.EndScene();
		}

		/// <summary>
		/// This fills the avatar with a Body holding its animation and meshes, the face sample
		/// bones, one AvatarPart per body value under Parts, and a clone of each default garment.
		/// </summary>
		static void BuildAvatar(GameObject avatar, AvatarController ac, FaceController fc, RotateZoomAvatar rz,
			GameObject camera, GameObject page1, GameObject page2, GameObject hairPanel)
		{
			GameObject body = Obj("Body", avatar);
			Animation anim = body.AddComponent<Animation>();
			foreach (string clip in new string[] { "idle", "touch1", "touch2", "take", "face", "height", "waist" }) {
				// The clips are empty AnimationClips that carry only a name and a length. "idle"
				// lasts 2 s and the rest 1 s.
				anim.AddClip(new AnimationClip { name = clip, length = clip == "idle" ? 2f : 1f }, clip);
			}
			ac.touchAction = new string[] { "touch1", "touch2" };
			ac.takeAction = "take";
			// Face and Eye each get a single-material SkinnedMeshRenderer, and Eyelash is a bare
			// object. Build finds all three by path afterwards.
			Obj("Face", body).AddComponent<SkinnedMeshRenderer>().sharedMaterials = new Material[] { Mat("mod_face_c5", "Diffuse") };
			Obj("Eye", body).AddComponent<SkinnedMeshRenderer>().sharedMaterials = new Material[] { Mat("mod_eye_c_4", "Diffuse") };
			Obj("Eyelash", body);

			// The face: its sample points as bones under the head, and two preset faces.
			fc.samplePointInfo = new SamplePointInfo[facePoints.Length];
			Vector2[] model = ModelPoints();
			List<BoneCtrlData> markupBones = new List<BoneCtrlData>();
			for (int i = 0; i < facePoints.Length; i++) {
				fc.samplePointInfo[i].pointName = facePoints[i];
				fc.samplePointInfo[i].defaultPosition = model[i];
				// This maps the model's pixel coordinates to scene offsets: x is centred on 100, y
				// is flipped about 125, both are divided by 1000, and z is fixed at 0.08. For
				// example, nose_tip (100, 125) gives (0, 0, 0.08), and left_eye_left_corner (70,
				// 100) gives (-0.03, 0.025, 0.08).
				fc.samplePointInfo[i].defaultOffset = new Vector3((model[i].x - 100) / 1000f, (125 - model[i].y) / 1000f, 0.08f);
				// The photo's y runs down and the scene's up.
				fc.samplePointInfo[i].stepOffset = new Vector2(0.001f, -0.001f);
				// Bone creates the Bip/Head/Face chain once and reuses it, so P0 to P43 share one
				// parent. Each bone starts at its defaultOffset because the method is position.
				markupBones.Add(Bone(body, "Bip/Head/Face/P" + i, ModifyMethod.position, fc.samplePointInfo[i].defaultOffset, Vector3.zero));
			}
			// Point 43 is nose_tip, so the sample nose tip is (100, 125).
			fc.sampleNoseTip = model[43];
			fc.stepAlpha = 0.001f;
			// Both sample contours share the model's centre (100, 110). The first is wider and
			// shorter (60 by 70) and the second narrower and taller (50 by 95).
			fc.sampleFaceInfo = new SampleFaceInfo[] {
				new SampleFaceInfo { sampleDesc = "圆脸", samples = Contour(100, 110, 60, 70), value = 0.2f },
				new SampleFaceInfo { sampleDesc = "瓜子脸", samples = Contour(100, 110, 50, 95), value = 0.8f } };

			// The parts, in the order of the stored body values.
			Vector3 one = Vector3.one;
			List<AvatarPart> parts = new List<AvatarPart>();
			GameObject partsObject = Obj("Parts", avatar);
			// Parts given a null page get no slider row from Part; face, markup and hair are the
			// ones here.
			parts.Add(Part(partsObject, "face", ControlType.anim, null, ac, 0, 1, ""));
			parts.Add(Part(partsObject, "height", ControlType.anim, page1, ac, 150, 190, "cm"));
			parts.Add(Part(partsObject, "leg_3", ControlType.bone, page1, ac, 70, 100, "cm",
				Bone(body, "Bip/Pelvis/LegL", ModifyMethod.scale, one, new Vector3(0, 0, 0.1f)),
				Bone(body, "Bip/Pelvis/LegR", ModifyMethod.scale, one, new Vector3(0, 0, 0.1f))));
			parts.Add(Part(partsObject, "chest", ControlType.bone, page1, ac, 0, 6, "Cup",
				Bone(body, "Bip/Spine/Chest/BreastL", ModifyMethod.scale, one, new Vector3(0.2f, 0.2f, 0.2f)),
				Bone(body, "Bip/Spine/Chest/BreastR", ModifyMethod.scale, one, new Vector3(0.2f, 0.2f, 0.2f))));
			// parts[3] is chest only because of the order of the Adds above. Inserting a part
			// earlier would move this default onto another part.
			parts[3].defualtSliderValue = 0.25f;
			parts.Add(Part(partsObject, "waist", ControlType.anim, page2, ac, 55, 85, "cm"));
			Vector3 noseDelta = new Vector3(0, 0, 0.01f);
			// All three nose bones start at the local origin and share the same z step.
			parts.Add(Part(partsObject, "nose_3", ControlType.bone, page2, ac, 0, 10, "",
				Bone(body, "Bip/Head/Nose/N0", ModifyMethod.position, Vector3.zero, noseDelta),
				Bone(body, "Bip/Head/Nose/N1", ModifyMethod.position, Vector3.zero, noseDelta),
				Bone(body, "Bip/Head/Nose/N2", ModifyMethod.position, Vector3.zero, noseDelta)));
			// The markup part drives all 44 face sample bones collected in the loop above.
			parts.Add(Part(partsObject, "markup", ControlType.bone, null, ac, 0, 1, "", markupBones.ToArray()));
			AvatarPart hair = Part(partsObject, "hair", ControlType.color, null, ac, 0, 1, "");
			// Hair has no body page, so its slider is added to the hair panel here. Like Part's
			// sliders, it passes the slider's value to ModifyBody.
			hair.sliderCtrl = Add<UISlider>(hairPanel, "Color");
			hair.sliderCtrl.onChange.Add(On(ac, "ModifyBody", hair, new EventDelegate.Parameter(hair.sliderCtrl, "value")));
			hair.labelCurrentValue = Label(hairPanel, "ColorName");
			hair.defualtSliderValue = 0f;
			hair.colorValue = new ColorData[] {
				new ColorData { name = "黑色", color = new Color(0.1f, 0.08f, 0.05f) },
				new ColorData { name = "棕色", color = new Color(0.45f, 0.3f, 0.15f) },
				new ColorData { name = "金色", color = new Color(0.9f, 0.75f, 0.35f) },
				new ColorData { name = "红色", color = new Color(0.7f, 0.15f, 0.1f) } };
			parts.Add(hair);
			ac.avatarPart = parts.ToArray();

			// The default garments: prefabs, and one of each worn at the start.
			ac.defaultInfo.shangyi = Garment("default_shangyi", 1);
			ac.defaultInfo.xiayi = Garment("default_xiayi", 2);
			ac.defaultInfo.xie = Garment("default_xie", 10);
			ac.defaultInfo.toufa = Garment("default_toufa", 19);
			// The hair prefab gets two materials in order: the transparent strands, then the
			// scalp.
			ac.defaultInfo.toufa.AddComponent<SkinnedMeshRenderer>().sharedMaterials = new Material[] {
				Mat("hair_strands", "Legacy Shaders/Transparent/Diffuse"), Mat("hair_scalp", "Legacy Shaders/Diffuse") };
			foreach (GameObject garment in new GameObject[] { ac.defaultInfo.shangyi, ac.defaultInfo.xiayi, ac.defaultInfo.xie, ac.defaultInfo.toufa }) {
				// Instantiate copies the prefab into the scene. Resetting the name drops the
				// "(Clone)" suffix Unity adds, so the worn copy carries the prefab's name.
				GameObject worn = Object.Instantiate(garment);
				worn.name = garment.name;
				worn.transform.parent = avatar.transform;
			}
		}

		/// <summary>
		/// The dialog has three step groups. Step1 is for choosing a price and buying, Step2 shows
		/// success and Step3 failure with a retry. Only Step1 starts active.
		/// </summary>
		static void BuildConfirm(UIBgConfirm confirm, BackgroundGroupUIController bg)
		{
			GameObject content = confirm.gameObject;
			confirm.lblTitle = Label(content, "Title");
			confirm.textureObject = Add<UITexture>(content, "Picture");
			confirm.lblName = Label(content, "Name");
			confirm.step1Group = Obj("Step1", content);
			confirm.priceObject = Button(confirm.step1Group, "Price", On(confirm, "OnClick_BtnPrice")).gameObject;
			confirm.priceObject.AddComponent<ObjectValue>();
			Label(confirm.priceObject, "Label");
			confirm.popupMark = Obj("PopupMark", confirm.step1Group);
			confirm.popupListObject = Obj("PopupList", confirm.step1Group, false);
			confirm.popupListObject.AddComponent<UISprite>();
			confirm.priceItem = new GameObject[4];
			for (int i = 0; i < 4; i++) {
				confirm.priceItem[i] = Obj("Item" + i, confirm.popupListObject);
				confirm.priceItem[i].AddComponent<UILabel>();
				ObjectValue value = confirm.priceItem[i].AddComponent<ObjectValue>();
				// Each price item passes its own ObjectValue to OnClick_SelectPriceItem.
				confirm.priceItem[i].AddComponent<UIButton>().onClick.Add(On(confirm, "OnClick_SelectPriceItem", value));
			}
			Button(confirm.step1Group, "Buy", On(confirm, "OnClick_BtnBuy"));
			confirm.step2Group = Obj("Step2", content, false);
			confirm.lblSuccessMsg = Label(confirm.step2Group, "SuccessMsg");
			confirm.lblResPrice = Label(confirm.step2Group, "ResPrice");
			confirm.step3Group = Obj("Step3", content, false);
			confirm.lblFailureMsg = Label(confirm.step3Group, "FailureMsg");
			confirm.lblResMessage = Label(confirm.step3Group, "ResMessage");
			Button(confirm.step3Group, "Retry", On(confirm, "OnClick_BtnReset"));
			// Close goes to the background controller, not to the dialog itself.
			Button(content, "Close", On(bg, "Close_GroupBackgroundConfirm"));
			confirm.priceDesc = new string[] { "免费", "金币/7天", "金币/30天", "金币/90天", "金币/永久" };
		}

		// - - - item prefabs of the lists, kept outside the scene - - -

		static GameObject ClothItem()
		{
			// Item templates are prefabs with no parent in the scene. Each list takes one as the
			// template for its rows.
			GameObject item = Prefab("ClothItem");
			item.AddComponent<UISprite>();
			item.AddComponent<UIButtonClothing>().textureObject = Add<UITexture>(item, "Thumb");
			return item;
		}

		static GameObject NoneItem()
		{
			GameObject item = Prefab("NoneItem");
			item.AddComponent<UISprite>();
			return item;
		}

		static GameObject BackgroundItem(bool owned)
		{
			// Owned items get an expiry label, Renew and Apply buttons and a "Used" sprite. Shop
			// items get a price label and a Buy button. In both cases btnPay calls
			// OnClick_BuyButton.
			GameObject item = Prefab(owned ? "MyBackgroundItem" : "BackgroundItem");
			item.AddComponent<UISprite>();
			UIItemBackgound info = item.AddComponent<UIItemBackgound>();
			info.textureObject = Add<UITexture>(item, "Thumb");
			info.lblName = Label(item, "Name");
			Button(item, "Preview", On(info, "OnClick_PreviewButton"));
			if (owned) {
				info.lblExpireDate = Label(item, "Expire");
				info.btnPay = Button(item, "Renew", On(info, "OnClick_BuyButton"));
				info.btnActive = Button(item, "Apply", On(info, "OnClick_ActiveButton"));
				info.spriteUsed = Add<UISprite>(item, "Used").gameObject;
			} else {
				info.lblPrice = Label(item, "Price");
				info.btnPay = Button(item, "Buy", On(info, "OnClick_BuyButton"));
			}
			return item;
		}

		static GameObject WornItem()
		{
			GameObject item = Prefab("WornItem");
			item.AddComponent<UISprite>();
			UIItemReloading info = item.AddComponent<UIItemReloading>();
			info.textureObject = Add<UITexture>(item, "Thumb");
			info.lblName = Label(item, "Name");
			info.lblPrice = Label(item, "Price");
			info.objBuyButton = Button(item, "Buy", On(info, "OnClick_BuyButton")).gameObject;
			// The delete checkbox starts hidden, and chkDelete is the toggle on it.
			info.objDelCheckBox = Obj("DelBox", item, false);
			info.chkDelete = info.objDelCheckBox.AddComponent<UIToggle>();
			return item;
		}

		static GameObject Garment(string name, int type)
		{
			GameObject garment = Prefab(name);
			ObjectValue value = garment.AddComponent<ObjectValue>();
			value.stringValue = name;
			value.intValue = type;
			return garment;
		}

		// - - - the face's geometry: the model's points, the test photo's landmarks - - -

		static Vector2[] Contour(float cx, float cy, float rx, float ry)
		{
			// The chin, then the right side up from the chin, as FaceController orders a contour.
			Vector2[] points = new Vector2[10];
			points[0] = new Vector2(cx, cy + ry);
			for (int i = 1; i <= 9; i++) {
				// Angles run from 81 degrees for i = 1 down to 9 degrees for i = 9, in 9-degree
				// steps, and y grows downward. For example, Contour(100, 110, 55, 80) gives a chin
				// at (100, 190), i = 1 at about (108.6, 189.0) and i = 9 at about (154.3, 122.5).
				float angle = (10 - i) * 9f * Mathf.PI / 180f;
				points[i] = new Vector2(cx + rx * Mathf.Cos(angle), cy + ry * Mathf.Sin(angle));
			}
			return points;
		}

		static Vector2[] ModelPoints()
		{
			return FacePoints(55, 80);
		}

		public static Vector2[] PhotoPoints()
		{
			// A rounder face than the model's, photographed twice as large and shifted.
			Vector2[] points = FacePoints(62, 72);
			for (int i = 0; i < points.Length; i++) {
				// Every point is doubled and then shifted by (20, 30). For example, the nose tip
				// (100, 125) becomes (220, 280), and the line after this loop moves it to (220,
				// 286).
				points[i] = new Vector2(points[i].x * 2 + 20, points[i].y * 2 + 30);
			}
			points[43].y += 6;
			return points;
		}

		static Vector2[] FacePoints(float rx, float ry)
		{
			Vector2[] points = new Vector2[facePoints.Length];
			Vector2[] contour = Contour(100, 110, rx, ry);
			points[0] = contour[0];
			for (int i = 1; i <= 9; i++) {
				// contour_left<i> mirrors contour_right<i>; contour[10 - i] is contour_right<i>.
				points[i] = new Vector2(200 - contour[10 - i].x, contour[10 - i].y);
				points[9 + i] = contour[10 - i];
			}
			// Points 19 to 43 come from the fixed feature table and do not depend on rx or ry.
			for (int i = 19; i < facePoints.Length; i++) {
				points[i] = new Vector2(featureXY[(i - 19) * 2], featureXY[(i - 19) * 2 + 1]);
			}
			return points;
		}

		public static string FaceJson(Vector2[] points)
		{
			StringBuilder json = new StringBuilder("{");
			for (int i = 0; i < points.Length; i++) {
				// The names come from facePoints by index, so points may hold at most 44 entries.
				// The invariant culture keeps '.' as the decimal sign. For ModelPoints the output
				// begins {"contour_chin":{"x":100,"y":190},...
				json.Append(i == 0 ? "" : ",").Append('"').Append(facePoints[i]).Append("\":{\"x\":")
					.Append(points[i].x.ToString(CultureInfo.InvariantCulture)).Append(",\"y\":")
					.Append(points[i].y.ToString(CultureInfo.InvariantCulture)).Append('}');
			}
			return json.Append('}').ToString();
		}

		// - - - small helpers for the scene's shape - - -

		static GameObject Obj(string name, GameObject parent, bool active = true)
		{
			// With a null parent the object is a scene root. Otherwise it goes under the parent
			// and is set active or inactive as asked.
			GameObject go = new GameObject(name);
			if (parent != null) {
				go.transform.parent = parent.transform;
			}
			go.SetActive(active);
			return go;
		}

		static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			// PlayerLoop.MakePrefab is given the object, and it gets no parent, so it serves as a
			// template for the lists and for Instantiate.
			PlayerLoop.MakePrefab(go);
			return go;
		}

		static T Add<T>(GameObject parent, string name, bool active = true) where T : Component
		{
			// This always creates a new named child; it never reuses an existing one.
			return Obj(name, parent, active).AddComponent<T>();
		}

		static UILabel Label(GameObject parent, string name, string text = "")
		{
			UILabel label = Add<UILabel>(parent, name);
			label.text = text;
			return label;
		}

		static UIButton Button(GameObject parent, string name, params EventDelegate[] onClick)
		{
			UIButton button = Add<UIButton>(parent, name);
			button.gameObject.AddComponent<UISprite>();
			// With no delegates the button starts with an empty onClick list. Build's make-up loop
			// relies on this and adds its handler afterwards.
			button.onClick.AddRange(onClick);
			return button;
		}

		static GameObject NextArrow(GameObject parent, string name, EventDelegate onClick, EventDelegate onChange)
		{
			UIButton arrow = Button(parent, name, onClick);
			// The arrow's sprite is given zero alpha, so the arrow is a clickable area and a
			// scroll bar.
			arrow.GetComponent<UISprite>().alpha = 0f;
			arrow.gameObject.AddComponent<UIScrollBar>().onChange.Add(onChange);
			return arrow.gameObject;
		}

		static UIScrollView ScrollView(GameObject go, UIScrollView.Movement movement)
		{
			// The UIPanel is added before the UIScrollView on the same object.
			go.AddComponent<UIPanel>();
			UIScrollView view = go.AddComponent<UIScrollView>();
			view.movement = movement;
			return view;
		}

		static UIScrollViewControl List(GameObject go, ScrollViewType type, GameObject item, GameObject noneItem)
		{
			// Every list scrolls vertically. Its rows go under a new child named Grid, laid out by
			// UIGrid.
			ScrollView(go, UIScrollView.Movement.Vertical);
			go.AddComponent<SubPanelPosition>();
			UIScrollViewControl list = go.AddComponent<UIScrollViewControl>();
			list.scrollType = type;
			list.item = item;
			list.noneitem = noneItem;
			list.grid = Obj("Grid", go);
			list.grid.AddComponent<UIGrid>();
			return list;
		}

		static T Tween<T>(GameObject go, EventDelegate onFinished) where T : UITweener
		{
			T tween = go.AddComponent<T>();
			// Every tween defaults to 0.25 s, and callers change duration afterwards. A null
			// onFinished adds no callback.
			tween.duration = 0.25f;
			if (onFinished != null) {
				tween.onFinished.Add(onFinished);
			}
			return tween;
		}

		static EventDelegate On(MonoBehaviour target, string method, params object[] args)
		{
			EventDelegate.Parameter[] parameters = new EventDelegate.Parameter[args.Length];
			for (int i = 0; i < args.Length; i++) {
				// Ready-made Parameters, such as slider value bindings, pass through unchanged.
				// Unity objects are wrapped as object references, and anything else, such as
				// strings, as plain values. The Parameter test must come first.
				if (args[i] is EventDelegate.Parameter parameter) {
					parameters[i] = parameter;
				} else if (args[i] is Object obj) {
					parameters[i] = new EventDelegate.Parameter(obj);
				} else {
					parameters[i] = new EventDelegate.Parameter(args[i]);
				}
			}
			return new EventDelegate(target, method, parameters);
		}

		static Material Mat(string name, string shader)
		{
			Material material = new Material(Shader.Find(shader));
			material.name = name;
			return material;
		}

		static BoneCtrlData Bone(GameObject body, string path, ModifyMethod method, Vector3 baseValue, Vector3 delta)
		{
			Transform parent = body.transform;
			// The path is walked name by name, making any missing link. Bones that share a prefix
			// therefore share the same transforms.
			foreach (string name in path.Split('/')) {
				Transform child = parent.Find(name);
				parent = child != null ? child : Obj(name, parent.gameObject).transform;
			}
			// Position bones start at their base value, and scale bones at the local origin.
			// delta1 and delta2 both take the same delta.
			parent.localPosition = method == ModifyMethod.position ? baseValue : Vector3.zero;
			return new BoneCtrlData { bonePath = path, baseValue = baseValue, delta1 = delta, delta2 = delta, modifyMethod = method };
		}

		static AvatarPart Part(GameObject parts, string name, ControlType type, GameObject page, AvatarController ac,
			int start, int end, string unit, params BoneCtrlData[] bones)
		{
			AvatarPart part = Add<AvatarPart>(parts, name);
			part.part = name;
			part.partDesc = name;
			part.contrlType = type;
			part.startValue = start;
			part.endValue = end;
			part.valueUnit = unit;
			// The bones are appended to the part's boneCtrl list.
			part.boneCtrl.AddRange(bones);
			if (page != null) {
				// A slider row is named after the part and holds a Slider and a Value label. The
				// slider sends the part and its current value to AvatarController.ModifyBody.
				GameObject row = Obj(name, page);
				part.sliderCtrl = Add<UISlider>(row, "Slider");
				part.sliderCtrl.onChange.Add(On(ac, "ModifyBody", part, new EventDelegate.Parameter(part.sliderCtrl, "value")));
				part.labelCurrentValue = Label(row, "Value");
			}
			return part;
		}
	}
}
