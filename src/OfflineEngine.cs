using System;
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.LanvoFen.NMOperation;
using TroopAttack = FensaRo.Garrison.LanvoFen.NMOperation.TroopAttack;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Campaign;

public class OfflineEngine
{
	/// <summary>
	/// Multiplies damage dealt by local units, only in casual combat, after all other multipliers.
	/// </summary>
	public float LocalAttackPowerRatio;

	/// <summary>
	/// Multiplies damage dealt by non-local units in casual combat.
	/// </summary>
	public float EnemyAttackPowerRatio;

	/// <summary>
	/// Passed to TutorialHPAdjust for a non-local unit the first time a local unit hits it in
	/// casual combat.
	/// </summary>
	public float EnemyHPRatio;

	/**
	 * Properties
	 */
	public bool IsLocalPlayerWon { get; private set; }

	/// <summary>
	/// Reading this property consumes an id because of the pre-increment, so the first read gives 1
	/// and the next gives 2. Store the value once if it is needed twice, as the resource-point
	/// branch of OnCharTransform does.
	/// </summary>
	public int GetOfflineID
	{
		get
		{
			return ++offlineId;
		}
	}

	private int offlineId;

	/// <summary>
	/// Nothing happens in Update until this is set.
	/// </summary>
	public bool StartGeneratingResource;

	/// <summary>
	/// Filled by OnCharTransform and LoadMap, searched by network id when a resource unit is hit,
	/// and by owner when income is paid.
	/// </summary>
	private List<ResourcePoint> resourcePoints = new List<ResourcePoint>();

	/// <summary>
	/// When on in casual combat, an enemy hit on a unit whose cached HP is below half its MaxHp
	/// leaves OnTroopAttack at once, skipping the rest of that attack and its response.
	/// </summary>
	public bool PreventEnemyDestroying = true;

	/// <summary>
	/// Maps a network id to HP as this engine tracks it. The value is seeded from UnitStats.CurHp
	/// on the unit's first hit, and later hits subtract from the cached value rather than from the
	/// unit.
	/// </summary>
	private Dictionary<int, float> currentHPs = new Dictionary<int, float>();

	/// <summary>
	/// Packs the request before dispatch, handles it synchronously, and returns false in every
	/// case.
	/// </summary>
	public bool OpCustom(IServerCommand req)
	{
		req.RequestPackage();
		ListeningThread(req);
		return false;
	}

	private void ListeningThread(IServerCommand req)
	{
		// Codes 200 and 103 share one handler, and any other code is only logged.
		switch (req.Code)
		{
			case 201:
				OnUpdateRoomPlayerVariables(req as UpdateRoomPlayerVariables);
				break;

			case 200:
			case 103:
				OnUpdateRoomVariables(req as UpdateRoomVariables);
				break;

			case 202:
				OnCharTransform(req as CharTransform);
				break;

			case 203:
				OnTroopAttack(req as TroopAttack);
				break;

			default:
				Debug.LogError("Unsupported Command");
				break;
		}
	}

	private void SendResponse(IServerCommand cmd)
	{
		NetworkManager.Instance.SimulateResponse(cmd);
	}

	/// <summary>
	/// Echoes the requested room variables back as the response, unless a byte-keyed Winner
	/// variable is found.
	/// </summary>
	private void OnUpdateRoomVariables(UpdateRoomVariables updateRoomVariables)
	{
		List<RoomVariable> variables = updateRoomVariables.Request.GetVariableList();
		foreach (RoomVariable variable in variables)
		{
			if (variable.IsByteKey())
			{
				byte ik = (byte)variable.Key;
				// A Winner key ends the match as a loss through QMGameOver and returns without
				// echoing any variable.
				if (ik == (byte)InfoType.Winner)
				{
					QMGameOver(false);
					return;
				}
			}

			// Every variable that did not end the method is logged here, including byte keys other
			// than Winner.
			Debug.LogWarningFormat("unhandled room variable at offline engine, key={0}, value={1}", variable.Key.ToString(), variable.Value.ToString());
		}
		updateRoomVariables.ReturnCode = 0;
		updateRoomVariables.Response.AddVariableList(updateRoomVariables.Request.GetVariableList());
		SendResponse(updateRoomVariables);
	}

