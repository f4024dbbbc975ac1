// One short test for each job of shared/JOBS.md, driven through the player's commands.
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

public class JobTests
{
	/// <summary>
	/// The wardrobe's item grid; the tests count its items and click them by position, "#0" being
	/// the first.
	/// </summary>
	const string Clothes = "UI Root/Wardrobe/Clothes/Grid";
	/// <summary>
	/// The background purchase dialog; the buy test reads its Step1 (choose a tier) and Step2
	/// (result) parts below this path.
	/// </summary>
	const string Confirm = "UI Root/BgWindow/Confirm/Content";

	/// <summary>
	/// Checks the state straight after start, before any command: the charge packs' points, the
	/// default background and the main hint.
	/// </summary>
	[Fact]
	public void Start_ShowsConfigDefaultBackgroundAndMainHintOnce()
	{
		using Play play = new Play();
		// The four pack labels are read in pack order, so the values must go 60, 100, 200, 400 for
		// Pack1 to Pack4.
		Assert.Equal(new[] { "60", "100", "200", "400" }, new[] {
			Play.Text("UI Root/Charge/Pack1/Points"), Play.Text("UI Root/Charge/Pack2/Points"),
			Play.Text("UI Root/Charge/Pack3/Points"), Play.Text("UI Root/Charge/Pack4/Points") });
		// With no background chosen, the first child under Background is the clone of the default
		// prefab.
		Assert.Equal("DefaultBackground(Clone)", Play.Find("Background").transform.GetChild(0).name);
		Assert.True(Play.Shown("UI Root/tishi_main"));
		play.Run("click \"UI Root/tishi_main\"");
		// A further check of the same hint after it has been clicked must not bring it back, which
		// is what makes the hint show only once.
		Play.Get<ProjectManager>("Manager").CheckTishi("tishi_main");
		Assert.False(Play.Shown("UI Root/tishi_main"));
	}

	/// <summary>
	/// Signing in with a known session shows the fixture's 300 points on both the main and charge
	/// screens and puts on background 4; an unknown session is ignored.
	/// </summary>
	[Fact]
	public void SignIn_ShowsPointsAppliesBackgroundAndIgnoresUnknownSession()
	{
		using Play play = new Play(points: 300, background: 4);
		// The argument carries a session and the user id 1001, split by a semicolon.
		play.Run("send Manager SetSession s1001;1001");
		play.Until(() => Play.Text("UI Root/Main/Points") == "300" && Play.Background("bg4"));
		Assert.Equal("300", Play.Text("UI Root/Charge/Points"));
		// The wait gives any reply to the unknown session time to land, so the checks below would
		// see a change of points or a message box if one came.
		play.Run("send Manager SetSession nobody;5", "wait 0.3");
		Assert.Equal("300", Play.Text("UI Root/Main/Points"));
		Assert.False(Play.Shown("UI Root/Message"));
	}

	/// <summary>
	/// Walks the wardrobe: category pages, a clothes page and the next one, the placeholder items
	/// that fill a short list, and closing the categories again.
	/// </summary>
	[Fact]
	public void BrowseClothes_PagesPadsAndStepsArrows()
	{
		using Play play = new Play();
		play.Run("click \"UI Root/Wardrobe/ClothesButton\"");
		// The category arrow turns fully opaque once there is a further page of categories to step
		// to.
		play.Until(() => Play.Get<UISprite>("UI Root/Wardrobe/CategoryNext").alpha == 1f);
		play.Run("click \"UI Root/Wardrobe/CategoryNext\"");
		// One step is enough to reach the last page, so the arrow fades out at once.
		Assert.Equal(0f, Play.Get<UISprite>("UI Root/Wardrobe/CategoryNext").alpha);
		OpenCategory(play, "shangyi", 10);
		// Every item's picture must have arrived before the clothes arrow is checked, so the page
		// is fully built.
		play.Until(() => Play.Items(Clothes).All(t => t.GetComponent<UIButtonClothing>().textureObject.mainTexture != null));
		Assert.Equal(1f, Play.Get<UISprite>("UI Root/Wardrobe/ClothNext").alpha);
		play.Run("drag \"UI Root/Wardrobe/Clothes\" 1");
		// Dragging the list by 1 loads the next page: the 10 items of the first page grow to 15.
		play.Until(() => Play.Items(Clothes).Length == 15);
		Assert.True(Play.Get<ModelManager>("Manager/Models/shangyi").GetLoadState());
		play.Run("click \"UI Root/Wardrobe/Back\"", "click \"UI Root/Wardrobe/Categories/Grid/toufa\"");
		play.Until(() => Play.Items(Clothes).Length == 6);
		// The hair category holds 6 items, 2 of them the NoneItem placeholder.
		Assert.Equal(2, Play.Items(Clothes).Count(t => t.name == "NoneItem(Clone)"));
		// A second click on the clothes button closes the category list; the wait lets that finish
		// before the check.
		play.Run("click \"UI Root/Wardrobe/ClothesButton\"", "wait 0.6");
		Assert.False(Play.Shown("UI Root/Wardrobe/Categories"));
	}

