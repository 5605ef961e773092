/*
 * Builds and tracks the combat HUD screens. The InitializeHUD coroutine shows the matchmaking
 * loading view and loads six prefabs. It then instantiates them one per frame, registers each with
 * CombatManager and hides it. GetUIMask picks which screens' masks to add from CombatManager's
 * current combat stage, and the stage handlers trigger screen-specific loading.
 */
using FensaRo.Garrison.Combat.UI;
using FensaRo.Garrison.Common;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.Combat.UI
{
	public class CombatUIManager : GameUIController
	{
		/// <summary>
		/// Set in Awake, so the last instance to wake replaces any earlier one.
		/// </summary>
		protected static CombatUIManager _this;

		public MatchMakingCombatViewUI _MatchmakingLoadingView;

		public CombatViewUI _CombatView;

		public MatchEndMenu _MatchEndMenu;

		public PauseMenu _PauseMenu;

		private SettingsMenu _SettingsMenu;
		
		private StatsViewUI _StatsView;
		
		public RectTransform _RectangleSelector;

		public FormationMenu _FormationMenu;

		public ScreenElement _ReconnectMask;

		public static CombatUIManager Instance {
			get{ return _this; }
		}

		public virtual void Awake()
		{
			_this = this;
		}


		public virtual void Start ()
		{

		}

		public virtual void Update ()
		{


		}


		/// <summary>
		/// The private _SettingsMenu and _StatsView are only assigned here, so GetUIMask and
		/// OnStatsBegin rely on this coroutine having run.
		/// </summary>
		public IEnumerator InitializeHUD()
		{
			CombatManager manager = CombatManager.Instance;
			manager.AppendScreen( _MatchmakingLoadingView );
			yield return new WaitForEndOfFrame();

			// The six paths listed are the same ones passed to addScreen below, and LoadUIAssets
			// is awaited before the first addScreen call.
			loadList.Clear();
			loadList.Add("Prefabs/Combat/UI/SettingsMenu");
			loadList.Add("Prefabs/Combat/UI/PauseMenu");
			loadList.Add("Prefabs/Combat/UI/MatchEndMenu");
			loadList.Add("Prefabs/Combat/UI/CombatStatsView");
			loadList.Add("Prefabs/Combat/UI/CombatView");
			loadList.Add("Prefabs/Combat/UI/FormationMenu");
			// Instantiates a prefab under this transform, registers it with CombatManager and
			// leaves it inactive.
			Func<string, ScreenElement> addScreen = delegate(string path) {
				var se = AppendUIElement(path, transform);
				manager.AppendScreen(se);
				se.gameObject.SetActive(false);
				return se;
			};
			yield return StartCoroutine(LoadUIAssets());
			// Screens are created one per frame, with an end-of-frame wait after each.
			_SettingsMenu = addScreen("Prefabs/Combat/UI/SettingsMenu") as SettingsMenu;
			yield return new WaitForEndOfFrame();
			_PauseMenu = addScreen("Prefabs/Combat/UI/PauseMenu") as PauseMenu;
			yield return new WaitForEndOfFrame();
			_MatchEndMenu = addScreen("Prefabs/Combat/UI/MatchEndMenu") as MatchEndMenu;
			yield return new WaitForEndOfFrame();
			_StatsView = addScreen("Prefabs/Combat/UI/CombatStatsView") as StatsViewUI;
			yield return new WaitForEndOfFrame();
			_CombatView = addScreen("Prefabs/Combat/UI/CombatView") as CombatViewUI;
			yield return new WaitForEndOfFrame();
			_FormationMenu = addScreen("Prefabs/Combat/UI/FormationMenu") as FormationMenu;
			yield return new WaitForEndOfFrame();
			
			// The reconnect mask is optional and is only registered when it has been assigned.
			if (_ReconnectMask != null)
			{
				manager.AppendScreen( _ReconnectMask );
			}
		}

		/// <summary>
		/// ORs the mask of the screen for the current stage into the incoming mask. STATS adds both
		/// the match end menu and the stats view, and any other stage returns the mask unchanged.
		/// </summary>
		public override long GetUIMask(long mask)
		{
			switch(CombatManager.Instance.CurrentCombat)
			{
			case CombatStage.FORMATION:
				mask |= _FormationMenu.Mask;
				break;
			case CombatStage.LOADING:
				mask |=  _MatchmakingLoadingView.Mask;
				break;
			case CombatStage.GAMING:
				mask |= _CombatView.Mask;
				break;
			case CombatStage.PAUSE_MENU:
				mask |= _PauseMenu.Mask;
				break;
			case CombatStage.SETTINGS_MENU:
				mask |= _SettingsMenu.Mask;
				break;
			case CombatStage.MATCHEND:
				mask |=  _MatchEndMenu.Mask;
				break;
			case CombatStage.STATS:
				mask |= _MatchEndMenu.Mask;
				mask |= _StatsView.Mask;
				break;
			case CombatStage.RECONNECT:
				mask |= _ReconnectMask.Mask;
				break;
			default:
				break;
			}
			return mask;
		}

		#region game flow
		public void OnGamingBegin()
		{

		}


		public void OnGamingFinished()
		{
		}

		public void OnLoadingFinished()
		{
			UnitySingleton<SoundManager>.Instance.InitCombatUISounds();
		}

		/// <summary>
		/// Switches the camera out of world view before showing and starting the loading view.
		/// </summary>
		public void OnLoadingBegin()
		{
			CameraController.Instance.InWorldView = false;
			_MatchmakingLoadingView.gameObject.SetActive(true);
			_MatchmakingLoadingView.StartLoading();
		}
		#endregion

		#region formation


		public void OnFormationBegin()
		{
			_FormationMenu.LoadPlayerInfo();
		}

		public void OnFormationFinished()
		{

		}
		#endregion
		#region pause
		public void OnPauseMenuBegin()
		{
		}

		public void OnPauseMenuFinished()
		{
		}
		#endregion
		#region setting
		public void OnSettingsMenuFinished()
		{
		}

		public void OnSettingsMenuBegin()
		{

		}
		#endregion

		#region match end
		public void OnMatchEndBegin()
		{
		}
		public void OnMatchEndFinished()
		{
		}
		#endregion

		#region stats
		public void OnStatsBegin()
		{
			_StatsView.LoadAllStats();
		}

		public void OnStatsFinished()
		{
		}
		#endregion

		#region Reconnect
		public void OnStartReconnect()
		{
			
		}
		
		public void OnReconnectFinished()
		{
			
		}
		#endregion

		/// <summary>
		/// Positions and sizes the selection rectangle in its parent's anchored coordinates.
		/// </summary>
		public void ShowRectangleSelectionIndicator(Vector2 center, Vector2 size)
		{
			_RectangleSelector.gameObject.SetActive(true);
			_RectangleSelector.anchoredPosition = center;
			_RectangleSelector.sizeDelta = size;
		}
		
		public void QuitRectangleSelection()
		{
			_RectangleSelector.gameObject.SetActive(false);
		}

		/// <summary>
		/// Releases the UI assets through UnloadUIAssets when this object is destroyed.
		/// </summary>
		void OnDestroy()
		{
			UnloadUIAssets();
		}
	}
}