	/// <summary>
	/// Accepts every variable and sends the whole request list back unchanged.
	/// </summary>
	private void OnUpdateRoomPlayerVariables(UpdateRoomPlayerVariables evt)
	{
		bool valid = true;
		List<RPVariable> variables = evt.Request.GetVariableList();
		foreach (RPVariable variable in variables)
		{
			if (variable.IsByteKey())
			{
				byte ik = (byte)variable.Key;
			}
		}

		if (valid)
		{
			evt.ReturnCode = 0;
			evt.Response.AddVariableList(evt.Request.GetVariableList());
			SendResponse(evt);
		}
	}

	/// <summary>
	/// For each listed victim, takes damage from the attacker's damage calculator, scales it,
	/// applies it to the cached HP, and adds one effect to a single response. That response is sent
	/// after the loop.
	/// </summary>
	private void OnTroopAttack(TroopAttack evt)
	{
		evt.ReturnCode = 0;
		evt.Response.AttackerID = evt.Request.AttackerID;
		evt.Response.SkillID = evt.Request.SkillID;
		UnitBase attacker = CombatUnitManager.Instance.GetTroopById(evt.Request.AttackerID);

		List<int> damages = evt.Request.GetAttackList();
		for (int i = 0; i < damages.Count; ++i)
		{
			int victimID = damages[i];
			UnitBase victim = CombatUnitManager.Instance.GetTroopById(victimID);
			float power = 0.0f;
			// Damage ratios are matched to victims by index, so the two lists have to line up.
			float ratio = evt.Request.GetDamageRatios()[i];

			// Unknown victim ids are skipped, so they get no effect entry.
			if (victim == null) continue;

			bool critical = false;
			if (attacker is DefenseTowerUnit)
			{
				DefenseTowerUnit attackerTroop = (DefenseTowerUnit)attacker;

				power = attackerTroop.DmgCal.AttackObject(victim.DmgCal, attackerTroop.NMSkillDic[evt.Request.SkillID], out critical);
			}
			else if (attacker is TroopUnit)
			{
				TroopUnit attackerTroop = (TroopUnit)attacker;
				power = attackerTroop.DmgCal.AttackObject(victim.DmgCal, attackerTroop.NMSkillDic[evt.Request.SkillID], out critical);
			}
			else
			{
				Debug.LogError("Offline mode doesn't support this type of attack");
			}
			// An attacker that is neither a tower nor a troop still arrives here with power 0, so
			// its effect shows no damage.
			power *= ratio;

			if (GameFlow.Instance._CombatSettings.Type == CombatType.QUICKMATCH && GameFlow.Instance._CombatSettings.MatchType == MatchType.STANDARD)
			{
				power *= GarrisonSingleton<GameSettingsManager>.Instance.Settings.qmdmgratio;
			}

			// Handle special case
			if (GameFlow.Instance._CombatSettings.Type == CombatType.CASUAL)
			{
				if (attacker.IsLocal)
				{
					if (!victim.IsLocal)
					{
						// Runs before the cache is seeded below, so each enemy unit gets the HP
						// adjustment only once.
						if (!this.currentHPs.ContainsKey(victim.NetworkID))
						{
							victim.UnitStats.TutorialHPAdjust(this.EnemyHPRatio);
						}
					}
				}
			}

			if (!currentHPs.ContainsKey(victim.NetworkID))
			{
				currentHPs.Add(victim.NetworkID, victim.UnitStats.CurHp);
			}

			// A Scramble primary skill that targets its own caster sets power to the caster's
			// whole cached HP. The casual multipliers below still apply after this.
			if (evt.Request.SkillID == SkillIDRef.SKILLIDS[ItemIDRef.SCRAMBLE].Primary && victimID == evt.Request.AttackerID)
			{
				power = currentHPs[victim.NetworkID];
			}

			// handle power limit
			if (GameFlow.Instance._CombatSettings.Type == CombatType.CASUAL)
			{
				if (!attacker.IsLocal)
				{
					power *= EnemyAttackPowerRatio;
					if (PreventEnemyDestroying)
					{
						if (currentHPs[victim.NetworkID] < 0.5f * victim.UnitStats.MaxHp)
						{
							return;
						}
					}
				}
				else
				{
					power *= LocalAttackPowerRatio;
				}
			}

			// Negative power raises HP, so the result is clamped to 0..MaxHp. For example, cached
			// 100 with power 30 gives 70, and cached 100 with power -20 and MaxHp 110 gives 110
			// rather than 120.
			float newHp = currentHPs[victim.NetworkID] - power;
			if (newHp > victim.UnitStats.MaxHp)
			{
				newHp = victim.UnitStats.MaxHp;
			}
			else if (newHp < 0)
			{
				newHp = 0;
			}

			currentHPs[victim.NetworkID] = newHp;
			EffectInfo effect = new EffectInfo();
			effect.NetworkID = victimID;
			effect.HP = newHp;
			effect.Damage = power;
			effect.IsCritical = critical;
			evt.Response.AddTargetEffect(effect);
			// DamageID and FirstTime are copied once per victim, so the response holds the
			// request's values.
			evt.Response.DamageID = evt.Request.DamageID;
			evt.Response.FirstTime = evt.Request.FirstTime;

			if (victim is ResUnit)
			{
				// For a resource unit, the cached HP is replaced by whatever OnAttackRp returns,
				// which can reset it to full.
				currentHPs[victim.NetworkID] = this.OnAttackRp(victim as ResUnit, attacker, newHp);
			}
		}

		SendResponse(evt);
	}