	/// <summary>
	/// Tries a top on and off with a signed-in user, then tries one whose bundle is missing.
	/// </summary>
	[Fact]
	public void TryOn_ReplacesClashingAndDefaultsThenTakesOff()
	{
		using (Play play = new Play(signedIn: true)) {
			OpenCategory(play, "shangyi", 10);
			play.Run("click \"" + Clothes + "/#0\"");
			// Putting on top01 must take off the default top, since both fill the same slot.
			play.Until(() => Play.Worn("top01") && !Play.Worn("default_shangyi"));
			Assert.True(Play.Get<Animation>("Avatar/Body").IsPlaying("take"));
			Assert.Equal(1, Play.Find("Avatar").GetComponentsInChildren<ObjectValue>().First(v => v.stringValue == "top01").intValue);
			play.Until(() => PlayerPrefs.GetInt("1001_mission_5") == 1);
			play.Run("click \"" + Clothes + "/#0\"");
			// A second click on the same item takes it off, and the default top returns.
			play.Until(() => !Play.Worn("top01") && Play.Worn("default_shangyi"));
			Assert.Empty(Play.Get<ModelManager>("Manager/Worn").dataList);
		}
		// The top01 bundle is withheld, so the try-on cannot load.
		using (Play play = new Play(missing: "bundle/top01.assetbundle")) {
			OpenCategory(play, "shangyi", 10);
			play.Run("click \"" + Clothes + "/#0\"");
			// The test waits for the spinner to go, the sign that the failed request has ended.
			play.Until(() => !Play.Shown("UI Root/Waiting"));
			Assert.Empty(Play.Get<ModelManager>("Manager/Worn").dataList);
			// The failed load must neither add top01 nor leave a second copy of the default top.
			Assert.Single(Play.Find("Avatar").GetComponentsInChildren<ObjectValue>(), v => v.stringValue == "default_shangyi");
		}
	}

	/// <summary>
	/// Wearing by id: 301 turns out to be dress01, which clashes with both top and bottom.
	/// </summary>
	[Fact]
	public void WearById_PutsOnADressThatClashesWithTopAndBottom()
	{
		using Play play = new Play();
		play.Run("send Manager RequestModelInfo 301");
		play.Until(() => Play.Worn("dress01") && !Play.Worn("default_shangyi") && !Play.Worn("default_xiayi"));
		// The shoe and hair defaults don't clash with a dress and must stay.
		Assert.True(Play.Worn("default_xie") && Play.Worn("default_toufa"));
	}

	/// <summary>
	/// Hair opens its own panel in place of the body panel, and its colour slider tints the hair's
	/// first material only.
	/// </summary>
	[Fact]
	public void Hair_OpensHairPanelClosesBodyPanelAndTints()
	{
		using Play play = new Play();
		// The body panel is opened first so the test can see that putting on hair closes it.
		play.Run("click \"UI Root/Main/Body\"", "wait 0.4");
		OpenCategory(play, "toufa", 6);
		play.Run("click \"" + Clothes + "/#0\"");
		play.Until(() => Play.Worn("hair01") && !Play.Worn("default_toufa") && Play.Shown("UI Root/Hair") && !Play.Shown("UI Root/Body"));
		play.Run("slide \"UI Root/Hair/Color\" 0.6");
		Assert.Equal("金色", Play.Text("UI Root/Hair/ColorName"));
		Material[] materials = Play.Find("Avatar/hair01(Clone)").GetComponent<SkinnedMeshRenderer>().materials;
		// The colours are compared through ToString, so only their printed form must agree.
		Assert.Equal(new Color(0.81f, 0.66f, 0.31f).ToString(), materials[0].color.ToString());
		// The second material keeps its white.
		Assert.Equal(Color.white, materials[1].color);
	}

