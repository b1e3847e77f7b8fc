/*
 * Keeps app-wide session state on one shared instance: config values parsed from a URL query, the
 * current season and institution, and caches keyed by message type, by tournament/round/category,
 * by country and by video-call place. Setting CurrentSeason records its arrival time, which
 * SeasonLeftTime counts down from, and schedules a season-end request. The online-user list lives
 * in the socket-message cache, so an OnlineUserList must be stored before
 * SetUserOnlineStatusChange runs; that method edits the stored list and notifies the one listener
 * registered through GetOnlineUsers.
 */
using CommonLib;
using System;
using System.Collections.Generic;
using Messages;
using UnityEngine;

public class GlobalData
{
	/// <summary>
	/// Built by the static initializer before first use; Instance always hands out this object, so
	/// every caller shares the state below.
	/// </summary>
	private static readonly GlobalData instance = new GlobalData();

	public static GlobalData Instance
	{
		get { return instance; }
	}

	#region Config
	public const string PRODUCTION_SERVER_NAME = "www.evtefen.example";

	public const string STAGE_SERVER_NAME = "203.0.113.95";
	public const string LOCAL_SERVER_NAME = "192.168.0.109";

	/// <summary>
	/// NameValueCollection.Add appends rather than replaces, so this holds one key with six port
	/// values; GetValues returns them in the listed order, while Get returns them joined by commas.
	/// </summary>
	public readonly System.Collections.Specialized.NameValueCollection PRODUCTION_SERVER = new System.Collections.Specialized.NameValueCollection() { {PRODUCTION_SERVER_NAME,"8085"}, {PRODUCTION_SERVER_NAME,"8096"}, {PRODUCTION_SERVER_NAME,"8097"},
	                                                                                        {PRODUCTION_SERVER_NAME,"8098"}, {PRODUCTION_SERVER_NAME,"8099"}, {PRODUCTION_SERVER_NAME,"8013"} };


	/// <summary>
	/// Filled only by SetURLQuery; GetConfigValue uses the indexer, so a missing name throws
	/// KeyNotFoundException unless HasConfigValue is checked first.
	/// </summary>
	private Dictionary<string,string> currentConfig = new Dictionary<string, string>();
	public string GetConfigValue(string configName)
	{
		return currentConfig[configName];
	}

	public bool HasConfigValue(string configName)
	{
		return currentConfig.ContainsKey(configName);
	}

	public void RemoveConfigValue(string configName)
	{
		currentConfig.Remove(configName);
	}

	/// <summary>
	/// Splits on '&amp;', then on the first '=' only, so "a=1&amp;b=x%20y=z&amp;c" stores a as "1",
	/// b as "x y=z" and c as "". A repeated key keeps its last value, entries not in the query
	/// stay, '+' is not turned into a space, and a null query throws.
	/// </summary>
	public void SetURLQuery(string urlQuery)
	{
		string[] queryParams = urlQuery.Split('&');
		int count = queryParams.Length;
		for (int index = 0; index < count; index++)
		{
			var keyValue = queryParams[index].Split(new[] { '=' }, 2);
			string value = keyValue.Length>1 && keyValue[1] != null ? Uri.UnescapeDataString(keyValue[1]) : "";
			currentConfig[keyValue[0].Trim()] = value.Trim();
		}
	}

	public bool IsProduction { get; set; }

    private int currentSceneIndex;

    public int CurrentSceneIndex
    {
        get { return currentSceneIndex; }
        set { currentSceneIndex = value; }
    }

    public SeasonDetails CurrentSeason
	{
		get { return currentSeason; }
		// The arrival time is stored first because SeasonLeftTime measures from it; a null value
		// throws here, and every set with a positive end time schedules another callback, e.g.
		// seasonEndTime 120000 gives a delay argument of 130.
		set
		{
			currentSeason = value;
			LocalStorageUtils.storeLocally("SeasonDetailsReceivedTime", DateTime.Now.Ticks);
			if (currentSeason.seasonEndTime>0)
			{
				// The lambda reads the field when it fires, so if the season was replaced
				// meanwhile it sends the newer season's id.
				Scene0Controller.Instance.CallAfterDelay((value.seasonEndTime / 1000)+10, () =>
				{
					Messages.SeasonEndRequest request = new Messages.SeasonEndRequest();
					request.seasonId = currentSeason.seasonId;
					MessageHandler.Instance.SendMessage(request, true);
				});
			}
		}
	}

