/*
 * Holds the local client's master id and current room, and turns player-variable and room-variable
 * changes into server commands. The key/value and single-variable overloads wrap their input into
 * a one-element list and pass it to the list overload. That overload builds the command, sets
 * NeedResponse and hands the command to NetworkManager.Instance.QueryServerEvent, which sends it
 * to the offline engine whenever one exists. Joining and leaving go through GameRoom's static
 * instance, and JoinedRoom records the room this client entered.
 */
using FensaRo;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Utils;
using System.Collections.Generic;
using UnityEngine;

public class NMClient
{
    protected internal static System.Type PingImplementation = null;
    /// <summary>
    /// LeaveRoom compares a leaving player's id against this value, read through
    /// NetworkManager.Instance.Client.
    /// </summary>
    public int MasterID;

    private List<PlayerVariable> _Variables = new List<PlayerVariable>();

    public List<PlayerVariable> Variables
    {
        get { return _Variables; }
    }

    public GameRoom JoinedRoom { get; protected set; }

    public bool UpdatePlayerVariable(byte key, object val, bool requireResponse)
    {
        return UpdatePlayerVariable(new PlayerVariable(key, val), requireResponse);
    }

    public bool UpdatePlayerVariable(PlayerVariable val, bool requireResponse)
    {
        List<PlayerVariable> list = new List<PlayerVariable>();
        list.Add(val);
        return UpdatePlayerVariable(list, requireResponse);
    }

    public bool UpdatePlayerVariable(List<PlayerVariable> list, bool requireResponse)
    {
        var request = NMServerCommand<NMOperation.UpdatePlayerVariables.EventRequest, NMOperation.UpdatePlayerVariables.EventResponse>.CreateCommand<NMOperation.UpdatePlayerVariables>();
        request.Request.AddVariableList(list);
        request.Request.NeedResponse = requireResponse;
        // The result is whatever QueryServerEvent reports for the command.
        return NetworkManager.Instance.QueryServerEvent(request);        
    }

    public bool UpdateRoomVariables(byte key, object val, bool requireResponse)
    {
        return UpdateRoomVariables(new RoomVariable(key, val), requireResponse);
    }

    public bool UpdateRoomVariables(RoomVariable val, bool requireResponse)
    {
        List<RoomVariable> list = new List<RoomVariable>();
        list.Add(val);
        return UpdateRoomVariables(list, requireResponse);
    }

    public bool UpdateRoomVariables(List<RoomVariable> list, bool requireResponse)
    {
        var request = NMServerCommand<NMOperation.UpdateRoomVariables.EventRequest, NMOperation.UpdateRoomVariables.EventResponse>.CreateCommand<NMOperation.UpdateRoomVariables>();
        request.Request.NeedResponse = requireResponse;
        request.Request.AddVariableList(list);
        return NetworkManager.Instance.QueryServerEvent(request);
    }

    public void JoinRoom(string name)
    {
        // Joining the room that GameRoom.Instance already holds does nothing, and JoinedRoom keeps
        // its current value.
        if (GameRoom.Instance != null && GameRoom.Instance.Name.Equals(name))
        {
            return;
        }
        JoinedRoom = GameRoom.CreateInstance(name);
        JoinedRoom.Join(name);
    }

    public void LeaveRoom(int masterID)
    {
        if (GameRoom.Instance == null)
        {
            return;
        }
        Debug.LogFormat("{0} left Game: {1}", masterID, GameRoom.Instance.Name);
        // Only the local player's own leave closes the room; leave notices for other players are
        // just logged.
        if (masterID == NetworkManager.Instance.Client.MasterID)
        {
            GameRoom.Leave();
            JoinedRoom = null;
        }
    }

    public bool InRoom()
    {
        // This reflects JoinedRoom, not GameRoom.Instance, so it is true only after JoinRoom and
        // before the local player leaves.
        return JoinedRoom != null;
    }
}