	/// <summary>
	/// Lists two worn items with their prices, tries to buy each, then takes both off through the
	/// tick boxes.
	/// </summary>
	[Fact]
	public void ClothesWorn_ListsBuysAndTakesOffTicked()
	{
		using Play play = new Play(signedIn: true);
		// Ids 103 and 201 put on top03 and bottom01.
		play.Run("send Manager RequestModelInfo 103");
		play.Until(() => Play.Worn("top03"));
		play.Run("send Manager RequestModelInfo 201");
		play.Until(() => Play.Worn("bottom01"));
		play.Run("click \"UI Root/Main/Worn\"");
		play.Until(() => Play.Items("UI Root/Worn/List/Grid").Length == 2 && Play.Shown("UI Root/tishi_hz"));
		Assert.Equal("¥79.00", Play.Text("UI Root/Worn/List/Grid/#1/Price"));
		// One row has no goods and ends in displayError, the other opens the shop page of goods
		// 9201.
		play.Run("click \"UI Root/Worn/List/Grid/#0/Buy\"", "click \"UI Root/Worn/List/Grid/#1/Buy\"");
		Assert.True(play.Said("android: ControlToMain displayError 暂无此商品"));
		Assert.True(play.Said("android: ControlToMain displayShopGoods 9201"));
		// A press held through the wait switches the list into take-off mode, which shows the
		// take-off controls and each row's tick box.
		play.Run("press \"UI Root/Worn/List/Grid/#0\"", "wait 1.1");
		play.Until(() => Play.Shown("UI Root/Worn/TakeoffCtrls") && Play.Shown("UI Root/Worn/List/Grid/#0/DelBox"));
		play.Run("click \"UI Root/Worn/TakeoffCtrls/SelectAll\"");
		// Select all must tick the second row too, not only the one that was pressed.
		Assert.True(Play.Get<UIToggle>("UI Root/Worn/List/Grid/#1/DelBox").value);
		play.Run("click \"UI Root/Worn/TakeoffCtrls/Takeoff\"", "wait 0.4");
		Assert.False(Play.Worn("top03") || Play.Worn("bottom01"));
		// Both slots fall back to their defaults and the worn panel closes.
		Assert.True(Play.Worn("default_shangyi") && Play.Worn("default_xiayi") && !Play.Shown("UI Root/Worn"));
	}

	/// <summary>
	/// Shop prices, paging and preview, then a preview whose bundle is missing.
	/// </summary>
	[Fact]
	public void BackgroundShop_PricesPagesAndPreviewsThenRestoresDefault()
	{
		using (Play play = new Play()) {
			play.Run("click \"UI Root/Main/Background\"");
			play.Until(() => Play.Items("UI Root/BgWindow/Shop/Grid").Length == 10);
			// Item 0 is free and item 2 costs 200 coins.
			Assert.Equal("免费", Play.Text("UI Root/BgWindow/Shop/Grid/#0/Price"));
			Assert.Equal("200金币", Play.Text("UI Root/BgWindow/Shop/Grid/#2/Price"));
			play.Run("drag \"UI Root/BgWindow/Shop\" 1");
			// Dragging the shop loads the next page: 10 rows become 14.
			play.Until(() => Play.Items("UI Root/BgWindow/Shop/Grid").Length == 14);
			play.Run("click \"UI Root/BgWindow/Shop/Grid/#2/Preview\"");
			play.Until(() => Play.Background("bg3"));
			play.Run("wait 0.3", "click \"UI Root/Preview/Close\"");
			// Closing the preview must put the default background back.
			play.Until(() => !Play.Background("bg3"));
			Assert.Equal("DefaultBackground(Clone)", Play.Find("Background").transform.GetChild(0).name);
		}
		// The bg3 bundle is withheld, so the preview cannot load.
		using (Play play = new Play(missing: "bg/bg3.assetbundle")) {
			play.Run("click \"UI Root/Main/Background\"");
			play.Until(() => Play.Items("UI Root/BgWindow/Shop/Grid").Length == 10);
			play.Run("click \"UI Root/BgWindow/Shop/Grid/#2/Preview\"");
			play.Until(() => !Play.Shown("UI Root/Waiting"));
			// The failed preview adds nothing: the default stays the only child.
			Assert.Equal(1, Play.Find("Background").transform.childCount);
		}
	}

