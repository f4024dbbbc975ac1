// One short test for each job of shared/JOBS.md, driven through the player's commands.
using UnityEngine;
using Xunit;

public class JobTests
{
	[Fact]
	public void Start_ShowsConfigDefaultBackgroundAndMainHintOnce()
	{
		using Play play = new Play();
		Assert.Equal(new[] { "60", "100", "200", "400" }, new[] {
			Play.Text("UI Root/Charge/Pack1/Points"), Play.Text("UI Root/Charge/Pack2/Points"),
			Play.Text("UI Root/Charge/Pack3/Points"), Play.Text("UI Root/Charge/Pack4/Points") });
		Assert.Equal("DefaultBackground(Clone)", Play.Find("Background").transform.GetChild(0).name);
		Assert.True(Play.Shown("UI Root/tishi_main"));
		play.Run("click \"UI Root/tishi_main\"");
		Get<ProjectManager>("Manager").CheckTishi("tishi_main");
		Assert.False(Play.Shown("UI Root/tishi_main"));
	}

	static T Get<T>(string path) where T : Component => Play.Get<T>(path);
}
