/*
 * Sends analytics event hits through gua from a scene component exposed by a static Instance, and
 * holds shared tracking name constants.
 */
using Strobotnik.GUA.Analytics;
using UnityEngine;

public class TrackingConstants
{
    public const string SPLASH_SCREEN = "SplashScreen";
    public const string LOGIN_VIEW = "LoginView"; 
    public const string LOBBY_BUTTONS = "LobbyButtons";
    public const string PUZZLE_POPUP = "PuzzlePopup";
    public const string COMPUTER_ = "Computer_";
    public const string WAR_ZONE_POPUP = "WarZonePopup"; 
    public const string CREATE_WAR_POPUP = "CreateWarPopup";
    public const string GAME_TABLE = "GameTable"; 
}

public class TrackingUtility : MonoBehaviour 
{

	#region Private Member Variables

	private static TrackingUtility instance;

	#endregion



	private void Awake()
	{
        // The last instance to wake becomes the shared one, and destroying any instance clears it,
        // so Instance can return null.
        instance = this;
	}
		
	private void OnDestroy()
	{
		instance = null;
	}

	public static TrackingUtility Instance
	{
		get
		{
			return instance;
		}
	}

    public void LogEvent(string eventAction, string eventCategory, string eventLabel = "", int eventValue = 0)
    {
        // Category and action are swapped here, so category goes first to gua.sendEventHit.
        gua.sendEventHit(eventCategory, eventAction, eventLabel, eventValue);
    }
}
