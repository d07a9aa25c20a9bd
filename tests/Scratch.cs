using UnityEngine;
using Xunit;
public class Scratch
{
	static GameObject AnyCrawler() { for (int i = 0; i < 12; i++) { var g = GameObject.Find("CrawlerGndFloor" + i); if (g != null) return g; } return null; }
	[Fact]
	public void Attack()
	{
		Play.StartRound();
		var c = AnyCrawler();
		c.transform.position = Play.Player.position + Play.Player.forward * 1.5f;
		int score0 = ScoreManager.Instance.CurrentScore; float t0 = GamePlayManager.Instance.ReadGameTimer;
		Play.Swipe(0, 150); Play.Frames(30);
		string s = "score " + ScoreManager.Instance.CurrentScore + " timer+ " + (GamePlayManager.Instance.ReadGameTimer - t0) + " state " + c.GetComponent<Crawler>()._state + " sounds " + string.Join(",", StandIn.Sounds);
		Assert.Fail(s);
	}
	[Fact]
	public void FaceHug()
	{
		Play.StartRound();
		var c = AnyCrawler();
		c.transform.position = Play.Player.position + Play.Player.forward * 2f;
		string s = "";
		for (int i = 0; i < 40 && GamePlayManager.Instance.PlayerState == ePlayerState.FirstPerson; i++) { Play.Frames(15); s += c.GetComponent<Crawler>()._state + "/" ; }
		s += " state " + GamePlayManager.Instance.PlayerState + " flash " + HudManager.Instance.scriptHitFlash.enabled;
		Play.Swipe(0, 150); Play.Swipe(150, 0); Play.Swipe(0, -150);
		s += " after " + GamePlayManager.Instance.PlayerState;
		Assert.Fail(s);
	}
}
