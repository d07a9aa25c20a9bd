/*
 * Plays whole rounds and checks each part of them: the intro, moving and looking, killing
 * crawlers, the struggle, the grabber, the minimap, the timer, pausing and the end page. Most
 * tests start with Play.StartRound, which taps Play and runs frames until the player's
 * FPSController is enabled. The tests then move the player or crawlers directly, feed drags and
 * swipes, and run frames. Play.Until takes its limit in seconds and returns false when time runs
 * out, so it is wrapped in Assert.True wherever reaching the state is part of the test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 9 to 18: a round, from its start to its end page.</summary>
public class RoundTests
{
	[Fact]
	public void RoundStartsWithIntroHudMusicCrawlersMinimapAndPauseButton()
	{
		Play.Start();
		Play.TapPlay();
		Assert.True(Play.Until(() => Play.Shows("cameras: IntroCamera"), 8));
		Assert.True(Play.Until(() => Play.Hud.enabled, 6));
		Assert.True(Play.Shows("text: Score 000000"));
		// A round starts with 1:00.0 on the clock and a zero score.
		Assert.True(Play.Shows("text: 1:00.0"));
		Play.Frames(2);
		AudioSource music = GameObject.Find("/GameMusic").GetComponent<AudioSource>();
		Assert.True(music.isPlaying && !music.mute);
		Assert.Equal(12, Play.Crawlers("Gnd").Length);
		Assert.Equal(12, Play.Crawlers("Upper").Length);
		Assert.True(MiniMapManager.Instance.GetComponent<Camera>().enabled);
		Assert.Contains("button: ButtonPause", StandIn.Listing());
	}

	[Fact]
	public void LeftFingerWalksAndRightFingerTurnsAndTiltsTheViewInvertedWhenAsked()
	{
		Play.StartRound();
		Vector3 start = Play.Player.position;
		// A left-side finger dragged 100 pixels up over one second. The walk weight must be full
		// by frame 15, and after 35 frames the player must have moved between 2 and 3.5 m.
		StandIn.Drag(200, 200, 200, 300, 1f);
		Play.Frames(15);
		Assert.Equal(1f, GamePlayManager.Instance.ArmsAnimation["walk"].weight);
		Play.Frames(20);
		Assert.InRange((Play.Player.position - start).magnitude, 2f, 3.5f);

		float yaw = Play.Player.eulerAngles.y;
		// A right-side drag of 100 pixels across and 100 up must turn the player 20 degrees and
		// tilt the camera to 340, which is minus 20 because Euler angles wrap into 0 to 360.
		StandIn.Drag(600, 300, 700, 400, 1f);
		Play.Frames(35);
		Assert.Equal(yaw + 20f, Play.Player.eulerAngles.y, 1);
		Transform view = Play.Player.Find("Main Camera");
		Assert.Equal(340f, view.localEulerAngles.x, 1);

		Play.Tap(Play.Hud, "/HudManager/PauseManager/PauseButtonGroup/Pause");
		Play.Tap(Play.Hud, "/HudManager/PauseManager/PauseOptions/InvertCamera");
		Play.Tap(Play.Hud, "/HudManager/PauseManager/PauseOptions/Back");
		// After Invert Camera, the same 100-pixel upward drag tilts the other way, bringing the
		// pitch from 340 back to 0.
		StandIn.Drag(600, 300, 600, 400, 1f);
		Play.Frames(35);
		Assert.Equal(0f, view.localEulerAngles.x, 1);
	}

	[Fact]
	public void SwipeKillsACrawlerInReachWhichComesBackLaterAwayFromThePlayer()
	{
		Play.StartRound();
		GameObject crawler = Play.Crawlers("Gnd")[0];
		Play.InFront(crawler, 1.5f);
		float timer = GamePlayManager.Instance.ReadGameTimer;
		Play.Swipe(0, 150);
		Assert.Equal(100, ScoreManager.Instance.CurrentScore);
		// Killing a crawler adds 100 points and exactly two seconds to the timer, compared to
		// three decimals.
		Assert.Equal(timer + 2f, GamePlayManager.Instance.ReadGameTimer, 3);
		Assert.Equal(Crawler.CrawlerState.Dying, crawler.GetComponent<Crawler>()._state);
		Assert.Contains("Player: HitEnemy", StandIn.Sounds);
		// With the spine's rigidbody no longer kinematic, physics moves the body instead of
		// animation.
		Assert.False(crawler.transform.Find("j_Spine0").rigidbody.isKinematic);

		// The crawler must vanish within 6 s and come back within 10 s, more than 8 m from the
		// player.
		Assert.True(Play.Until(() => !crawler.activeSelf, 6));
		Assert.True(Play.Until(() => crawler.activeSelf, 10));
		Assert.True((crawler.transform.position - Play.Player.position).magnitude > 8f);
	}

	[Fact]
	public void ALandedLeapStartsTheStruggleWhichSwipesEnd()
	{
		Play.StartRound();
		GameObject crawler = Play.Crawlers("Gnd")[0];
		// Only this crawler stays active, so no other one can reach the player and change the
		// outcome.
		Play.QuietCrawlers(crawler);
		// At half a metre, a single frame is enough to turn on the hit flash.
		Play.InFront(crawler, 0.5f);
		Play.Frames(1);
		Assert.True(HudManager.Instance.scriptHitFlash.enabled);

		// Moved back to 6 m, the crawler must close in to under 2.5 m, reach AnticipatingAttacking
		// within 15 s, and land its attack within 3 s more.
		Play.InFront(crawler, 6f);
		Crawler script = crawler.GetComponent<Crawler>();
		Assert.True(Play.Until(() => script._state == Crawler.CrawlerState.AnticipatingAttacking, 15));
		Assert.True((crawler.transform.position - Play.Player.position).magnitude < 2.5f);
		Assert.True(Play.Until(() => GamePlayManager.Instance.PlayerUnderAttack, 3));
		Assert.True(GamePlayManager.Instance.ThirdPersonCamera.activeSelf);
		Assert.True(GamePlayManager.Instance.ThirdPersonCharacterAnimation.IsPlaying("struggle"));
		Assert.False(crawler.activeSelf);

		// After an upward and a rightward swipe the player is still held; the downward swipe that
		// follows returns the view to first person.
		Play.Swipe(0, 150);
		Play.Swipe(150, 0);
		Assert.True(GamePlayManager.Instance.PlayerUnderAttack);
		Play.Swipe(0, -150);
		Assert.True(GamePlayManager.Instance.IsInFirstPerson);
		Assert.False(GamePlayManager.Instance.ThirdPersonCamera.activeSelf);
	}

	[Fact]
	public void GrabberAppearsGrowsFlashesWarnsBringsClimaxAndOverrunsThePub()
	{
		Play.StartRound();
		float start = Time.time;
		Grabber grabber = GameObject.Find("Grabber5G(Clone)").GetComponent<Grabber>();
		Assert.True(Play.Until(() => grabber.currentAttackAnimation == Grabber.AnimationType.enter, 20));
		// The grabber must enter between 10 and 19.5 s after the round starts.
		Assert.InRange(Time.time - start, 10f, 19.5f);
		bool grabberUpstairs = grabber.transform.position.y > 3f;
		// Puts the player on the other floor from the grabber, facing the origin: on the ground
		// when the grabber is above y 3, upstairs otherwise. The minimap's head icon for the
		// grabber's floor must then be lit.
		Play.StandAt(grabberUpstairs ? new Vector3(-6, 0, -3) : new Vector3(-6, 3, 6), Vector3.zero);
		Play.Frames(40);
		Assert.True(grabberUpstairs ? MiniMapManager.Instance.headUpstairs.enabled : MiniMapManager.Instance.headDownstairs.enabled);
		Assert.True(grabber.GetComponent<LODGroup>().enabled);

		PackedSprite icon = grabber.miniMapGrabber;
		bool shown = false, hidden = false;
		// The |= latches each sighting, and the non-short-circuit & makes both flags update every
		// frame. Until stops only once the icon has been seen both fully opaque and fully clear,
		// which means it flashed.
		Play.Until(() => (shown |= icon.Color.a == 1f) & (hidden |= icon.Color.a == 0f), 3);
		Assert.True(shown && hidden);

		Assert.True(Play.Until(() => grabber.currentAttackAnimation == Grabber.AnimationType.stage3, 15));
		Assert.True(Play.Until(() => AudioController.Instance.gameMusicAudioSource.clip.name == "ClimaxTheme", 12));
		Assert.True(Play.Until(() => GamePlayManager.Instance.EndOfGame, 30));
		// A round lost to the grabber ends with it at stage9.
		Assert.Equal(Grabber.AnimationType.stage9, grabber.currentAttackAnimation);
		Play.Frames(2);
		Assert.True(Play.Shows("text: The pub was overrun!"));
	}

	[Fact]
	public void MinimapFollowsThePlayerUpstairsAndWakesThatFloorsCrawlers()
	{
		Play.StartRound();
		// Standing at (9.5, 0, -7) facing along +z, a three-second forward walk must carry the
		// player up to height 3. After that the minimap rises to 6, the ground crawlers sleep and
		// the upper ones wake.
		Play.StandAt(new Vector3(9.5f, 0, -7), new Vector3(9.5f, 0, 10));
		StandIn.Drag(200, 200, 200, 300, 3f);
		Play.Frames(95);
		Assert.Equal(3f, Play.Player.position.y, 2);
		Play.Frames(40);
		Assert.Equal(6f, MiniMapManager.Instance.transform.position.y, 2);
		Assert.All(Play.Crawlers("Gnd"), c => Assert.True(c.GetComponent<Crawler>().crawlerAsleep));
		Assert.All(Play.Crawlers("Upper"), c => Assert.False(c.GetComponent<Crawler>().crawlerAsleep));
	}

	[Fact]
	public void TimerCountsDownAndAtZeroTheRoundEndsWithTheScore()
	{
		Play.StartRound();
		// Stops the grabber manager's coroutines, so whatever they drive does not run during this
		// round.
		GrabberManager.Instance.StopAllCoroutines();
		Play.Frames(30);
		// After 30 frames, any of the three readings from 0:58.8 to 0:59.0 is accepted.
		Assert.True(Play.Shows("text: 0:58.9") || Play.Shows("text: 0:59.0") || Play.Shows("text: 0:58.8"));
		Assert.True(Play.Until(() => GamePlayManager.Instance.EndOfGame, 60));
		Play.Frames(5);
		Assert.True(Play.Shows("text: Your time ran out!"));
		// No crawler was killed, so the end page shows a zero score, and the game is frozen with
		// timeScale at 0.
		Assert.True(Play.Shows("text: 000000"));
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void PauseButtonPausesAndItsPageResumesTogglesRestartsAndExits()
	{
		Play.StartRound();
		Play.Tap(Play.Hud, "/HudManager/PauseManager/PauseButtonGroup/Pause");
		Assert.Equal(0f, Time.timeScale);
		Play.Tap(Play.Hud, "/HudManager/PauseManager/PauseOptions/Music");
		Assert.False(GameOptions.MusicOn);
		Play.Tap(Play.Hud, "/HudManager/PauseManager/PauseOptions/InvertCamera");
		Assert.True(FPSController.CameraInvertedChanged);
		Assert.True(Play.Shows("text: off") && Play.Shows("text: on"));
		Play.Tap(Play.Hud, "/HudManager/PauseManager/PauseOptions/Back");
		Assert.Equal(1f, Time.timeScale);
		// The pause button's spot on the default 960 by 640 screen.
		Assert.True(Play.Shows("button: ButtonPause at (893, 576)"));

		Play.QuietCrawlers();
		StandIn.Run(9f);
		Play.Tap(Play.Hud, "/HudManager/PauseManager/PauseButtonGroup/Pause");
		Play.Tap(Play.Hud, "/HudManager/PauseManager/PauseOptions/Restart");
		// Restart must replay the intro within a second and hand back the HUD within 6. The
		// grabber must then appear 10 to 19.5 s later, the same window as in a new round.
		Assert.True(Play.Until(() => GameIntroAnimation.Instance.gameObject.activeSelf, 1));
		Assert.True(Play.Until(() => Play.Hud.enabled, 6));
		Play.QuietCrawlers();
		float start = Time.time;
		LODGroup grabber = GameObject.Find("Grabber5G(Clone)").GetComponent<LODGroup>();
		Assert.True(Play.Until(() => grabber.enabled, 20));
		Assert.InRange(Time.time - start, 10f, 19.5f);

		Play.Tap(Play.Hud, "/HudManager/PauseManager/PauseButtonGroup/Pause");
		Play.Tap(Play.Hud, "/HudManager/PauseManager/PauseOptions/Exit");
		Play.Frames(1);
		Assert.Equal(new[] { Scenes.Menu }, StandIn.LoadedScenes);
		// Each default is the opposite of the value expected, so a missing key fails the test. The
		// invert and music choices made on the pause page must have been saved.
		Assert.Equal(1, PlayerPrefs.GetInt("_GOCI_", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("_GOMO_", 1));
	}

	[Fact]
	public void EndPageRestartAndExitRecordTheScore()
	{
		Play.StartRound();
		Play.InFront(Play.Crawlers("Gnd")[0], 1.5f);
		Play.Swipe(0, 150);
		Play.EndPage("Restart");
		// Restart records the round's 100 as the best score, and the new round starts again from
		// 0.
		Assert.Equal(100, ScoreManager.Instance.GetScore(0));
		Assert.True(Play.Until(() => Play.Hud.enabled && !GamePlayManager.Instance.EndOfGame, 8));
		Assert.Equal(0, ScoreManager.Instance.CurrentScore);

		Play.EndPage("Exit");
		Play.Frames(1);
		Assert.Equal(new[] { Scenes.Menu }, StandIn.LoadedScenes);
		// Exiting after a round of 0 leaves the table as 100, 0, 0, with the best score also saved
		// under its prefs key.
		Assert.Equal(new[] { 100, 0, 0 }, Enumerable.Range(0, 3).Select(ScoreManager.Instance.GetScore));
		Assert.Equal(100, PlayerPrefs.GetInt("_RBSC_00", 0));
	}

	[Fact]
	public void CrawlersOutOfSightStopThinkingWhenFarOrOnTheOtherFloorAndResumeWhenSeen()
	{
		Play.StartRound();
		GameObject crawler = Play.Crawlers("Gnd")[0];
		Crawler script = crawler.GetComponent<Crawler>();
		Play.InFront(crawler, 4f);
		Play.Frames(1);
		// Three metres behind is still near enough, so the crawler keeps thinking even though the
		// player cannot see it.
		Play.InFront(crawler, -3f);
		Play.Frames(1);
		Assert.True(script.enabled);

		Play.InFront(crawler, 4f);
		Play.Frames(1);
		// Eight metres behind is too far, so the script is disabled, and it is enabled again once
		// the crawler is 4 m in front.
		Play.InFront(crawler, -8f);
		Play.Frames(1);
		Assert.False(script.enabled);
		Play.InFront(crawler, 4f);
		Play.Frames(1);
		Assert.True(script.enabled);

		// Two metres behind and 3 m up is out of sight on the other floor, which also disables the
		// script.
		crawler.transform.position = Play.Player.position - Play.Player.forward * 2f + Vector3.up * 3f;
		Play.Frames(1);
		Assert.False(script.enabled);
	}
}