	/// <summary>
	/// With points and a login, picking the second price tier and buying moves to the result step
	/// and takes the price off the points; without a login, buying asks for one.
	/// </summary>
	[Fact]
	public void BuyBackground_ConfirmsTiersTakesPointsOrAsksForLogin()
	{
		using (Play play = new Play(points: 300, signedIn: true)) {
			OpenBackgroundOffer(play, 2);
			Assert.Equal("购    买", Play.Text(Confirm + "/Title"));
			// The first tier shows 10 coins for 7 days, and the popup mark shows that more tiers
			// exist.
			Assert.Equal("10金币/7天", Play.Text(Confirm + "/Step1/Price/Label"));
			Assert.True(Play.Shown(Confirm + "/Step1/PopupMark"));
			play.Run("click \"" + Confirm + "/Step1/Price\"", "click \"" + Confirm + "/Step1/PopupList/Item1\"");
			// Item1 of the popup is the 25-coin, 30-day tier.
			Assert.Equal("25金币/30天", Play.Text(Confirm + "/Step1/Price/Label"));
			play.Run("click \"" + Confirm + "/Step1/Buy\"");
			play.Until(() => Play.Shown(Confirm + "/Step2"));
			Assert.Equal("25金币/30天", Play.Text(Confirm + "/Step2/ResPrice"));
			// 300 points less the 25-coin price leaves 275.
			Assert.Equal("275", Play.Text("UI Root/Main/Points"));
		}
		using (Play play = new Play()) {
			OpenBackgroundOffer(play, 2);
			play.Run("click \"" + Confirm + "/Step1/Buy\"");
			// Without a login nothing is bought; the host is asked to show its login screen.
			Assert.True(play.Said("android: ControlToMain displayLogin"));
		}
	}

	/// <summary>
	/// The owned tab lists 6 backgrounds with their expiry texts; applying one puts it on, and the
	/// list then marks it used.
	/// </summary>
	[Fact]
	public void OwnedBackgrounds_ShowExpiryAndApply()
	{
		using Play play = new Play(signedIn: true);
		play.Run("click \"UI Root/Main/Background\"", "click \"UI Root/BgWindow/Tab2\"");
		string mine = "UI Root/BgWindow/Mine/Grid/";
		play.Until(() => Play.Items("UI Root/BgWindow/Mine/Grid").Length == 6);
		// The first row has no date (it reads "永久"), and the second and third show the two dates
		// given.
		Assert.Equal(new[] { "永久", "2020.01.01", "2033.05.18" }, new[] { Play.Text(mine + "#0/Expire"), Play.Text(mine + "#1/Expire"), Play.Text(mine + "#2/Expire") });
		// Row #1, the one with the earlier date, cannot be applied.
		Assert.False(Play.Get<UIButton>(mine + "#1/Apply").isEnabled);
		play.Run("wait 0.3", "click \"" + mine + "#0/Apply\"");
		// Applying row #0 puts on bg4 and closes the window.
		play.Until(() => Play.Background("bg4") && !Play.Shown("UI Root/BgWindow"));
		play.Run("click \"UI Root/Main/Background\"", "click \"UI Root/BgWindow/Tab2\"");
		play.Until(() => Play.Shown(mine + "#0/Used"));
		// The background now in use is marked used, and its Apply button is off.
		Assert.False(Play.Get<UIButton>(mine + "#0/Apply").isEnabled);
	}

	/// <summary>
	/// With a login, Pack3 opens the pay window with its text; without one, the host is asked for a
	/// login and no pay window opens.
	/// </summary>
	[Fact]
	public void ChargeCoins_OpensPayWindowOrAsksForLogin()
	{
		using (Play play = new Play(signedIn: true)) {
			play.Run("click \"UI Root/Main/Charge\"", "wait 0.3", "click \"UI Root/Charge/Pack3\"");
			play.Until(() => Play.Shown("UI Root/Pay"));
			// Pack3's 200 coins and its price of 10 appear in the two lines of the pay window.
			Assert.Equal("你确定要购买200个金币，", Play.Text("UI Root/Pay/Desc1"));
			Assert.Equal("需要支付10元！", Play.Text("UI Root/Pay/Desc2"));
		}
		using (Play play = new Play()) {
			play.Run("click \"UI Root/Main/Charge\"", "wait 0.3", "click \"UI Root/Charge/Pack1\"");
			Assert.True(play.Said("android: ControlToMain displayLogin") && !Play.Shown("UI Root/Pay"));
		}
	}

