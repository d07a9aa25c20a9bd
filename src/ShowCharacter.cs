using UnityEngine;

/// <summary>
/// Shows the selected character model in the menu, one model at a time.
/// </summary>
public class ShowCharacter : MonoBehaviour {
	public static ShowCharacter Instance { get; private set; }

	public GameObject[] characters;

	public int MaxCharacters { get { return characters.Length; } }

	/// <summary>
	/// The model on show, which the menus turn by swipes.
	/// </summary>
	public GameObject CurrentSelectedCharacter { get; private set; }

	void Awake() {
		Instance = this;
		// Shown here, since OnGUIMenu.OnEnable reads CurrentSelectedCharacter at once.
		DisplayCharacter(GameOptions.SelectedCharacter);
	}

	/// <summary>
	/// Shows model `index` alone and makes it the selected character.
	/// </summary>
	public void DisplayCharacter(int index) {
		Debug.Log("ShowCharacter: DisplayCharacter() - index is " + index);

		for (int i = 0; i < characters.Length; i++) {
			characters[i].SetActive(i == index);
		}

		GameOptions.SelectedCharacter = index;
		CurrentSelectedCharacter = characters[index];
	}
}
