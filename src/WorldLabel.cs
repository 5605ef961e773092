/*
 * A tappable label placed over a world building. InitWorldLabel sets its localized text, tints
 * combat buildings, hides the notification icon and picks a screen offset by building type.
 * OnLabelPress first runs any pending tutorial step and then ignores the tap if the camera is
 * being dragged. Otherwise it pushes the world stage for that building. For combat buildings it
 * first writes GameFlow's combat and match type.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using UnityEngine.Events;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.World;

public class WorldLabel : MonoBehaviour
{
	public BuildingType m_BuildingType;
	public Text LabelText;
	public Image WorldLabelBackground;
	public Image NotificationIcon;

	/// <summary>
	/// Set by InitWorldLabel from the building type, so any value entered in the inspector would be
	/// replaced.
	/// </summary>
	[HideInInspector]
	public Vector2 ScreenOffset;

	/// <summary>
	/// A one-shot tutorial action. OnLabelPress runs it only together with a non-empty
	/// BuildingAnimatorTrigger, then clears both.
	/// </summary>
	public UnityAction TapAction;
	[HideInInspector]
	public string BuildingAnimatorTrigger = string.Empty;

	public void InitWorldLabel(BuildingType buildingType)
	{
		m_BuildingType = buildingType;

		LabelText.text = GetLocalizedBuildingLabel(m_BuildingType);

		// Combat buildings get a fixed opaque label color; other buildings keep the prefab's
		// color.
		if (IsCombatBuilding(m_BuildingType))
		{
			LabelText.color = new Color32((byte)243, (byte)222, (byte)84, (byte)255);
		}

		NotificationIcon.enabled = false;

		ScreenOffset = GetScreenOffset(m_BuildingType);
	}

	public void OnLabelPress()
	{
		// Check if tutorial trigger command was sent
		if (WorldManager.Instance.TutorialMgr != null && !string.IsNullOrEmpty(BuildingAnimatorTrigger) && TapAction != null)
		{
			// All three conditions must hold. After one use, the trigger and action are cleared
			// here. The WorldMap building behaviour of the same type also has its TapAction
			// cleared, so the step does not run again from the building.
			WorldManager.Instance.TutorialMgr.TriggerAnimator(BuildingAnimatorTrigger);

			// Run regular building action
			TapAction();

			// Clear out the commands
			BuildingAnimatorTrigger = string.Empty;
			TapAction = null;

			// Clear out receiving buildings commands
			WorldManager.Instance._WorldMap.GetComponent<WorldMap>().BuildingBehaviors
				.Find(x => x.m_BuildingType == m_BuildingType).TapAction = null;
		}

		// The tutorial block has already run at this point. A press during a camera drag can
		// therefore consume the tutorial step while the stage push below is skipped.
		if (CameraController.Instance.PlayerIsDraggingCamera())
		{
			return;
		}

		switch (m_BuildingType)
		{
			case BuildingType.STORE:
				WorldManager.Instance.PushNext(WorldStage.STORE, false);
				break;

			case BuildingType.EVENTS:
				WorldManager.Instance.PushNext(WorldStage.EVENTS, false);
				break;

			case BuildingType.TAVERN:
				WorldManager.Instance.PushNext(WorldStage.TAVERN, false);
				break;

			case BuildingType.QUEST:
				WorldManager.Instance.PushNext(WorldStage.QUESTS, false);
				break;

			case BuildingType.RUNEFORGE:
				WorldManager.Instance.PushNext(WorldStage.RUNE, false);
				break;

			case BuildingType.MAILBOX:
				WorldManager.Instance.PushNext(WorldStage.MAILBOX, false);
				break;

			case BuildingType.CACHEBOX:
				WorldManager.Instance.PushNext(WorldStage.REWARD, false);
				break;

			case BuildingType.LEADERBOARD:
				WorldManager.Instance.PushNext(WorldStage.LEADERBOARD, false);
				break;

			case BuildingType.FRIENDS:
				WorldManager.Instance.PushNext(WorldStage.FRIEND, false);
				break;

			case BuildingType.GUILDS:
				WorldManager.Instance.PushNext(WorldStage.GUILD, false);
				break;

			// Each combat building writes the combat and match type before pushing, because the
			// next screens read them from GameFlow. The boss building pairs QUICKMATCH with
			// WEEKLY_BOSS_MATCH and pushes BOSS instead of PRECOMBAT.
			case BuildingType.COMBAT_PVP:
				GameFlow.Instance._CombatSettings.Type = FensaRo.Garrison.Utils.MySqlSerialization.CombatType.PVP;
				GameFlow.Instance._CombatSettings.MatchType = FensaRo.Garrison.Utils.MySqlSerialization.MatchType.STANDARD;
				WorldManager.Instance.PushNext(WorldStage.PRECOMBAT, false);
				break;

			case BuildingType.COMBAT_QUICKMATCH:
				GameFlow.Instance._CombatSettings.Type = FensaRo.Garrison.Utils.MySqlSerialization.CombatType.QUICKMATCH;
				GameFlow.Instance._CombatSettings.MatchType = FensaRo.Garrison.Utils.MySqlSerialization.MatchType.STANDARD;
				WorldManager.Instance.PushNext(WorldStage.PRECOMBAT, false);
				break;

			case BuildingType.COMBAT_PVP_WEEKLY_RANKEDMATCH:
				GameFlow.Instance._CombatSettings.Type = FensaRo.Garrison.Utils.MySqlSerialization.CombatType.QUICKMATCH;
				GameFlow.Instance._CombatSettings.MatchType = FensaRo.Garrison.Utils.MySqlSerialization.MatchType.WEEKLY_BOSS_MATCH;
				WorldManager.Instance.PushNext(WorldStage.BOSS, false);
				break;

			case BuildingType.COMBAT_CAMPAIGN:
				WorldManager.Instance.PushNext(WorldStage.CAMPAIGN, false);
				break;

			default:
				Debug.LogWarning("Unsupported building type: " + m_BuildingType.ToString());
				break;
		}

		// The building sound plays for every press that gets past the drag check, including
		// unsupported types.
		SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_BUILDING);
	}

	bool IsCombatBuilding(BuildingType buildingType)
	{
		return (buildingType == BuildingType.COMBAT_PVP
			|| buildingType == BuildingType.COMBAT_QUICKMATCH
			|| buildingType == BuildingType.COMBAT_PVP_WEEKLY_RANKEDMATCH);
	}

	/// <summary>
	/// Unknown types log an error and get a placeholder label.
	/// </summary>
	string GetLocalizedBuildingLabel(BuildingType buildingType)
	{
		switch (buildingType)
		{
			case BuildingType.STORE:
				return LOC.TXT("__STORE");
			case BuildingType.EVENTS:
				return LOC.TXT("__EVENTS");
			case BuildingType.TAVERN:
				return LOC.TXT("__TAVERN");
			case BuildingType.QUEST:
				return LOC.TXT("__QUESTS");
			case BuildingType.RUNEFORGE:
				return LOC.TXT("__RUNEFORGE");
			case BuildingType.MAILBOX:
				return LOC.TXT("__MAIL");
			case BuildingType.CACHEBOX:
				return LOC.TXT("__REWARDS");
			case BuildingType.LEADERBOARD:
				return LOC.TXT("__LEADERBOARD");
			case BuildingType.COMBAT_PVP:
				return LOC.TXT("__PVP");
			case BuildingType.COMBAT_QUICKMATCH:
				return LOC.TXT("__QUICKMATCH");
			case BuildingType.COMBAT_PVP_WEEKLY_RANKEDMATCH:
				return LOC.TXT("__BOSS");
			case BuildingType.FRIENDS:
				return LOC.TXT("__FRIENDS");
			case BuildingType.GUILDS:
				return LOC.TXT("__GUILD");
			case BuildingType.COMBAT_CAMPAIGN:
				return LOC.TXT("__CAMPAIGN");
			default:
				Debug.LogError("Missing Label for building!");
				return "?????";
		}
	}

	/// <summary>
	/// The default case logs a warning and returns a zero offset. FRIENDS, GUILDS and
	/// COMBAT_CAMPAIGN have no case here, so they get the zero offset.
	/// </summary>
	Vector2 GetScreenOffset(BuildingType buildingType)
	{
		switch (buildingType)
		{
			case BuildingType.TAVERN:
				return new Vector2(50, 150);
			case BuildingType.MAILBOX:
				return new Vector2(0, -25);
			case BuildingType.RUNEFORGE:
				return new Vector2(0, -25);
			case BuildingType.QUEST:
				return new Vector2(0, -25);
			case BuildingType.STORE:
				return new Vector2(0, -25);
			case BuildingType.COMBAT_PVP:
				return new Vector2(0, -25);
			case BuildingType.COMBAT_PVP_WEEKLY_RANKEDMATCH:
				return new Vector2(0, 50);
			case BuildingType.COMBAT_QUICKMATCH:
				return new Vector2(-50, -150);
			case BuildingType.EVENTS:
			case BuildingType.CACHEBOX:
			case BuildingType.LEADERBOARD:
				return new Vector2(0, -25);
			default:
				Debug.LogWarning("Missing ScreenOffset for building!");
				return new Vector2(0f, 0f);
		}
	}
}
