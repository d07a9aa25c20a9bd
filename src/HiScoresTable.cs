using UnityEngine;

public class HiScoresTable : MonoBehaviour {
    public static HiScoresTable Instance { get; private set; }

    void Awake() {
        Instance = this;
    }


	// the populated table with high score values
	public TextMesh[] hiScores;

	// the animations
	private Animation thisAnimation;
	/// <summary>
	/// Clip names that must exist on this object's Animation component.
	/// </summary>
	private string enterAnimation = "HiScoresTableIn";
	private string exitAnimation = "HiScoresTableOut";


	void Start () {
		thisAnimation = GetComponent<Animation>();
	}


	/// loads hiscores from the ScoreManager and populates gui text elements
	private void UpdateTable() {
		Debug.Log("HiScoresTable: UpdateTable() called ");

		for (int i = 0; i < hiScores.Length; ++i) {
			// Each score is padded to five digits, so 42 shows as 00042; hiScores.Length sets how
			// many scores are read.
			hiScores[i].text = ScoreManager.Instance.GetScore(i).ToString("00000");
		}
	}

	/// triggers the animation for it to appear
	public void Enter() {
		UpdateTable();
		// Stop and Rewind first so a call made mid-animation starts the clip from its beginning.
		thisAnimation.Stop();
		thisAnimation.Rewind();
		thisAnimation.Play(enterAnimation);
	}

	/// triggers the animation for it to disappear
	public void Exit() {
		thisAnimation.Stop();
		thisAnimation.Rewind();
		thisAnimation.Play(exitAnimation);
	}
}