	public long SeasonLeftTime
	{
		// 0 with no season; otherwise seasonEndTime minus what Utilities.GetTimeDifference reports
		// for the key the setter wrote, so it shrinks after arrival and can drop below zero.
		get
		{
			if (currentSeason == null)
			{
				return 0;
			}
			else
			{
				long timeDiff = Utilities.GetTimeDifference("SeasonDetailsReceivedTime");
				return currentSeason.seasonEndTime - timeDiff;
			}
		}
	}


	#endregion

	private SeasonDetails currentSeason;
	private string sessionID;

	public string SessionID
	{
		get { return sessionID; }
		set
		{
			sessionID = value;
		}
	}
	public int CurrentInstitutionID
	{
		get
		{
			if(CurrentInstitution != null)
			{
				return CurrentInstitution.institutionId;
			}
			return 0;
		}
	}
	public Institution CurrentInstitution { get; set; }
	public long DefaultChatGroupID
	{
		get
		{
			if (CurrentInstitution == null)
				return -1;
			
			return CurrentInstitution.defaultGroupId;
		}
	}
	
	public bool TournamentUpdatesOption
	{
		get
		{
			if (CurrentInstitution == null)
				return true;

			return CurrentInstitution.tournamentUpdatesOption;
		}
	}
	
	#region Stored Bi-directional socket messages

	/// <summary>
	/// Keyed by each message's runtime type, so at most one message per concrete type is kept and a
	/// newer one replaces it.
	/// </summary>
	private Dictionary<Type, BaseMessage> storedMessages = new Dictionary<Type, BaseMessage>();

	public void StoreSocketMessage(BaseMessage message)
	{
		storedMessages[message.GetType()] = message;
	} 

	/// <summary>
	/// Looks up exactly typeof(T): a subclass stored under its own type is not found through a base
	/// T. Returns null when absent.
	/// </summary>
	public T GetStoredSocketMessage<T>() where T : BaseMessage
	{
		if(storedMessages.ContainsKey(typeof(T)))
		{
			return (T) storedMessages[typeof(T)];
		}
		return null;
	}

	public void RemoveStoredSocketMessage<T>() where T : BaseMessage
	{
		if(storedMessages.ContainsKey(typeof(T)))
		{
			storedMessages.Remove(typeof(T));
		}
	}

	private CommonUtils.GenericCallbackWithData onUserStatusChange;
	/// <summary>
	/// Throws if no OnlineUserList is stored. A player going offline is removed only if present and
	/// one coming online is added only if absent, so repeated events leave no duplicates.
	/// </summary>
	public void SetUserOnlineStatusChange(OnlineStatusChange statusChange)
	{
		var onlineUserList = GetStoredSocketMessage<OnlineUserList>();
		if (onlineUserList.onlineUserList.Contains(statusChange.changedPlayerID))
		{
			if (!statusChange.status)
			{
				onlineUserList.onlineUserList.Remove(statusChange.changedPlayerID);
			}
		}
		else
		{
			if (statusChange.status)
			{
				onlineUserList.onlineUserList.Add(statusChange.changedPlayerID);
			}
		}
		StoreSocketMessage(onlineUserList);

		if (onUserStatusChange != null)
		{
			onUserStatusChange(onlineUserList);
		}

	}

	/// <summary>
	/// Replaces the single listener rather than adding one, so only the latest caller is notified;
	/// the returned list may be null.
	/// </summary>
	public OnlineUserList GetOnlineUsers(CommonUtils.GenericCallbackWithData onUserListChangeCallback)
	{
		onUserStatusChange = onUserListChangeCallback;
		return GetStoredSocketMessage<OnlineUserList>();
	}

	/// <summary>
	/// Also drops the OnlineUserList, so status changes fail until one is stored again; the
	/// listener set by GetOnlineUsers stays.
	/// </summary>
	public void ClearAllStoredSocketMessages()
	{
		storedMessages.Clear();
	}
	#endregion

	#region Non-played Players

	private Dictionary<string, NonPlayedPlayersResponse> nonPlayedPlayers = new Dictionary<string, NonPlayedPlayersResponse>();
	
	private string getNonPlayedPlayersKey(long tId,int roundNo,int categoryId)
	{
		return tId + "_" + roundNo + "_" + categoryId;
	}

	public void SetNonPlayedPlayers(NonPlayedPlayersResponse response)
	{
		string key = getNonPlayedPlayersKey(response.tID,response.roundNo,response.categoryID);
		if (nonPlayedPlayers.ContainsKey(key))
		{
			nonPlayedPlayers[key] = response;
		}
		else
		{
			nonPlayedPlayers.Add(key,response);
		}
	} 
	