	/// <summary>
	/// At 0 HP the point is given to the attacker's team master, its new state is broadcast as an
	/// "rp" room variable, and MaxHp is returned so the point starts fresh. Otherwise it records
	/// damage and keeps the HP.
	/// </summary>
	private float OnAttackRp(ResUnit victim, UnitBase attacker, float hp)
	{
		ResourcePoint rp = resourcePoints.Find(rpInList => rpInList.NetworkID == victim.NetworkID);
		if (hp == 0)
		{
			int masterId = attacker.team.MasterId;
			rp.Taken(masterId);

			RoomVariable var = new RoomVariable("rp", rp.Package());
			UpdateRoomVariables response = UpdateRoomVariables.CreateCommand<UpdateRoomVariables>();
			response.Response.AddVariable(var);
			response.ReturnCode = 0;
			SendResponse(response);
			return victim.UnitStats.MaxHp;
		}
		else
		{
			rp.TakeDamage();
			return hp;
		}
	}

	/// <summary>
	/// Gives every unit in the request a fresh offline network id and returns them all in one
	/// response that is sent after the loop.
	/// </summary>
	private void OnCharTransform(CharTransform evt)
	{
		evt.ReturnCode = 0;
		List<TransformInfo> unitList = evt.Request.GetUnitList();
		foreach (TransformInfo unitEvt in unitList)
		{
			// A castle is rebuilt at the origin with unit scale, keeping only ownership and team
			// from the request.
			if (unitEvt.ItemID == (int)ItemIDRef.CASTLE)
			{
				TransformInfo unitInfo = new TransformInfo();
				unitInfo.IsMine = unitEvt.IsMine;
				unitInfo.NetworkID = GetOfflineID;
				unitInfo.TeamID = unitEvt.TeamID;
				unitInfo.ItemID = (int)ItemIDRef.CASTLE;
				unitInfo.Position = new float[3];
				unitInfo.Scale = new float[3] { 1, 1, 1 };
				evt.Response.AddUnit(unitInfo);
			}
			else if (unitEvt.ItemID == (int)ItemIDRef.RESOURCEPOINT)
			{
				ResourcePointInfo rpInfo = new ResourcePointInfo();
				rpInfo.MasterID = 9999999;
				rpInfo.ProductionRate = GarrisonSingleton<GameSettingsManager>.Instance.Settings.rpprodrate;
				rpInfo.ProductionCD = GarrisonSingleton<GameSettingsManager>.Instance.Settings.rpprodcd;
				rpInfo.MaxCapture = GarrisonSingleton<GameSettingsManager>.Instance.Settings.rpcapmax;
				rpInfo.NetworkID = GetOfflineID;
				rpInfo.BuildingFinished = true;

				ResourcePoint rp = new ResourcePoint(rpInfo);

				resourcePoints.Add(rp);

				// The "rp" room variable is sent before this command's own response, so the
				// resource point's state arrives ahead of its unit.
				RoomVariable var = new RoomVariable("rp", rp.Package());
				UpdateRoomVariables response = UpdateRoomVariables.CreateCommand<UpdateRoomVariables>();
				response.Response.AddVariable(var);
				response.ReturnCode = 0;
				SendResponse(response);

				{

					TransformInfo unitInfo = new TransformInfo();
					unitInfo.IsMine = false;
					unitInfo.NetworkID = rpInfo.NetworkID;
					unitInfo.ItemID = (int)ItemIDRef.RESOURCEPOINT;
					unitInfo.Position = new float[3];
					unitInfo.Scale = new float[3] { 1, 1, 1 };
					evt.Response.AddUnit(unitInfo);
				}
			}
			else if (unitEvt.ItemID == (int)ItemIDRef.DEFENSETOWER)
			{
				if (GameFlow.Instance._CombatSettings.Type == CombatType.CASUAL)
				{
					// In casual combat, tower ownership is worked out from the team id rather than
					// taken from the request.
					unitEvt.IsMine = unitEvt.TeamID == CombatManager.Instance.LocalTeamId;
				}

				unitEvt.NetworkID = GetOfflineID;
				evt.Response.AddUnit(unitEvt);
			}
			else
			{
				unitEvt.NetworkID = GetOfflineID;
				evt.Response.AddUnit(unitEvt);
			}
		}
		SendResponse(evt);
	}

