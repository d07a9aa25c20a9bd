using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the ten-entry high-score table (highest first), the current round's score and the best
/// score of the session.
/// </summary>
public class ScoreManager : MonoBehaviour 
{
	private const int MAX_SCORES = 10;
	private const int CRAWLER_POINTS = 100;
	private const int GRABBER_RECOIL_POINTS = 1000;

	public static ScoreManager Instance { get; private set; }

	/// <summary>
	/// Highest first; entries past the end read as 0, so an empty table reads as ten zeros.
	/// </summary>
	private List<int> scores = new List<int>();

	public int CurrentScore { get; private set; }
	public int CurrentHighestSessionScore { get; set; }

	void Awake()
	{
		// The first instance survives scene loads; any later copy destroys its whole GameObject.
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void ClearScores()
	{
		Debug.Log("ScoreManager: ClearScores() called");
		scores.Clear();
	}

	/// <summary>
	/// Appends one score; GameDataManager reads the saved scores in table order.
	/// </summary>
	public void AddScore(int score)
	{
		scores.Add(score);
	}

	public int GetScore(int index)
	{
		if (index < scores.Count)
			return scores[index];
		else
			return 0;
	}

	public void ResetCurrentScore()
	{
		CurrentScore = 0;
	}

	public void RegisterCrawlerHit()
	{
		CurrentScore += CRAWLER_POINTS;
		Debug.Log("ScoreManager: RegisterCrawlerHit() - CurrentScore is " + CurrentScore);
	}

	public void GrabberRecoiled()
	{
		CurrentScore += GRABBER_RECOIL_POINTS;
		Debug.Log("ScoreManager: GrabberRecoiled() - CurrentScore is " + CurrentScore);
	}

	public void CheckAgainstSession()
	{
		if (CurrentScore > CurrentHighestSessionScore)
			CurrentHighestSessionScore = CurrentScore;
	}

	/// <summary>
	/// Puts the round's score into the table at its rank (below equal older scores), keeps ten,
	/// saves the table and the last score, and reports the score to Game Center.
	/// </summary>
	public void AddCurrentScore()
	{
		int rank = 0;
		while (rank < scores.Count && scores[rank] >= CurrentScore)
			rank++;

		scores.Insert(rank, CurrentScore);
		if (scores.Count > MAX_SCORES)
			scores.RemoveRange(MAX_SCORES, scores.Count - MAX_SCORES);

		Debug.Log("ScoreManager: AddCurrentScore() - CurrentScore " + CurrentScore + " at rank " + rank);

		GameDataManager.Instance.SaveData(GameDataManager.PrefsDataType.Score);
		GameDataManager.Instance.SaveData(GameDataManager.PrefsDataType.LastScore, CurrentScore);

		GameCenterManager.Instance.ReportLastGameScore();
		// GameMain is missing when the game is started from the game scene.
		if (GameMain.Instance != null)
			GameMain.Instance.IfRequiredUploadScore();
	}
}