	public NonPlayedPlayersResponse GetNonPlayedPlayersResponse(long tId,int roundNo,int categoryId)
	{
		string key = getNonPlayedPlayersKey(tId,roundNo,categoryId);
		if (nonPlayedPlayers.ContainsKey(key))
		{
			return nonPlayedPlayers[key];
		}

		return null;
	}


	#endregion

	#region App Launch Data

	private Dictionary<string,string> launchData = new Dictionary<string, string>();
	public Dictionary<string, string> LaunchData
	{
		get { return launchData; }
		set
		{
			launchData = value;
		}
	}

	#endregion

	private bool isLandscape;

	public bool IsLandscape
	{
		get { return isLandscape; }
		set { isLandscape = value; }
	}

	private bool hasDeviceCam;

	public bool HasDeviceCam
	{
		get { return hasDeviceCam; }
	}

	/// <summary>
	/// HasDeviceCam is false until this runs and reflects only the cameras present at that call.
	/// </summary>
	public void CheckDeviceCamera()
	{
		hasDeviceCam = WebCamTexture.devices.Length > 0;
	}

	private bool tournamentEnabled;

	public bool TournamentEnabled
	{
		get { return tournamentEnabled; }
		set { tournamentEnabled = value; }
	}


	private bool updatedPlayerData;
	public bool UpdatedPlayerData
	{
		get { return updatedPlayerData; }
		set { updatedPlayerData = value; }
	}
	
	#region State Details

	private Dictionary<string, List<StateDetails>> stateDetailsList = new Dictionary<string, List<StateDetails>>();

	/// <summary>
	/// Only the first response per country is kept; later ones for the same country are ignored,
	/// unlike the replacing caches in this class.
	/// </summary>
	public void SetStateDetails(StateListResponse listResponse)
	{
		if (!stateDetailsList.ContainsKey(listResponse.countryID))
		{
			stateDetailsList.Add(listResponse.countryID,listResponse.stateDetailsList);
		}
	}

	public bool HasStateDetails(string countryID)
	{
		return stateDetailsList.ContainsKey(countryID);
	}

	public List<StateDetails> GetStateDetails(string countryID)
	{
		if (HasStateDetails(countryID))
		{
			return stateDetailsList[countryID];
		}

		return null;
	}

	/// <summary>
	/// Unlike the one-argument overload, a country not yet loaded throws KeyNotFoundException here.
	/// Returns the first state whose ID matches, or null.
	/// </summary>
	public StateDetails GetStateDetails(string countryID, string stateID)
	{
		var stateList = stateDetailsList[countryID];

		StateDetails stateDetails = null;
		if (stateList != null)
		{
			foreach (var state in stateList)
			{
				if (state.stateID.Equals(stateID))
				{
					stateDetails = state;
					break;
				}
			}
		}

		return stateDetails;
	}
	

	#endregion

	public bool IsGooglePlayBuild
	{
		get { return Application.version.Contains("G") || Application.version.Contains("g"); }
	}

	public Dictionary<long, List<TablesToMonitor>> SelectedWatchAllTablesList { get; set; } = new Dictionary<long, List<TablesToMonitor>>();

	#region VideoCall

	private Dictionary<MessageDataConstants.VideoCallPlace, VideoOptionResponse> VideoOptionData { get; set; } = new Dictionary<MessageDataConstants.VideoCallPlace, VideoOptionResponse>();

	public void SetVideoCallOption(VideoOptionResponse videoOption)
	{
		var videoPlace = (MessageDataConstants.VideoCallPlace)videoOption.videoPlace;
		if (VideoOptionData.ContainsKey(videoPlace))
		{
			VideoOptionData[videoPlace] = videoOption;
		}
		else
		{
			VideoOptionData.Add(videoPlace,videoOption);
		}
	}
	
	/// <summary>
	/// Tries the exact place, then the EveryWhere entry, then null; with only EveryWhere stored,
	/// every place gets that option.
	/// </summary>
	public VideoOptionResponse GetVideoCallOption(MessageDataConstants.VideoCallPlace callPlace)
	{
		if (VideoOptionData.ContainsKey(callPlace))
		{
			return VideoOptionData[callPlace];
		}
		if (VideoOptionData.ContainsKey(MessageDataConstants.VideoCallPlace.EveryWhere))
		{
			return VideoOptionData[MessageDataConstants.VideoCallPlace.EveryWhere];
		}

		return null;
	}

	public void ClearVideoCallOption()
	{
		VideoOptionData.Clear();
	}

	#endregion

}
