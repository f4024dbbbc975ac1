// Tests of the rules that the jobs rest on: garments that clash and defaults that return, paging's
// end, body labels, the face fit, the make-up blend, the confirm dialog's tiers, the server's refusals
// and the expiry dates.
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its own Play, so every test starts from fresh data and a fresh scene, and
/// disposing it puts the output back on the console.
/// </summary>
public class RuleTests
{
	[Fact]
	public void Garments_ClashBothWaysKeepCompatibleOnesAndDefaultsReturn()
	{
		using Play play = new Play();
		play.Run("send Manager RequestModelInfo 101");
		play.Until(() => Play.Worn("top01"));
		// Adding 401 must leave top01 on: the two garments are compatible, while 301 below clashes
		// with top01 and with the lower default.
		play.Run("send Manager RequestModelInfo 401");
		play.Until(() => Play.Worn("coat01"));
		Assert.True(Play.Worn("top01"));
		play.Run("send Manager RequestModelInfo 301");
		play.Until(() => Play.Worn("dress01") && !Play.Worn("top01") && !Play.Worn("default_xiayi"));
		Assert.True(Play.Worn("coat01"));
		// Sending the same id again takes the garment off, and the defaults it had displaced come
		// back.
		play.Run("send Manager RequestModelInfo 301");
		play.Until(() => !Play.Worn("dress01") && Play.Worn("default_shangyi") && Play.Worn("default_xiayi"));
		play.Run("send Manager RequestModelInfo 501");
		play.Until(() => Play.Worn("shoe01") && !Play.Worn("default_xie"));
		play.Run("send Manager RequestModelInfo 501");
		play.Until(() => !Play.Worn("shoe01") && Play.Worn("default_xie"));
		// Exactly one child valued 19 must remain, so the toggling above left no duplicate behind.
		Assert.Single(Play.Find("Avatar").GetComponentsInChildren<ObjectValue>(), v => v.intValue == 19);
	}

	[Fact]
	public void Paging_StopsAskingAfterTheLastPage()
	{
		using Play play = new Play();
		play.Run("click \"UI Root/Main/Background\"");
		play.Until(() => Play.Items("UI Root/BgWindow/Shop/Grid").Length == 10);
		// A half drag must not fetch another page; the wait gives a wrongly sent request time to
		// show up before the count is checked.
		play.Run("drag \"UI Root/BgWindow/Shop\" 0.5", "wait 0.2");
		Assert.Equal(10, Play.Items("UI Root/BgWindow/Shop/Grid").Length);
		play.Run("drag \"UI Root/BgWindow/Shop\" 1");
		// A full drag loads the second page, which holds 4 items, giving 10 + 4 = 14.
		play.Until(() => Play.Items("UI Root/BgWindow/Shop/Grid").Length == 14);
		play.Run("drag \"UI Root/BgWindow/Shop\" 1", "wait 0.3");
		Assert.Equal(14, Play.Items("UI Root/BgWindow/Shop/Grid").Length);
		// After the last page, further drags ask for nothing, so the loaded page count stays at 2.
		Assert.Equal(2, Play.Get<BackgroundManager>("Manager/Backgrounds").GetLoadedPageNum());
	}

	[Fact]
	public void BodyLabels_CupAndColourStopAtTheEnds()
	{
		using Play play = new Play();
		play.Run("click \"UI Root/Main/Body\"", "slide \"UI Root/Body/Page1/chest/Slider\" 1");
		Assert.Equal("G", Play.Text("UI Root/Body/Page1/chest/Value"));
		// Called directly to reach the hair group without a click path.
		Play.Get<MainGroupUIController>("UI Root").PlayTween_GroupHair();
		play.Run("slide \"UI Root/Hair/Color\" 1");
		Assert.Equal("红色", Play.Text("UI Root/Hair/ColorName"));
		// At the slider's far end, both the name and the colour must hold at the last entry rather
		// than run past it.
		Assert.Equal(new Color(0.7f, 0.15f, 0.1f), Play.Find("Avatar/default_toufa").GetComponent<SkinnedMeshRenderer>().materials[0].color);
		play.Run("slide \"UI Root/Hair/Color\" 0");
		Assert.Equal("黑色", Play.Text("UI Root/Hair/ColorName"));
	}

	[Fact]
	public void FaceFit_NormalisesPresets()
	{
		using Play play = new Play();
		Vector2[] preset = Play.Get<FaceController>("Avatar").sampleFaceInfo[1].samples;
		Assert.Equal(Vector2.zero, preset[0]);
		// After normalising, preset 1's first sample sits at the origin and its tenth at 70.71 on
		// both axes, checked to two decimals.
		Assert.Equal(70.71f, preset[9].x, 2);
		Assert.Equal(70.71f, preset[9].y, 2);
	}

