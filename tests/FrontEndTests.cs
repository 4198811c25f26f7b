// The front end: the title menu, the name entry up to the connect and STOP, the intro butterfly,
// and HUDFPS with GUISpeedTestScript, through the player's own scenes.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class FrontEndTests : IDisposable
{
	// Screen and quality are engine-wide; put them back for the tests that follow
	public void Dispose() { Screen.SetResolution(1024, 768, false); QualitySettings.SetQualityLevel(3); }

	/// <summary>Clicks a menu button and waits until the menu it leads to is laid out.</summary>
	static void Pick(string text) { TestHost.Click(text); TestHost.Frames(2); }

	static string Field() { return EngineHost.ScreenItems().Single(i => i.kind == "textarea").text; }

	[Fact]
	public void TitleMenuLeadsToHelpOptionsAndTheMakersPage()
	{
		var output = TestHost.Fresh();
		TestHost.Splash();
		TestHost.Click("MELVATRO"); TestHost.Click("MELVATRO");
		Assert.Equal(2, Regex.Matches(output.ToString(), @"\[open\] http://www\.melvatro\.example/").Count);
		Pick("INSTRUCTIONS");
		TestHost.Item("ARROW KEYS to FLY/WALK");
		Pick("BACK"); Pick("OPTIONS"); Pick("RESOLUTION"); Pick("800x600");
		Assert.Equal(800, Screen.width); Assert.Equal(600, Screen.height);
		Pick("QUALITY"); Pick("1 Star");
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Pick("BACK");
		Assert.Equal("Splash", GameScript.gState);
		TestHost.Item("INSTRUCTIONS");
	}

	[Fact]
	public void NameEntryFiltersChecksSavesAndPreloadsTheName()
	{
		TestHost.Fresh();
		TestHost.Splash();
		Pick("PLAY");
		TestHost.Type("B"); Pick("PLAY");
		Assert.Equal("Choose name", GameScript.gState);
		TestHost.Type("ob!7");
		Assert.Equal("Bob7", Field());
		TestHost.Type("sexsexsexsex");
		Assert.Equal("Bob7sexsexsexse", Field());
		TestHost.Click("PLAY"); TestHost.Frames(1);
		Assert.Equal("rudeness is banned", Field());
		Assert.Equal("Choose name", GameScript.gState);
		for (int n = 0; n < 15; n++) TestHost.Press(KeyCode.Backspace);
		TestHost.Type("Bob7\n");
		Assert.Equal("Waiting", GameScript.gState);
		Assert.Equal("Bob7", PlayerPrefs.GetString("ButterflyName"));
		TestHost.Frames(30); // the STOP button slides in from below
		Pick("STOP");
		Assert.Equal("Splash", GameScript.gState);

		EngineHost.Quit();
		string prefs = PlayerPrefs.path;
		TestHost.Fresh();
		PlayerPrefs.path = prefs;
		TestHost.Splash();
		Pick("PLAY");
		Assert.Equal("Bob7", Field());
	}

	[Fact]
	public void IntroButterflyGetsItsOwnIdleSpeed()
	{
		TestHost.Fresh();
		TestHost.Splash();
		AnimationState idle = GameObject.Find("IntroButterfly").animation["idle"];
		float start = idle.time;
		TestHost.Frames(50);
		Assert.InRange(idle.speed, 0.1f, 2f);
		Assert.NotEqual(1f, idle.speed);
		Assert.Equal(idle.speed, idle.time - start, 3);
	}

	[Fact]
	public void FpsTextAndSpeedTestCountersShow()
	{
		TestHost.Fresh();
		HUDFPS.format = null;
		TestHost.Splash();
		new GameObject("SpeedTest").AddComponent<GUISpeedTestScript>();
		TestHost.Frames(30);
		Assert.Equal("50.00 FPS", HUDFPS.format);
		var texts = EngineHost.ScreenItems().Select(i => i.text).ToList();
		Assert.Contains("Update:30", texts);
		Assert.Contains("GUI:30", texts);
		Assert.Contains("FixedUpdate:30", texts);
	}
}