	/// <summary>
	/// Queues a resource value of 10000 for every player currently in the room.
	/// </summary>
	public void QMAddResource()
	{
		UpdateRoomPlayerVariables evt = UpdateRoomPlayerVariables.CreateCommand<UpdateRoomPlayerVariables>();

		// increase resource for each player
		foreach (RoomPlayerInfo playerInfo in GameRoom.Instance.CurrentRoomPlayers)
		{
			int masterId = playerInfo.MasterID;
			int resCount = 10000;
			RPVariable var = new RPVariable();
			var.Key = (byte)RPInfoType.Resource;
			var.MasterID = masterId;
			var.Value = resCount;
			evt.Request.AddVariable(var);
		}

		NetworkManager.Instance.QueryServerEvent(evt, false);
	}

	/// <summary>
	/// QMGameOver, TutorialGameOver and CampaignGameOver build the same room variable and differ
	/// only in the flag passed to QueryServerEvent.
	/// </summary>
	public void QMGameOver(bool isWin)
	{
		IsLocalPlayerWon = isWin;

		UpdateRoomVariables evt = UpdateRoomVariables.CreateCommand<UpdateRoomVariables>();
		evt.Request.AddVariable(new RoomVariable((byte)24, isWin));

		NetworkManager.Instance.QueryServerEvent(evt, true);
	}

	public void TutorialGameOver(bool isWin)
	{
		IsLocalPlayerWon = isWin;

		UpdateRoomVariables evt = UpdateRoomVariables.CreateCommand<UpdateRoomVariables>();
		evt.Request.AddVariable(new RoomVariable((byte)24, isWin));

		NetworkManager.Instance.QueryServerEvent(evt, false);
	}

	/// <summary>
	/// Grants the starting resource first, then creates and broadcasts one resource point per
	/// resource-type NPC entry. No unit is added to any transform response here.
	/// </summary>
	public void LoadMap(FensaRo.Garrison.Campaign.CampaignConfig config)
	{
		CampaignAddResource(config.startResource);

		List<FensaRo.Garrison.Campaign.UnitData> npcList = config.npcDataList.FindAll(
			u => u.type == ItemIDRef.RESOURCEPOINT
			);

		foreach (FensaRo.Garrison.Campaign.UnitData npc in npcList)
		{
			ResourcePointInfo rpInfo = new ResourcePointInfo();
			rpInfo.MasterID = 9999999;
			rpInfo.ProductionRate = GarrisonSingleton<GameSettingsManager>.Instance.Settings.rpprodrate;
			rpInfo.ProductionCD = GarrisonSingleton<GameSettingsManager>.Instance.Settings.rpprodcd;
			rpInfo.MaxCapture = GarrisonSingleton<GameSettingsManager>.Instance.Settings.rpcapmax;
			rpInfo.NetworkID = GetOfflineID;
			rpInfo.BuildingFinished = true;

			ResourcePoint rp = new ResourcePoint(rpInfo);

			resourcePoints.Add(rp);

			RoomVariable var = new RoomVariable("rp", rp.Package());
			UpdateRoomVariables response = UpdateRoomVariables.CreateCommand<UpdateRoomVariables>();
			response.Response.AddVariable(var);
			response.ReturnCode = 0;
			SendResponse(response);
		}
	}