	[Fact]
	public void MakeUp_BlendsByAlphaAndClipsAtTheEdge()
	{
		using Play play = new Play();
		MarkupGroupManager markup = Play.Get<MarkupGroupManager>("Manager");
		// Shifting the lip layer to x 120 makes pixel (row 20, column 125) fall inside it, while
		// column 119 lies outside.
		markup.markupInfo[2].deltaX = 120;
		play.Run("click \"UI Root/Main/Test\"");
		play.Until(() => Play.FaceTexture() != null);
		play.Run("click \"UI Root/Markup/Categories/chuncai\"", "click \"UI Root/Markup/Panels/chuncai/Item1\"");
		play.Until(() => markup.markupInfo[2].texture != null && Play.FaceTexture().GetPixels32()[20 * 128 + 125].r != 230);
		Color32 layer = markup.markupInfo[2].texture.GetPixels32()[0];
		float alpha = layer.a / 256.0f;
		Color32 blended = Play.FaceTexture().GetPixels32()[20 * 128 + 125];
		// The expected value is base × (1 − a/256) + layer × a/256, truncated by the byte cast;
		// with a = 128 and layer red 100, that gives 230 × 0.5 + 100 × 0.5 = 165.
		Assert.Equal((byte)(230 * (1 - alpha) + layer.r * alpha), blended.r);
		Assert.Equal((byte)(160 * (1 - alpha) + layer.b * alpha), blended.b);
		// Column 119 keeps its base red of 230, so nothing is drawn beyond the layer's edge.
		Assert.Equal(230, Play.FaceTexture().GetPixels32()[20 * 128 + 119].r);
	}

	[Fact]
	public void ConfirmDialog_ListsPricedTiersAndFreeAsTier4()
	{
		using Play play = new Play();
		string confirm = "UI Root/BgWindow/Confirm/Content/Step1/";
		play.Run("click \"UI Root/Main/Background\"");
		play.Until(() => Play.Items("UI Root/BgWindow/Shop/Grid").Length == 10);
		play.Run("click \"UI Root/BgWindow/Shop/Grid/#4/Buy\"");
		Assert.Equal(new[] { "10金币/7天", "60金币/90天", "150金币/永久" },
			Enumerable.Range(0, 3).Select(i => Play.Text(confirm + "PopupList/Item" + i)));
		// The three priced tiers carry values 1, 3 and 4; the list is sized to 170 for them, and
		// the unused fourth row stays hidden.
		Assert.Equal(new[] { 1, 3, 4 }, Enumerable.Range(0, 3).Select(i => Play.Get<ObjectValue>(confirm + "PopupList/Item" + i).intValue));
		Assert.Equal(170, Play.Get<UISprite>(confirm + "PopupList").height);
		Assert.False(Play.Find(confirm + "PopupList/Item3").activeSelf);
		play.Run("click \"UI Root/BgWindow/Confirm/Content/Close\"", "click \"UI Root/BgWindow/Shop/Grid/#0/Buy\"");
		Assert.Equal("免费", Play.Text(confirm + "Price/Label"));
		// A free background still carries tier 4, and it shows no popup mark, so clicking the
		// price opens no list.
		Assert.Equal(4, Play.Get<ObjectValue>(confirm + "Price").intValue);
		Assert.False(Play.Shown(confirm + "PopupMark"));
		play.Run("click \"" + confirm + "Price\"");
		Assert.False(Play.Shown(confirm + "PopupList"));
	}

	[Fact]
	public void ServerRefusals_ShortPointsExpiredAndUnknownSession()
	{
		using Play play = new Play(signedIn: true);
		InterfaceManager api = Play.Get<InterfaceManager>("Manager");
		ProjectManager manager = Play.Get<ProjectManager>("Manager");
		play.Run("click \"UI Root/Main/Background\"");
		play.Until(() => Play.Items("UI Root/BgWindow/Shop/Grid").Length == 10);
		play.Run("click \"UI Root/BgWindow/Shop/Grid/#2/Buy\"", "click \"UI Root/BgWindow/Confirm/Content/Step1/Buy\"");
		play.Until(() => Play.Shown("UI Root/BgWindow/Confirm/Content/Step3"));
		// The user signed in with 0 points, so the purchase is refused and the balance stays at 0.
		Assert.Equal("金币不足", Play.Text("UI Root/BgWindow/Confirm/Content/Step3/ResMessage"));
		Assert.Equal("0", Play.Text("UI Root/Main/Points"));
		api.RequestAPI_ActiveBackground(manager.session, 3);
		play.Until(() => Play.Shown("UI Root/Message"));
		Assert.Equal("背景已过期", Play.Text("UI Root/Message/Content"));
		// The wait lets the unknown session take hold before the next request, which the server
		// then refuses by sending the login prompt to the host.
		play.Run("send Manager SetSession nobody;5", "wait 0.2");
		api.RequestAPI_ActiveBackground(manager.session, 4);
		play.Until(() => play.Said("android: ControlToMain displayLogin"));
	}

	[Fact]
	public void ExpiryDates_AreFormattedInChinaTime()
	{
		// The culture is fixed so that date separators do not depend on the machine running the
		// test.
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		// Timestamp 2000000000 is 03:33:20 UTC; shown at UTC+8 it is 11:33:20. Mode 1 gives the
		// date alone, and mode 0 gives the date and time.
		Assert.Equal("2033.05.18", InterfaceManager.ConvertTimestampToDateString(2000000000, 1));
		Assert.Equal("2033/05/18 11:33:20", InterfaceManager.ConvertTimestampToDateString(2000000000, 0));
	}
}