	/// <summary>
	/// Sliders set their labels, the animation clip, a bone's scale and the avatar's height; Next
	/// and Prev switch pages.
	/// </summary>
	[Fact]
	public void BodyShape_SlidersSetLabelsBonesClipsAndPages()
	{
		using Play play = new Play();
		play.Run("click \"UI Root/Main/Body\"");
		play.Until(() => Play.Shown("UI Root/tishi_size"));
		Assert.Equal("170cm", Play.Text("UI Root/Body/Page1/height/Value"));
		// Height at 1 and the leg at 1 are pushed to the end; chest moves from its default to the
		// middle.
		play.Run("slide \"UI Root/Body/Page1/height/Slider\" 1", "slide \"UI Root/Body/Page1/leg_3/Slider\" 1", "slide \"UI Root/Body/Page1/chest/Slider\" 0.5");
		// Height reads 170cm at the default and 190cm at 1.
		Assert.Equal("190cm", Play.Text("UI Root/Body/Page1/height/Value"));
		Assert.Equal("D", Play.Text("UI Root/Body/Page1/chest/Value"));
		Assert.Equal(1f, Play.Get<Animation>("Avatar/Body")["height"].clip.sampledTime);
		// The leg slider at 1 stretches the left leg bone's z scale to 1.1.
		Assert.Equal(1.1f, Play.Find("Avatar/Body/Bip/Pelvis/LegL").transform.localScale.z, 3);
		// After these changes the avatar's y position is 0.012.
		Assert.Equal(0.012f, Play.Find("Avatar").transform.localPosition.y, 4);
		play.Run("click \"UI Root/Body/Next\"");
		Assert.True(Play.Shown("UI Root/Body/Page2") && !Play.Shown("UI Root/Body/Page1"));
		play.Run("click \"UI Root/Body/Prev\"");
		Assert.True(Play.Shown("UI Root/Body/Page1"));
	}

	/// <summary>
	/// Saving, loading, selecting and creating body records with a login, then saving without one.
	/// </summary>
	[Fact]
	public void BodyRecords_CreateSaveSelectAndLoad()
	{
		using (Play play = new Play(signedIn: true)) {
			play.Run("click \"UI Root/Main/Body\"", "wait 0.3", "click \"UI Root/Body/Save\"");
			// A first save has no record id yet, so it goes out as -1 with the default slider
			// values and ends with a path.
			play.Until(() => play.lines.Any(l => l.StartsWith("android: ControlToMain saveBodyInfo -1;0.5|0.5|0.5|0.25|0.5|0.5|0.5|0;")));
			// The last field after the semicolons is the path of the saved file, which must exist.
			string path = play.lines.First(l => l.Contains("saveBodyInfo")).Split(';').Last();
			Assert.True(File.Exists(path));
			play.Run("send Manager SetBodyInfo 7;0.5|1|0.5|0.75|0.5|0.5|0.5|0");
			// The loaded values show as the labels: height 1 reads 190cm and chest 0.75 reads E.
			Assert.Equal("190cm", Play.Text("UI Root/Body/Page1/height/Value"));
			Assert.Equal("E", Play.Text("UI Root/Body/Page1/chest/Value"));
			play.Run("click \"UI Root/Body/Save\"", "click \"UI Root/Body/Select\"");
			// Saving data that has not changed since it was loaded ends in a displayError, while
			// Select still opens the record list.
			Assert.True(play.Said("android: ControlToMain displayError 您没动过体型数据") && play.Said("android: ControlToMain displayBodySelect"));
			play.Run("slide \"UI Root/Body/Page1/height/Slider\" 0.5", "click \"UI Root/Body/Select\"", "click \"UI Root/Body/Create\"");
			// After a slider change, Select and Create each ask whether to save first.
			Assert.True(play.Said("android: ControlToMain displaySaveQuestDlg select") && play.Said("android: ControlToMain displaySaveQuestDlg create"));
			// Clearing the changed flag lets Create go ahead without asking.
			Play.Get<AvatarController>("Avatar").isBodyInfoModified = false;
			play.Run("click \"UI Root/Body/Create\"");
			Assert.Equal("B", Play.Text("UI Root/Body/Page1/chest/Value"));
			// Create resets to the defaults (chest back to B) and leaves no record id.
			Assert.Equal(-1, Play.Get<AvatarController>("Avatar").bodyInfoId);
		}
		using (Play play = new Play()) {
			play.Run("click \"UI Root/Main/Body\"", "wait 0.3", "click \"UI Root/Body/Save\"");
			Assert.True(play.Said("android: ControlToMain displayLogin"));
		}
	}

