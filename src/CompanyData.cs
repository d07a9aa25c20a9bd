using UnityEngine;


public class CompanyData : MonoBehaviour {
	
	// contains public static variables which will be used for UI and comms purposes

	public const string strCompanyName	=	"Harborpixel Studios";
	/// <summary>
	/// Shown as UI and comms text, so the wording is kept as written.
	/// </summary>
	public const string strCopyright	=	"Copyright 2012 - All rights reserved.";
	public const string strV1p0			=	"v1.0";
	public const string strV1p1			=	"v1.1";
	public const string strV1p2			=	"v1.2";
	public const string strV1p3			=	"v1.3";	
	
	/// <summary>
	/// Previous, current and original versions all point to v1.0; v1.1 to v1.3 are defined but
	/// unused here.
	/// </summary>
	public const string	strPREVIOUS_GAME_VERSION	= strV1p0;
	public const string strCURRENT_GAME_VERSION		= strV1p0;
	public const string strORIGINAL_GAME_VERSION	= strV1p0;
	
	public const string strURLEvmeLix	=	"http://harborpixel.example";
	
	
}
