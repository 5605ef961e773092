/*
 * Holds the state of the single current match room: players, room variables, spawn transforms,
 * per-player resource and auto-move values, and server time. CreateInstance replaces the static
 * Instance, and Destroy clears it. Each Add*Info method skips duplicates, appends, and reruns
 * CheckRoomReadyForLoading. That check sets GameRoomReadyForLoading from the counts the current
 * combat type needs. Setters for resources, resource points and server time post Notification
 * events so listeners see each change.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Data;
using UnityEngine;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;

public class GameRoom
{
	public static GameRoom Instance = null;
	public bool GameRoomReadyForLoading = false;
	public bool IsRobotPlaying = false;

    public const int ROOM_PLAYER_COUNT_QUICKMATCH = 2;
    public const int ROOM_PLAYER_COUNT_CAMPAIGN = 2;
    /// <summary>
    /// The player and castle count required by QUICKMATCH, CAMPAIGN and PVP readiness.
    /// </summary>
    private const int ROOM_PLAYER_COUNT = 2;
    private const int ROOM_RESOURCE_POINT_COUNT = 3;
    private const int ROOM_DEFENSE_TOWER_COUNT = 4;

	public string Name { get; private set; }
	public List<RoomPlayerInfo> CurrentRoomPlayers = new List<RoomPlayerInfo>();
    public Dictionary<object, RoomVariable> RoomVar {get;private set;}
    /// <summary>
    /// Set by AddPlayerInfo when the added MasterID equals the network client's; LocalTeamId and
    /// Leave read it, so that player must be added first.
    /// </summary>
    private RoomPlayerInfo localPlayerInfo;
    public List<TransformInfo> CastleSpawnInfo = new List<TransformInfo>();
    public List<TransformInfo> ResourcePointSpawnInfo = new List<TransformInfo>();
    public List<TransformInfo> DefenseTowerSpawnInfo = new List<TransformInfo>();
    public List<TransformInfo> TroopSpawnInfo = new List<TransformInfo>();
	private Dictionary<int,int> _playerResource = new Dictionary<int, int>();
	private Dictionary<int,bool> _playerAutoMove = new Dictionary<int, bool>();
	public List<ResourcePointInfo> resoucePointConfig = new List<ResourcePointInfo>();

    private int _serverTime;

    private GameRoom(string name)
	{
		ResetRoom(name);
	}

	/// <summary>
	/// Clears RoomVar in place, but replaces the player list with a new one and resets
	/// IsRobotPlaying; spawn lists, resources, auto-move flags, resource point config and
	/// localPlayerInfo keep their values.
	/// </summary>
	private void ResetRoom(string name)
	{
		Name = name;
		if(RoomVar == null)
		{
            RoomVar = new Dictionary<object, RoomVariable>();
		}
		RoomVar.Clear();
		CurrentRoomPlayers = new List<RoomPlayerInfo>();
        IsRobotPlaying = false;
	}

	public static GameRoom CreateInstance(string name)
	{
		// Overwrites any previous Instance without running Destroy on it.
		GameRoom.Instance = new GameRoom(name);
		return GameRoom.Instance;
	}

	public void Join(string name)
	{
		// A name mismatch is only logged; the room is still reset and takes the requested name.
		if(name != this.Name)
			Debug.LogErrorFormat("Trying to join {0} (Current room is: {1})", name, this.Name);
		
		ResetRoom(name);
	}

	public void Leave(int masterID, string name)
	{
		// Both the room name and the local player's MasterID must match, otherwise it logs and
		// returns.
		if(name != this.Name)
		{
			Debug.LogErrorFormat ("Trying to leave {0} (Current room is: {1})", name, this.Name);
			return;
		}
		
        if(this.localPlayerInfo.MasterID != masterID)
		{
			Debug.LogErrorFormat("Trying to leave room for master id: {0} (Current master id is: {1})", masterID, this.localPlayerInfo.MasterID);
			return;
		}

        Leave();
    }

    public static void Leave()
    {

    }

    public static void Destroy()
	{
		if(GameRoom.Instance == null)
			return;
		
		// Resetting before dropping the reference also empties the players and variables of the
		// old object for any code still holding it.
		GameRoom.Instance.ResetRoom(string.Empty);
		GameRoom.Instance = null;
	}

    public void AddVariable(RoomVariable rv)
    {
        // The indexer replaces an existing variable with the same Key instead of throwing as
        // Dictionary.Add would.
        RoomVar[rv.Key] = rv;
    }

	public void RemoveVariable(object key)
	{
		if(RoomVar.ContainsKey(key))
			RoomVar.Remove(key);
	}

	public void AddPlayerInfo(RoomPlayerInfo info)
	{
        //check if data already exist
        foreach(var data in CurrentRoomPlayers)
        {
            // A repeated MasterID is ignored, and readiness is not rechecked for it.
            if(data.MasterID == info.MasterID) return;
        }

		// IsRobotPlaying follows the most recently added non-local player, for example the
		// opponent in a two-player room.
		if(info.MasterID == NetworkManager.Instance.Client.MasterID)
			this.localPlayerInfo = info;
        else
            this.IsRobotPlaying = MySqlSerialization.IsRobotID(info.MasterID);

        CurrentRoomPlayers.Add (info);
        CheckRoomReadyForLoading();
    }

    public RoomPlayerInfo GetPlayerInfo(int masterId)
    {
        return CurrentRoomPlayers.Find(p => p.MasterID == masterId);
    }

    public int LocalTeamId
    {
        get
        {
            return this.localPlayerInfo.TeamID;
        }
    }

    #region CASTLE

    public void AddCastleInfo(TransformInfo info)
    {
        foreach(var data in this.CastleSpawnInfo)
        {
            // Only one castle per TeamID is kept; a later entry for the same team is dropped.
            if(data.TeamID == info.TeamID) return;
        } 

        this.CastleSpawnInfo.Add(info);
        CheckRoomReadyForLoading();
    }

    #endregion

    #region DEFENSE TOWER

    public void AddDefenseTowerInfo(TransformInfo info)
    {
        //check if data already exist
        if(this.DefenseTowerSpawnInfo.Contains(info)) return;

        this.DefenseTowerSpawnInfo.Add(info);
        CheckRoomReadyForLoading();
    }

    #endregion

    #region RESOURCE POINT

    public void AddResourcePointInfo(TransformInfo info)
    {
        //check if data already exist
        foreach (var data in this.ResourcePointSpawnInfo)
        {
            // Resource points are unique by NetworkID.
            if (data.NetworkID == info.NetworkID) return;
        }

        this.ResourcePointSpawnInfo.Add(info);
        CheckRoomReadyForLoading();
    }

	public void UpdateResoucePointInfo(ResourcePointInfo info)
	{
		// Inserts or replaces by NetworkID: a new point is appended, a known one is overwritten in
		// place, and UPDATE_RP is posted either way.
		var index = resoucePointConfig.FindIndex(0, o => o.NetworkID == info.NetworkID);
		if(index < 0) //create
		{
			resoucePointConfig.Add(info);
		}
		else
		{
			resoucePointConfig[index] = info;
		}
		Notification.PostEvent("UPDATE_RP",info);
	}

	public ResourcePointInfo GetResoucePointInfo(int networkId)
	{
		// Returns Find's default value when no point has that NetworkID.
		return resoucePointConfig.Find(o => o.NetworkID == networkId);
	}
    #endregion

    #region TROOP

    public void AddTroopInfo(TransformInfo info)
    {
        //check if data already exist
        foreach (var data in this.TroopSpawnInfo)
        {
            // Troops are unique by the pair of ItemID and NetworkID, so the same ItemID with
            // another NetworkID is kept.
            if (data.ItemID == info.ItemID && data.NetworkID == info.NetworkID) return;
        }

        this.TroopSpawnInfo.Add(info);
        CheckRoomReadyForLoading();
    }

    #endregion

    public void CheckRoomReadyForLoading()
    {
        // Reads the combat settings from GameFlow.Instance, so GameFlow must exist before any Add
        // method runs.
        switch (GameFlow.Instance._CombatSettings.Type)
        {
            case MySqlSerialization.CombatType.QUICKMATCH:
                bool result = CurrentRoomPlayers.Count == ROOM_PLAYER_COUNT;
                if(GameFlow.Instance._CombatSettings.MatchType == MySqlSerialization.MatchType.WEEKLY_BOSS_MATCH)
                {
                    // A weekly boss quick match with one real player is padded with a robot entry
                    // (MasterID 0, team ROBOT, one level 1 defense tower troop). That makes the
                    // count 2 and the room ready; the Count == 1 guard stops it from being added
                    // again.
                    if(CurrentRoomPlayers.Count == 1)
                    {
                        CurrentRoomPlayers.Add(new RoomPlayerInfo());
                        CurrentRoomPlayers[1].MasterID = 0;
                        CurrentRoomPlayers[1].TeamID = (byte)MySqlSerialization.PlayerTeam.ROBOT;
                        result = true;
                        // the boss side's defence towers take their skills from its tower entry
                        CurrentRoomPlayers[1].Troops = new List<RoomTroopData> { new RoomTroopData { ItemID = (int)MySqlSerialization.ItemIDRef.DEFENSETOWER, Level = 1, RunesEquipped = "", RunewordsEquipped = "", Skills = MySqlSerialization.SkillIDRef.SkillPrimaryKey[MySqlSerialization.ItemIDRef.DEFENSETOWER].Standard.ToString(), FragsEquipped = "", Formation = "" } };
                    }

                }
                GameRoomReadyForLoading = result;
                break;
            case MySqlSerialization.CombatType.PVP:
                // PVP readiness ignores players and troops: it needs 2 castles, 3 resource points
                // and 4 defense towers.
                result = this.CastleSpawnInfo.Count == ROOM_PLAYER_COUNT 
                    && this.ResourcePointSpawnInfo.Count == ROOM_RESOURCE_POINT_COUNT 
                    && this.DefenseTowerSpawnInfo.Count == ROOM_DEFENSE_TOWER_COUNT;
                GameRoomReadyForLoading = result;
                break;
            case MySqlSerialization.CombatType.CAMPAIGN:
                result = CurrentRoomPlayers.Count == ROOM_PLAYER_COUNT;
                GameRoomReadyForLoading = result;
                break;
        case MySqlSerialization.CombatType.CASUAL:
				// CASUAL rooms are ready as soon as any Add method runs this check.
				GameRoomReadyForLoading = true;
                break;
            default:
                // Any other combat type keeps the room not ready.
                GameRoomReadyForLoading = false;
                Debug.LogError("unsupported game type: " + GameFlow.Instance._CombatSettings.Type.ToString() + ", game will never be ready!");
                break;
        }
    }
	
	//Extra Variables
    public int ServerTime
    {
        get
        {
            return this._serverTime;
        }
        set
        {
            // Every assignment posts UPDATE_SERVER_TIME, even when the value is unchanged.
            this._serverTime = value;
			Notification.PostEvent("UPDATE_SERVER_TIME",this._serverTime);
        }
    }

	#region Resource

	public void SetPlayerResource(int masterId, int amount)
	{
		if (_playerResource.ContainsKey(masterId))
		{
			_playerResource[masterId] = amount;
		}
		else
		{
			_playerResource.Add(masterId,amount);
		}
		// Posted after every insert or update, with the id and the new amount.
		Notification.PostEvent("UPDATE_PLAYER_RESOURCE",masterId,amount);
	}

	public int GetPlayerResource(int masterId)
	{
		// The Dictionary indexer throws KeyNotFoundException for an id never passed to
		// SetPlayerResource.
		return _playerResource[masterId];
	}

	#endregion

	#region Auto Move

	public void SetPlayerAutoMove(int masterId, bool autoMove)
	{
		if (_playerAutoMove.ContainsKey(masterId))
		{
			_playerAutoMove[masterId] = autoMove;
		}
		else
		{
			_playerAutoMove.Add(masterId,autoMove);
		}
	}

	public bool GetPlayerAutoMove(int masterId)
	{
		// Players without a stored flag default to false.
		if (_playerAutoMove.ContainsKey(masterId))
		{
			return _playerAutoMove[masterId];
		}
		else
		{
			return false;
		}
	}

	#endregion
}