	/// <summary>
	/// Fitting the face to photo points moves its bones to the sample points, picks a preset, zooms
	/// the camera in and makes a face texture from the photo.
	/// </summary>
	[Fact]
	public void FaceFitting_MovesBonesPicksPresetZoomsAndUsesPhotoTexture()
	{
		using Play play = new Play();
		play.Run("click \"UI Root/Main/Markup\"");
		Assert.True(play.Said("android: ControlToMain requestFaceInfo"));
		string photo = Path.Combine(Application.persistentDataPath, "face_photo.png");
		// The photo file goes where the app may write, under the name the SetFaceInfo message
		// gives.
		File.WriteAllBytes(photo, File.ReadAllBytes(Path.Combine(Game.RepoRoot(), "stubs/Server/data/markup/chuncai_1.png")));
		Vector2[] longFace = AppScene.PhotoPoints();
		// The first 19 points are stretched about (220, 280), narrower by 0.7 and taller by 1.4: a
		// point at (320, 380) becomes (290, 420).
		for (int i = 0; i < 19; i++) {
			longFace[i] = new Vector2(220 + (longFace[i].x - 220) * 0.7f, 280 + (longFace[i].y - 280) * 1.4f);
		}
		Play.Get<FaceController>("Avatar").sampleFaceInfo[0].samples = new Vector2[9];
		// The message holds the photo's name, two empty fields and the point list as JSON.
		play.Run("send Manager SetFaceInfo face_photo.png;;;" + AppScene.FaceJson(longFace));
		play.Until(() => Play.FaceTexture() != null && Play.Shown("UI Root/Markup"));
		FaceController face = Play.Get<FaceController>("Avatar");
		// The fitting sets the first body part's slider to 0.8.
		Assert.Equal(0.8f, Play.Get<AvatarController>("Avatar").avatarPart[0].currentSliderValue);
		// Each face bone must sit exactly at the current offset of its sample point.
		Assert.Equal(face.samplePointInfo[35].currOffset, Play.Find("Avatar/Body/Bip/Head/Nose/N0").transform.localPosition);
		Assert.Equal(face.samplePointInfo[43].currOffset, Play.Find("Avatar/Body/Bip/Head/Nose/N1").transform.localPosition);
		Assert.Equal(face.samplePointInfo[10].currOffset, Play.Find("Avatar/Body/Bip/Head/Face/P10").transform.localPosition);
		// The stretched face moves point 0 below its default height.
		Assert.True(Play.Find("Avatar/Body/Bip/Head/Face/P0").transform.localPosition.y < face.samplePointInfo[0].defaultOffset.y);
		Assert.Equal(32, Play.FaceTexture().width);
		Assert.Equal(AvatarState.Markup, Play.Get<AvatarController>("Avatar").GetAvatarState());
		// In markup state the main camera stands at the near camera's position.
		Assert.True(Play.Find("Main Camera").transform.position == Play.Find("CameraNear").transform.position);
	}

