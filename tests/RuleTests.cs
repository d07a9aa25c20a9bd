/*
 * Drives the game headlessly through the Play and StandIn helpers and checks its rules through
 * prefs, state fields and recorded sounds and printouts. Some tests seed saved prefs from a
 * temporary JSON file before Play.Start. Others start a round, quiet the crawlers so only the
 * object under test acts, place the player with StandAt and act by Swipe, Drag or Click.
 * Play.Until is polled with a limit, and the test asserts that the wait ended with the condition
 * true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
	/// <summary>
	/// Writes the given keys and string values as one JSON object to a new temp file and returns
	/// its path; each caller deletes the file itself once its asserts pass.
	/// </summary>
	static string PrefsFile(Dictionary<string, string> values)
	{
		string path = Path.GetTempFileName();
		File.WriteAllText(path, JsonSerializer.Serialize(values));
		return path;
	}

	[Fact]
	public void TheHighScoreTableRanksANewScoreAmongEqualOnesAndStaysTenLong()
	{
		Dictionary<string, string> saved = new Dictionary<string, string> { { "_BGE_N1", "1" }, { "_BGEGV_", "v1.0" } };
		// Seeds ten slots from _RBSC_00 = 1000 down to _RBSC_09 = 100.
		for (int i = 0; i < 10; i++) saved["_RBSC_0" + i] = ((10 - i) * 100).ToString();
		string prefs = PrefsFile(saved);
		Play.Start(prefs: prefs);
		Play.Frames(1);
		ScoreManager scores = ScoreManager.Instance;
		scores.ResetCurrentScore();
		// Three hits make a score of 300, which ties the seeded 300.
		for (int i = 0; i < 3; i++) scores.RegisterCrawlerHit();
		scores.AddCurrentScore();
		// The 300 lands beside the equal entry, 100 falls off the end, and index 10 reads 0, so
		// the table holds ten entries.
		Assert.Equal(new[] { 1000, 900, 800, 700, 600, 500, 400, 300, 300, 200, 0 }, Enumerable.Range(0, 11).Select(scores.GetScore));
		Assert.Equal(200, PlayerPrefs.GetInt("_RBSC_09", 0));
		Assert.Equal(300, PlayerPrefs.GetInt("_RBLS_", 0));
		File.Delete(prefs);
	}

	[Theory]
	[InlineData("1", 700)]
	[InlineData("0", 0)]
	public void ALaterLaunchFillsMissingVersionsAndReadsTheLastScoreOnlyWhileAnUploadIsPending(string pending, int lastScore)
	{
		// Only the pending flag varies, so the expected LastScore shows that the stored 700 is
		// read back only when the flag is "1".
		string prefs = PrefsFile(new Dictionary<string, string> { { "_BGE_N1", "1" }, { "_RBSU_", pending }, { "_RBLS_", "700" }, { "_QULX_", "0" } });
		Play.Start(prefs: prefs);
		Play.Frames(1);
		Assert.Equal(lastScore, GameDataManager.Instance.LastScore);
		// None of the three version keys is seeded, so each one must be written by the launch.
		Assert.Equal("v1.0", PlayerPrefs.GetString("_BGEOGV_", ""));
		Assert.Equal("v1.0", PlayerPrefs.GetString("_BGEPGV_", ""));
		Assert.Equal("v1.0", PlayerPrefs.GetString("_BGEGV_", ""));
		File.Delete(prefs);
	}

	[Theory]
	[InlineData("Android OS 1.6", "LOW-Q", "Level4G", 18)]
	[InlineData("Android OS 2.3.3", "LOW-Q", "Level4G", 18)]
	[InlineData("Android OS 4.0.4", "HIGH-Q", "Level5G", 24)]
	public void TheOsStringPicksTheQualityTheLevelAndTheCrawlerCount(string os, string quality, string level, int crawlers)
	{
		Play.Start(os);
		Play.Frames(1);
		Assert.True(Play.Shows("text: " + quality));
		Play.BeginRound();
		Assert.Equal(level, StandIn.LoadedScenes[0]);
		// Crawlers are counted across both floors, so the total is checked and not the split
		// between them.
		Assert.Equal(crawlers, Play.Crawlers("Gnd").Length + Play.Crawlers("Upper").Length);
	}

	[Fact]
	public void RespawnPointsForCrawlersLieAwayFromThePlayerOnTheirFloor()
	{
		Play.StartRound();
		// Both floors are sampled twenty times each, so a single lucky draw cannot pass the test.
		foreach (bool ground in new[] { true, false })
			for (int i = 0; i < 20; i++)
			{
				Vector3 point = RespawnPoints.Instance.FindDistantCrawlerRespawnPoint(Play.Player.position, ground);
				Assert.True((point - Play.Player.position).magnitude > 8f);
				// Ground points sit at height 0 and upper points at 3.
				Assert.Equal(ground ? 0f : 3f, point.y);
			}
	}

	[Fact]
	public void EachOfTheEightSwipeDirectionsSwingsItsOwnClip()
	{
		Play.StartRound();
		Play.QuietCrawlers();
		// Eight strokes of roughly equal length, starting straight up and stepping clockwise by 45
		// degrees.
		Vector2[] strokes = { new Vector2(0, 150), new Vector2(110, 110), new Vector2(150, 0), new Vector2(110, -110),
			new Vector2(0, -150), new Vector2(-110, -110), new Vector2(-150, 0), new Vector2(-110, 110) };
		List<string> clips = new List<string>();
		foreach (Vector2 stroke in strokes)
		{
			Play.Swipe(stroke.x, stroke.y);
			FirstPersonAnimationControl arms = FirstPersonAnimationControl.Instance;
			clips.Add(arms.strAnimation[(int)arms.targetAttackAnimation]);
		}
		// The clip angle is the stroke's bearing plus 180, wrapped: up (0°) gives attack_180, and
		// down (180°) gives 360, which wraps to attack_0.
		Assert.Equal(new[] { "attack_180", "attack_225", "attack_270", "attack_315", "attack_0", "attack_45", "attack_90", "attack_135" }, clips);
	}

	[Fact]
	public void SwingsSoundByWhatTheyHitAndEveryThirdJukeboxHitPlaysItOverThePausedClimax()
	{
		Play.StartRound();
		Play.QuietCrawlers();
		// Each StandAt pair puts the player near a different surface and faces it, so one upward
		// swipe per spot yields one hit sound in this order.
		Play.StandAt(new Vector3(0, 0, -10), new Vector3(0, 0, -12));
		Play.Swipe(0, 150);
		Play.StandAt(new Vector3(-6, 0, -4.5f), new Vector3(-6, 0, -6));
		Play.Swipe(0, 150);
		Play.StandAt(new Vector3(5, 0, -10.5f), new Vector3(5, 0, -12.5f));
		Play.Swipe(0, 150);
		Assert.Equal(new[] { "Player: HitGlass", "Player: HitWood", "Player: HitWall" }, StandIn.Sounds.Where(s => s.StartsWith("Player: Hit")));

		// Facing the jukebox: the first two hits must leave it silent.
		Play.StandAt(new Vector3(-9.5f, 0, -2), new Vector3(-11.4f, 0, -2));
		Play.Swipe(0, 150);
		Play.Swipe(0, 150);
		Assert.False(AudioController.Instance.jukeboxAudioSource.isPlaying);
		// The climax starts before the third hit so that hit has music to interrupt.
		AudioController.Instance.PlayClimax();
		StandIn.Run(3f);
		Play.Swipe(0, 150);
		Assert.True(AudioController.Instance.jukeboxAudioSource.isPlaying);
		StandIn.Run(3f);
		// After the jukebox plays, the game music source still holds ClimaxTheme but is not
		// playing, so the climax is paused rather than replaced.
		Assert.False(AudioController.Instance.gameMusicAudioSource.isPlaying);
		Assert.Equal("ClimaxTheme", AudioController.Instance.gameMusicAudioSource.clip.name);
	}

	[Fact]
	public void AGrabberHitDuringEntryRecoilsAndAHitInAStageSendsItBackOne()
	{
		Play.StartRound();
		Play.QuietCrawlers();
		Grabber grabber = GameObject.Find("Grabber5G(Clone)").GetComponent<Grabber>();
		Action faceGrabber = () =>
		{
			Vector3 at = grabber.transform.position;
			// Stands two units from the grabber on the side toward z = 0, on the upper floor
			// (height 3) if the grabber is above 3, else on the ground, facing it.
			Play.StandAt(new Vector3(at.x, at.y > 3 ? 3 : 0, at.z - Math.Sign(at.z) * 2), at);
		};
		// The grabber is only hittable once its collider is on, which must happen within the limit
		// of 21.
		Assert.True(Play.Until(() => grabber.collider.enabled, 21));
		Assert.Equal(Grabber.AnimationType.enter, grabber.currentAttackAnimation);
		faceGrabber();
		int score = ScoreManager.Instance.CurrentScore;
		float timer = GamePlayManager.Instance.ReadGameTimer;
		Play.Swipe(0, 150);
		Assert.True(Play.Until(() => grabber.currentAttackAnimation == Grabber.AnimationType.recoil, 2));
		// The reward is not paid at the moment of the hit; the next wait shows 1000 points
		// arriving later.
		Assert.Equal(score, ScoreManager.Instance.CurrentScore);
		Assert.True(Play.Until(() => ScoreManager.Instance.CurrentScore == score + 1000, 3));
		// The same hit adds 15 to the game timer, compared to three decimal places.
		Assert.Equal(timer + 15f, GamePlayManager.Instance.ReadGameTimer, 3);

		Assert.True(Play.Until(() => grabber.currentAttackAnimation == Grabber.AnimationType.stage2, 30));
		faceGrabber();
		Play.Swipe(0, 150);
		// A hit in stage2 drops it straight back to stage1.
		Assert.Equal(Grabber.AnimationType.stage1, grabber.currentAttackAnimation);
	}

	[Fact]
	public void ARefusedSignInIsTriedTwiceFromHighScoresAndThenNoMore()
	{
		Play.Start();
		Play.Frames(1);
		// With the service down, each High Scores click counts one sign-in try.
		StandIn.SocialServiceUp = false;
		Play.Click("High Scores");
		Play.Click("High Scores");
		Assert.Equal(2, GameCenterManager.Instance.gGameCenterLoginTries);
		StandIn.SocialServiceUp = true;
		// Restoring the service does not help: after two refusals no third try is made, so the
		// user stays signed out.
		Play.Click("High Scores");
		Assert.False(GameCenterManager.Instance.gUserLoggedIn);
		Assert.Equal(2, GameCenterManager.Instance.gGameCenterLoginTries);
	}

	[Fact]
	public void AScoreThatFailsToReportStaysPendingInPrefsAndIsRetriedUntilItGoesThrough()
	{
		Play.Start();
		Play.Frames(1);
		Play.Click("High Scores");
		StandIn.SocialServiceUp = false;
		ScoreManager.Instance.ResetCurrentScore();
		ScoreManager.Instance.RegisterCrawlerHit();
		ScoreManager.Instance.AddCurrentScore();
		// One hit scores 100; the failed report sets the pending flag both in memory and as _RBSU_
		// = 1 in prefs.
		Assert.True(GameCenterManager.Instance.ScoreNeedsUploading);
		Assert.Equal(1, PlayerPrefs.GetInt("_RBSU_", 0));

		StandIn.SocialServiceUp = true;
		// Within 5.5 seconds the retry goes through and clears both flags.
		StandIn.Run(5.5f);
		Assert.False(GameCenterManager.Instance.ScoreNeedsUploading);
		Assert.Equal(0, PlayerPrefs.GetInt("_RBSU_", 1));
		Play.Frames(1);
		Play.Click("High Scores");
		Assert.Equal("Leaderboard: 100", StandIn.Printed.Last());
	}

	[Fact]
	public void AScorePendingFromAnEarlierRunIsReportedOnceSignInSucceeds()
	{
		// The pending flag and a last score of 700 come from the saved prefs, not from play.
		string prefs = PrefsFile(new Dictionary<string, string> { { "_BGE_N1", "1" }, { "_RBSU_", "1" }, { "_RBLS_", "700" } });
		Play.Start(prefs: prefs);
		Play.Frames(1);
		Play.Click("High Scores");
		// Signing in from High Scores clears the flag at once, and the leaderboard later shows the
		// stored 700.
		Assert.Equal(0, PlayerPrefs.GetInt("_RBSU_", 1));
		Play.Frames(3);
		Play.Click("High Scores");
		Assert.Equal("Leaderboard: 700", StandIn.Printed.Last());
		File.Delete(prefs);
	}

	[Fact]
	public void ALeapThatMissesAPlayerWhoBacksAwayBouncesAndTheCrawlerGoesBackToIdle()
	{
		Play.StartRound();
		GameObject crawler = Play.Crawlers("Gnd")[0];
		Play.QuietCrawlers(crawler);
		Crawler script = crawler.GetComponent<Crawler>();
		Play.InFront(crawler, 2f);
		Assert.True(Play.Until(() => script._state == Crawler.CrawlerState.AnticipatingAttacking, 10));
		// The drag during anticipation is what makes the leap miss; the player must stay in first
		// person afterward.
		StandIn.Drag(200, 300, 200, 200, 2f);
		Assert.True(Play.Until(() => script._state == Crawler.CrawlerState.Bouncing, 3));
		Assert.True(GamePlayManager.Instance.IsInFirstPerson);
		Assert.True(Play.Until(() => script._state == Crawler.CrawlerState.Idle, 3));
	}

	[Fact]
	public void AResetDuringASwingEndsItSoTheNextSwingSwishesOnce()
	{
		Play.StartRound();
		Play.QuietCrawlers();
		// A short drag starts a swing; the reset comes while its hit animation is still flagged as
		// playing.
		StandIn.Drag(700, 300, 700, 450, 0.2f);
		Assert.True(Play.Until(() => FirstPersonAnimationControl.Instance.weaponHitAnimationInPlay, 1));
		FirstPersonAnimationControl.Instance.ResetFirstPersonAnimation();
		Play.Frames(30);
		Play.Swipe(0, 150);
		// Exactly one swipe sound is recorded in total, so the interrupted swing left none and the
		// later swing made one.
		Assert.Single(StandIn.Sounds, "Player: Swipe");
	}

	[Fact]
	public void AChasingCrawlerThatLosesThePlayerGoesBackToIdle()
	{
		Play.StartRound();
		GameObject crawler = Play.Crawlers("Gnd")[0];
		Play.QuietCrawlers(crawler);
		Crawler script = crawler.GetComponent<Crawler>();
		Play.StandAt(new Vector3(0, 0, -8), Vector3.zero);
		Play.InFront(crawler, 6f);
		Assert.True(Play.Until(() => script._state == Crawler.CrawlerState.Chasing, 10));
		// The new spot is farther from the crawler, and within 2 it must leave Chasing for Idle
		// specifically, not for any other state.
		Play.StandAt(new Vector3(10, 0, -11), Vector3.zero);
		Assert.True(Play.Until(() => script._state != Crawler.CrawlerState.Chasing, 2));
		Assert.Equal(Crawler.CrawlerState.Idle, script._state);
	}
}