	public void LoadCampaignEnemyInfo()
	{
		RoomPlayerInfo rpInfo = new RoomPlayerInfo();
		rpInfo.Avatar = 10030;
		// Uses the same master id that new resource points are created with.
		rpInfo.MasterID = 9999999;
		rpInfo.NickName = "Computer";
		rpInfo.TeamID = 0;
		GameRoom.Instance.AddPlayerInfo(rpInfo);
	}

	/// <summary>
	/// Sends amount as the resource value for each room player, through the same path as
	/// QMAddResource.
	/// </summary>
	public void CampaignAddResource(int amount)
	{
		UpdateRoomPlayerVariables evt = UpdateRoomPlayerVariables.CreateCommand<UpdateRoomPlayerVariables>();

		// increase resource for each player
		foreach (RoomPlayerInfo playerInfo in GameRoom.Instance.CurrentRoomPlayers)
		{
			int masterId = playerInfo.MasterID;
			int resCount = amount;
			RPVariable var = new RPVariable();
			var.Key = (byte)RPInfoType.Resource;
			var.MasterID = masterId;
			var.Value = resCount;
			evt.Request.AddVariable(var);
		}

		NetworkManager.Instance.QueryServerEvent(evt, false);
	}

	public void CampaignGameOver(bool isWin)
	{
		IsLocalPlayerWon = isWin;

		UpdateRoomVariables evt = UpdateRoomVariables.CreateCommand<UpdateRoomVariables>();
		evt.Request.AddVariable(new RoomVariable((byte)24, isWin));

		NetworkManager.Instance.QueryServerEvent(evt, true);
	}

	public void Update()
	{
		if (StartGeneratingResource)
		{
			UpdateResource();
		}
	}

	private float _DefaultResGenTimer = 1.0f;

	/// <summary>
	/// The timer is reset to a full second rather than carrying the overshoot. At about 0.016 s per
	/// frame, default income arrives roughly every 63 frames.
	/// </summary>
	private void UpdateResource()
	{
		// Every player gets the default income of defgainrate whenever the timer drops below
		// zero, and the timer is then reset to one second.
		_DefaultResGenTimer -= Time.deltaTime;
		bool defaultIncome = _DefaultResGenTimer < 0;
		if (defaultIncome)
		{
			_DefaultResGenTimer = 1.0f;
		}

		foreach (RoomPlayerInfo player in GameRoom.Instance.CurrentRoomPlayers)
		{
			// Only points owned by a room player are updated and collected, so unowned points are
			// not ticked here.
			List<ResourcePoint> rps = resourcePoints.FindAll(r => r.MasterId == player.MasterID);
			int genAmount = 0;

			if (defaultIncome)
			{
				genAmount += GarrisonSingleton<GameSettingsManager>.Instance.Settings.defgainrate;
			}

			foreach (ResourcePoint rp in rps)
			{
				rp.Update();
				genAmount += rp.Collect();
			}

			// A player with nothing to collect gets no update command that frame.
			if (genAmount != 0)
			{
				// The value sent is the player's new total, not the amount added.
				int res = GameRoom.Instance.GetPlayerResource(player.MasterID) + genAmount;

				UpdateRoomPlayerVariables evt = UpdateRoomPlayerVariables.CreateCommand<UpdateRoomPlayerVariables>();
				RPVariable var = new RPVariable();
				var.Key = (byte)RPInfoType.Resource;
				var.MasterID = player.MasterID;
				var.Value = res;
				evt.Request.AddVariable(var);

				NetworkManager.Instance.QueryServerEvent(evt, false);
			}
		}
	}
}