	/// <summary>
	/// Putting on lips and lenses changes the face and eye textures; Back undoes both, leaves
	/// markup and sends the camera back.
	/// </summary>
	[Fact]
	public void MakeUp_BlendsLayerMarksChoiceAndBackRestores()
	{
		using Play play = new Play();
		play.Run("click \"UI Root/Main/Test\"");
		play.Until(() => Play.FaceTexture() != null && Play.Shown("UI Root/Markup"));
		// With row 0 at the bottom, index 20 * 128 + 60 = 2620 is row 20, column 60 of a texture
		// 128 wide.
		Color32 skin = Play.FaceTexture().GetPixels32()[20 * 128 + 60];
		play.Run("click \"UI Root/Markup/Categories/chuncai\"", "click \"UI Root/Markup/Panels/chuncai/Item2\"");
		// Choosing an item marks it chosen, and only the lip panel is open.
		Assert.True(Play.Shown("UI Root/Markup/Panels/chuncai/Item2/Chosen") && !Play.Shown("UI Root/Markup/Panels/fendi"));
		// The category button of the current choice takes this tint.
		Assert.Equal(new Color(1.0f, 0.588f, 0.588f), Play.Get<UIButton>("UI Root/Markup/Categories/chuncai").defaultColor);
		// The lip colour is blended into the face texture, so the sampled pixel changes.
		play.Until(() => !Play.FaceTexture().GetPixels32()[20 * 128 + 60].Equals(skin));
		play.Run("click \"UI Root/Markup/Categories/meitong\"", "click \"UI Root/Markup/Panels/meitong/Item1\"");
		// The lens darkens the eye texture until its mean red drops below 250.
		play.Until(() => Game.Mean(EyeTexture()).r < 250);
		Texture2D eye = EyeTexture();
		play.Run("wait 0.3", "click \"UI Root/Markup/Categories/chuncai\"");
		play.game.Run("click \"UI Root/Markup/Panels/chuncai/Item1\"");
		play.Run("click \"UI Root/Markup/Back\"");
		// Back must put the skin pixel back and close the markup panel.
		play.Until(() => Play.FaceTexture().GetPixels32()[20 * 128 + 60].Equals(skin) && !Play.Shown("UI Root/Markup"));
		play.Run("wait 0.3");
		Assert.Equal(skin, Play.FaceTexture().GetPixels32()[20 * 128 + 60]);
		// The eye texture kept after the lens choice must now compare equal to null.
		Assert.True(eye == null);
		Assert.Equal(AvatarState.Normal, Play.Get<AvatarController>("Avatar").GetAvatarState());
		// Leaving markup sends the camera back to the far position.
		play.Until(() => Play.Find("Main Camera").transform.position == Play.Find("CameraFar").transform.position);
	}

	/// <summary>
	/// Photo mode hides the main screen and shows the share hint; each of its three buttons hides
	/// the photo screen, sends the host a screenshot path that must exist, and brings the screen
	/// back.
	/// </summary>
	[Fact]
	public void Photo_ShareArticleSaveWriteScreenshots()
	{
		using Play play = new Play();
		play.Run("click \"UI Root/Main/Photo\"");
		Assert.True(Play.Shown("UI Root/Photo") && !Play.Shown("UI Root/Main") && Play.Shown("UI Root/tishi_share"));
		foreach (string button in new[] { "Share", "Article", "Save" }) {
			play.Run("click \"UI Root/Photo/" + button + "\"");
			Assert.False(Play.Shown("UI Root/Photo"));
			string said = "android: ControlToMain proc" + button + " ";
			play.Until(() => play.lines.Any(l => l.StartsWith(said)));
			// The text after the command and a space is the screenshot's path.
			Assert.True(File.Exists(play.lines.Last(l => l.StartsWith(said)).Substring(said.Length)));
			Assert.True(Play.Shown("UI Root/Photo"));
		}
	}

	/// <summary>
	/// Five main buttons each send one host command, in click order and nothing else, and only the
	/// Quit button sets the quit flag.
	/// </summary>
	[Fact]
	public void AndroidScreensAndExit()
	{
		using Play play = new Play();
		play.Run("click \"UI Root/Main/Shop\"", "click \"UI Root/Main/MyInfo\"", "click \"UI Root/Main/Society\"",
			"click \"UI Root/Main/ExpertTest\"", "click \"UI Root/Main/Exit\"");
		Assert.Equal(new[] { "displayShopMain", "displayMyInfo", "displaySociety", "displayExpertTest", "exitApplication" },
			play.lines.Where(l => l.StartsWith("android: ")).Select(l => l.Substring("android: ControlToMain ".Length)));
		// The Exit button only tells the host; it does not end the app.
		Assert.False(PlayerLoop.quit);
		play.Run("click \"UI Root/Quit\"");
		Assert.True(PlayerLoop.quit);
	}

