using UnityEngine;

public class LanguageSpecific : MonoBehaviour {
    // these are usually aligned with the button positions
    public const string strOn = "on";
    public const string strOff = "off";

    // ok button text
    public static string strOkay = "Okay";                     

    public const string strGameCenterMsg = "Game Center Message";
    public const string strLogInViaGameCenterApp = "Please log in via the\nGame Center App first.";


    public const string strHighQ = "HIGH-Q";
    public const string strLowQ = "LOW-Q";
}
