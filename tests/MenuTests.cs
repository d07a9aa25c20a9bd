/*
 * Drives the menu scene the way a player would, through Play, then checks what the game left
 * behind: the prefs file, the selected model, lines in the frame listing, printed URLs, loaded
 * scenes and sign-in state. Each test opens with Play.Start and two frames, so the menu has been
 * updated at least once before anything is tapped or clicked. All state lives in static classes,
 * and Play.Start resets it. This is why the assembly runs these tests one at a time.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 8: launch, the menu and the way into a round.</summary>
public class MenuTests
{
	[Fact]
	public void FirstLaunchWritesDefaultsAndLaterLaunchesReadThemBack()
	{
		// A temporary name whose file is deleted at once, so the first launch finds no file and
		// PlayerPrefs.Load starts from an empty dictionary.
		string prefs = Path.GetTempFileName();
		File.Delete(prefs);
		Play.Start(prefs: prefs);
		Play.Frames(2);
		// Each PlayerPrefs set rewrites the file straight away, so the defaults from the first
		// launch can be read from disk without any save call.
		string saved = File.ReadAllText(prefs);
		Assert.Contains("\"_BGEGV_\":\"v1.0\"", saved);
		Assert.Contains("\"_RBSC_09\":\"0\"", saved);
		Assert.Contains("\"_GOMO_\":\"1\"", saved);
		Assert.Contains("\"_BGE_N1\":\"1\"", saved);

		// These go into the same file, and the second start loads it again; the asserts then show
		// the game reads stored values instead of writing its defaults over them.
		PlayerPrefs.SetInt("_RBSC_00", 4200);
		PlayerPrefs.SetInt("_GOCI_", 1);
		Play.Start(prefs: prefs);
		Play.Frames(2);
		Assert.Equal(4200, ScoreManager.Instance.GetScore(0));
		Assert.True(GameOptions.CameraInverted);
		File.Delete(prefs);
	}

	[Fact]
	public void LeftAndRightWrapAroundTheModelsAndASwipeTurnsIt()
	{
		Play.Start();
		Play.Frames(2);
		// Play.Start sets the selection to 0, so Left landing on 1 and Right then landing back on
		// 0 shows how the selection steps between models.
		Play.Tap(GameMain.Instance.MenuCamera, "/MenuButtons/Left");
		Assert.Equal(1, GameOptions.SelectedCharacter);
		Assert.True(Play.Shows("seen: Character2 at 5.1 m"));

		Play.Click("Right");
		Assert.Equal(0, GameOptions.SelectedCharacter);
		Assert.True(Play.Shows("seen: Character1 at 5.1 m"));

		Transform model = ShowCharacter.Instance.CurrentSelectedCharacter.transform;
		// A 200-pixel leftward drag over half a second; NotEqual with precision 1 fails only if
		// the yaw still rounds to 0.0 degrees.
		StandIn.Drag(600, 500, 400, 500, 0.5f);
		Play.Frames(20);
		Assert.NotEqual(0f, model.localEulerAngles.y, 1);
	}

	[Fact]
	public void QualityButtonFlipsTheSettingAndSavesIt()
	{
		Play.Start();
		Play.Frames(2);
		Assert.True(Play.Shows("text: HIGH-Q"));
		Play.Tap(GameMain.Instance.MenuCamera, "/QualityGroup/Quality");
		Assert.True(Play.Shows("text: LOW-Q"));
		// The default given is 1, so reading 0 proves a value was stored and not just missing.
		Assert.Equal(0, PlayerPrefs.GetInt("_QULX_", 1));
		Assert.False(GameMain.Instance.IsHighEndDevice);
	}

	[Fact]
	public void ScoresShowsTheTenSavedScoresAndBackHidesThem()
	{
		Play.Start();
		Play.Frames(2);
		Play.Tap(GameMain.Instance.MenuCamera, "/MenuButtons/Scores");
		// Counts whole lines equal to the zero score, so exactly ten rows must show it; after
		// Back, not one such line may remain.
		Assert.Equal(10, StandIn.Listing().Split('\n').Count(l => l == "text: 00000"));
		Play.Tap(GameMain.Instance.MenuCamera, "/HiScoresTable/Back");
		Assert.DoesNotContain("text: 00000", StandIn.Listing());
	}

	[Fact]
	public void EachLinkButtonOpensItsUrl()
	{
		Play.Start();
		Play.Frames(2);
		foreach (string link in new[] { "DVD", "IGlu", "Facebook", "Twitter", "CalraTec", "DorraVex", "PelmeTix", "Trailer" })
			Play.Tap(GameMain.Instance.MenuCamera, "/MenuButtons/" + link);
		// Sequence equality checks both order and count, so the eight taps must print exactly
		// these eight lines in this order and nothing else.
		Assert.Equal(new[] { "dvd", "iglu", "facebook", "twitter", "studio", "partner1", "partner2", "trailer" }
			.Select(page => "OpenURL: http://menu-links.example/" + page + ".html"), StandIn.Printed);
	}

	[Fact]
	public void GuiTogglesInvertCameraPicksTheTrailerModelAndOptionsStartsPlay()
	{
		Play.Start();
		Play.Frames(2);
		Play.Click("Invert Camera");
		Assert.True(GameOptions.CameraInverted);
		Play.Click("View Trailer");
		Assert.Equal(1, GameOptions.SelectedCharacter);
		Play.Click("Options");
		Play.Frames(30);
		// Thirty frames give the load time to finish; the scenes must be Level5G and then
		// GamePlay, in that order.
		Assert.Equal(new[] { "Level5G", "GamePlay" }, StandIn.LoadedScenes);
	}

	[Fact]
	public void HighScoresSignsInShowsTheLeaderboardAndARoundsScoreIsReported()
	{
		Play.Start();
		Play.Frames(2);
		Play.Click("High Scores");
		Assert.True(GameCenterManager.Instance.gUserLoggedIn);
		Play.Frames(3);
		Play.Click("High Scores");
		// A second click after the sign-in frames prints the leaderboard, and with no round played
		// yet it is empty.
		Assert.Equal("Leaderboard:", StandIn.Printed.Last());

		Play.BeginRound();
		// The same setup RoundTests uses to score 100: a ground crawler 1.5 m ahead and a
		// 150-pixel upward swipe.
		Play.InFront(Play.Crawlers("Gnd")[0], 1.5f);
		Play.Swipe(0, 150);
		Play.EndPage("Exit");
		Play.Frames(2);
		Assert.False(GameCenterManager.Instance.ScoreNeedsUploading);
		Play.Click("High Scores");
		Assert.Equal("Leaderboard: 100", StandIn.Printed.Last());
	}

	[Fact]
	public void PlayFadesOutThenTheLoadingScreenPlaysItsTutorialOnceBeforeTheRound()
	{
		Play.Start();
		Play.Frames(2);
		AudioSource menuMusic = GameObject.Find("/MenuMusic").GetComponent<AudioSource>();
		Play.TapPlay();
		Play.Frames(8);
		// Eight frames into the fade, both the overlay's alpha and the menu music's volume must
		// sit between 0.1 and 0.9, so neither has jumped straight to its end value.
		Assert.InRange(GameObject.Find("/FadeScreen(Clone)").GetComponent<PackedSprite>().Color.a, 0.1f, 0.9f);
		Assert.InRange(menuMusic.volume, 0.1f, 0.9f);

		Play.Frames(15);
		Assert.Equal(new[] { "Level5G", "GamePlay" }, StandIn.LoadedScenes);
		Assert.True(Play.Shows("cameras: LoadingScreen(Clone)"));
		Assert.False(LoadingScreenManager.Instance.TutorialPlayedOnceThrough);
		// Within five seconds the loading screen must have removed itself, and the round must then
		// hold 24 crawlers across both floors.
		Assert.True(Play.Until(() => LoadingScreenManager.Instance == null, 5));
		Assert.Equal(24, Play.Crawlers("Gnd").Length + Play.Crawlers("Upper").Length);
	}
}
