using FensaRo.Garrison.Combat;
using static FensaRo.Garrison.Combat.ResUnit;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Common;
using FensaRo.Utils;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class simulated resource owner's behaviors on client
/// </summary>
internal class ResourcePoint
{
	private ResourcePointInfo data;
	public ResUnitState state;
	private float mTimer;
	private float product;

	public ResourcePoint(ResourcePointInfo info)
	{
		this.data = info;
	}

	/// <summary>
	/// Because RoomVariable can not handle ResourcePointInfo, we need to convert
	/// it to a dictionary.
	/// </summary>
	/// <returns>The package.</returns>
	public Dictionary<byte, object> Package()
	{
		Dictionary<byte, object> dictionary = new Dictionary<byte, object>();
		foreach (byte num in this.data.Package().Keys)
		{
			dictionary.Add(num, this.data.Package()[num]);
		}
		return dictionary;
	}

	public int MasterId
	{
		get
		{
			return this.data.MasterID;
		}
		set
		{
			this.data.MasterID = value;
		}
	}

	public int NetworkID
	{
		get
		{
			return this.data.NetworkID;
		}
	}

	/// <summary>
	/// Handles the state transfer of this resource point.
	/// </summary>
	public void Update()
	{
		if (this.state == ResUnitState.NEUTRAL)
		{
			return;
		}
		// Nothing counts down while the point is still in INIT. Taken is what moves it out of
		// INIT.
		this.mTimer -= Time.deltaTime;
		if (this.mTimer <= 0f)
		{
			this.mTimer = 0f;
			if (this.state == ResUnitState.RECOVERING)
			{
				// When recovery ends, the point is marked built and the whole point is pushed to
				// the room as "rp", so other clients see it finish.
				this.data.BuildingFinished = true;
				this.state = ResUnitState.PRODUCING;
				this.mTimer = this.data.ProductionCD;
				RoomVariable v = new RoomVariable("rp", Package());
				var operation = NMServerCommand<NMOperation.UpdateRoomVariables.EventRequest, NMOperation.UpdateRoomVariables.EventResponse>.CreateCommand<NMOperation.UpdateRoomVariables>();
				operation.Request.AddVariable(v);
				UnitySingleton<NetworkManager>.Instance.QueryServerEvent(operation, false);
			}
			else if (this.state == ResUnitState.PRODUCING)
			{
				this.mTimer = this.data.ProductionCD;
				// Each expired cooldown adds one ProductionRate. Time left over past zero is
				// dropped, so even a very long frame gives at most one tick.
				this.product += (float)this.data.ProductionRate;
			}
		}
	}

	/// <summary>
	/// Resource point belongs to someone else. Called when server sends updates
	/// on a resource point's lord.
	/// </summary>
	/// <param name="masterId">Master ID.</param>
	public void Taken(int masterId)
	{
		this.data.BuildingFinished = false;
		this.data.MasterID = masterId;
		this.state = ResUnitState.RECOVERING;
		// Capture time is taken from MaxCapture. Product resets to zero, so whatever the previous
		// owner had not collected is lost.
		this.mTimer = this.data.MaxCapture;
		this.product = 0f;
	}

	public void TakeDamage()
	{
	}

	public int Collect()
	{
		// Only whole units are paid out, and the fraction stays behind. For example, product 3.7
		// returns 3 and keeps 0.7.
		int result = Mathf.FloorToInt(this.product);
		this.product -= (float)result;
		return result;
	}
}