	/// <summary>
	/// One finger turns the avatar and moves the camera up and down, two fingers zoom, a tap plays
	/// a touch clip, and in markup state a turn does nothing.
	/// </summary>
	[Fact]
	public void TouchAvatar_TurnsMovesCameraZoomsAndTaps()
	{
		using Play play = new Play();
		Transform camera = Play.Find("Main Camera").transform;
		play.Run("touch 500 900 40 0");
		// A sideways move of 40 turns the avatar to a yaw of 140 degrees.
		Assert.Equal(140f, Play.Find("Avatar").transform.eulerAngles.y, 3);
		play.Run("touch 500 900 0 60");
		Assert.Equal(0.07f, camera.position.y, 4);
		play.Run("touch 500 900 0 -2000");
		// A move of -2000 sets the camera height to 0.15.
		Assert.Equal(0.15f, camera.position.y, 4);
		// The second finger starts at x 600 and moves to 1000 while the first stays at 400, so the
		// fingers go from 200 to 600 apart.
		play.Run("touch 400 900 0 0 600 900 Began", "touch 400 900 0 0 1000 900 Moved");
		Assert.Equal(-0.05f, camera.position.z, 4);
		play.Run("tap Avatar");
		Animation anim = Play.Get<Animation>("Avatar/Body");
		// Either of the two touch clips may play.
		Assert.True(anim.IsPlaying("touch1") || anim.IsPlaying("touch2"));
		Play.Get<AvatarController>("Avatar").SetAvatarState(AvatarState.Markup);
		play.Run("touch 500 900 40 0");
		// In markup state the same move leaves the yaw at 140.
		Assert.Equal(140f, Play.Find("Avatar").transform.eulerAngles.y, 3);
	}

	/// <summary>
	/// An unknown id brings a message box that hides the main screen until closed, the spinner goes
	/// through all its frames, and a request that cannot reach the server still takes the spinner
	/// away.
	/// </summary>
	[Fact]
	public void Messages_ShowRefusalUntilClosedAndSpinnerTurns()
	{
		using Play play = new Play();
		play.Run("send Manager RequestModelInfo 999");
		play.Until(() => Play.Shown("UI Root/Message"));
		Assert.Equal("系统通知", Play.Text("UI Root/Message/Title"));
		Assert.Equal("服装不存在", Play.Text("UI Root/Message/Content"));
		Assert.False(Play.Shown("UI Root/Main"));
		play.Run("wait 0.3", "click \"UI Root/Message/Close\"");
		play.Until(() => !Play.Shown("UI Root/Message") && Play.Shown("UI Root/Main"));
		Play.Get<UIController>("UI Root").DisplayWaitingObject();
		var names = new System.Collections.Generic.HashSet<string>();
		// Each frame's sprite name goes into the set; the condition holds only when a new name
		// completes all seven, netload_0 to netload_6.
		play.Until(() => names.Add(Play.Get<UISprite>("UI Root/Waiting/Spinner").spriteName) && names.IsSupersetOf(
			Enumerable.Range(0, 7).Select(i => "netload_" + i)));
		// Port 1 on this machine normally has nothing listening, so the request fails.
		Play.Get<InterfaceManager>("Manager").apiIP = "127.0.0.1:1";
		play.Run("send Manager RequestModelInfo 101");
		play.Until(() => !Play.Shown("UI Root/Waiting"));
	}

	/// <summary>
	/// Home must close whichever panel is open, the background window and the worn list alike.
	/// </summary>
	[Fact]
	public void Home_ClosesOpenPanels()
	{
		using Play play = new Play(signedIn: true);
		play.Run("click \"UI Root/Main/Background\"", "wait 0.3");
		play.Run("click \"UI Root/Home\"", "wait 0.3");
		play.Run("click \"UI Root/Main/Worn\"", "wait 0.3");
		play.Run("click \"UI Root/Home\"", "wait 0.3");
		Assert.False(Play.Shown("UI Root/BgWindow") || Play.Shown("UI Root/Worn"));
		Assert.True(Play.Shown("UI Root/Main"));
	}

	// - - - helpers - - -

	static void OpenCategory(Play play, string category, int items)
	{
		// The wait lets the category list open before one is clicked.
		play.Run("click \"UI Root/Wardrobe/ClothesButton\"", "wait 0.6", "click \"UI Root/Wardrobe/Categories/Grid/" + category + "\"");
		// The item count serves as the sign that the category has loaded.
		play.Until(() => Play.Items(Clothes).Length == items);
	}

	static void OpenBackgroundOffer(Play play, int item)
	{
		play.Run("click \"UI Root/Main/Background\"");
		play.Until(() => Play.Items("UI Root/BgWindow/Shop/Grid").Length == 10);
		play.Run("click \"UI Root/BgWindow/Shop/Grid/#" + item + "/Buy\"");
	}

	static Texture2D EyeTexture()
	{
		// The eye's first material holds the lens texture; the cast gives null when there is none.
		return Play.Find("Avatar/Body/Eye").GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture as Texture2D;
	}
}
