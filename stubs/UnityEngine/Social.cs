// Stand-in for Unity 4's Social API and its Game Center platform: a plain in-memory sign-in and
// leaderboard service. Sign-in and reports succeed unless the host switches the service off.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IScore
	{
		string leaderboardID { get; set; }
		long value { get; set; }
		string userID { get; }
		string formattedValue { get; }
	}

	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		string userName { get; }
		string id { get; }
		bool underage { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
		IScore[] scores { get; }
		void LoadScores(Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	// Stand-in for the Game Center platform class; the game only names its namespace.
	public class GameCenterPlatform { }
}

namespace UnityEngine
{
	public static class Social
	{
		class Score : IScore
		{
			public string leaderboardID { get; set; }
			public long value { get; set; }
			public string userID { get; set; }
			public string formattedValue { get { return value.ToString(); } }
			public override string ToString() { return userID + " " + value; }
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			/// <summary>
			/// Name, id and underage are fixed values in this stub, not the signed-in player's as
			/// on Game Center.
			/// </summary>
			public string userName { get { return "Player"; } }
			public string id { get { return "G:1"; } }
			public bool underage { get { return false; } }
			public void Authenticate(Action<bool> callback) { authenticated = StandIn.SocialServiceUp; callback(authenticated); }
		}

		class Leaderboard : ILeaderboard
		{
			public string id { get; set; }
			public IScore[] scores { get; private set; }
			/// <summary>
			/// Fills scores even when no one is signed in; only the callback's flag reflects
			/// sign-in.
			/// </summary>
			public void LoadScores(Action<bool> callback) { scores = Ranked(id); callback(user.authenticated); }
		}

		internal static List<IScore> reported = new List<IScore>();
		static LocalUser user = new LocalUser();
		internal static void Reset() { reported.Clear(); user = new LocalUser(); }

		static IScore[] Ranked(string id) { return reported.Where(s => s.leaderboardID == id).OrderByDescending(s => s.value).ToArray(); }

		public static ILocalUser localUser { get { return user; } }
		public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }
		public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { callback(Ranked(leaderboardID)); }
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool accepted = user.authenticated && StandIn.SocialServiceUp;
			if (accepted) reported.Add(new Score { leaderboardID = board, value = score, userID = user.id });
			callback(accepted);
		}
		public static void ShowLeaderboardUI()
		{
			StandIn.Print("Leaderboard:" + string.Concat(reported.OrderByDescending(s => s.value).Select(s => " " + s.value)));
		}
	}
}
