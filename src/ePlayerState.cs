/// <summary>
/// The player's view: first person, or the third-person struggle after a crawler lands on the
/// player's face.
/// </summary>
public enum ePlayerState {
	FirstPerson,
	ThirdPersonStrugglingWithCrawler
}
