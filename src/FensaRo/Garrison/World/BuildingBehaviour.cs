/*
 * Turns taps on a garrison building into world-stage navigation and tracks whether the building is
 * being pressed. Every frame, Update looks for a finished touch while the world is on the MAIN
 * stage. It casts a ray from the main camera through the touch point against the Default layer and
 * reacts only if the nearest hit is this object's transform and the camera is not being dragged. A
 * hit first fires any pending one-shot tutorial trigger and TapAction, then pushes the stage
 * mapped from m_BuildingType and plays the building sound. PrepareHighlighting then repeats the
 * raycast for a held touch and sets the highlight flag.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Utils;
using FensaRo.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// Each instance raycasts on its own, so every building in the scene casts the same ray and
    /// only the one whose transform is hit acts.
    /// </summary>
    public class BuildingBehaviour : MonoBehaviour
    {
        public BuildingType m_BuildingType;

        [HideInInspector]
        public string BuildingAnimatorTrigger = string.Empty;
        /// <summary>
        /// Callback that runs once, together with the tutorial trigger. Both must be set for either
        /// one to run.
        /// </summary>
        public UnityAction TapAction;

        private float _HighLightingModifier = 2f;

        /// <summary>
        /// True while the highlight is on, which lets HighLightToggle ignore repeated requests for
        /// the state it already has.
        /// </summary>
        private bool _IsHighLighting;
        private MeshRenderer _MyMeshRenderer;
        private Color _InitialColor;

        void Start()
        {
            _MyMeshRenderer = GetComponent<MeshRenderer>();

        }

        void Update()
        {
            // Only the frame in which a touch ends counts as a tap. Held touches are handled by
            // PrepareHighlighting.
            if (UnitySingleton<CrossPlatformInput>.Instance.IsTouchEnd(true, 0))
            {
                // Taps are ignored while any other stage is current, so buildings behind an open
                // stage do not respond.
                if (WorldManager.Instance.CurrentGarrison == WorldStage.MAIN)
                {
                    Ray ray = Camera.main.ScreenPointToRay(UnitySingleton<CrossPlatformInput>.Instance.TouchPositionOnScreen(0));
                    RaycastHit hit;

                    // Unity's Default layer is index 0, so the mask is 1 << 0 = 1 and the ray only
                    // hits objects on that layer, up to 1000 units away.
                    int layerMask = 1 << LayerMask.NameToLayer("Default");
                    if (Physics.Raycast(ray, out hit, 1000, layerMask))
                    {
                        // A touch that ends a camera drag is not a tap. This return leaves Update
                        // before PrepareHighlighting, so the highlight flag keeps its previous
                        // value for this frame.
                        if (CameraController.Instance.PlayerIsDraggingCamera())
                        {
                            return;
                        }
                        // Raycast reports only the nearest collider, so a building behind another
                        // one does not react.
                        if (this.transform == hit.transform)
                        {

                            // The tutorial step runs only when a tutorial manager exists, a
                            // trigger name is set and a callback is set; if any is missing, the
                            // step is skipped.
                            if (WorldManager.Instance.TutorialMgr != null && !string.IsNullOrEmpty(BuildingAnimatorTrigger) && TapAction != null)
                            {
                                WorldManager.Instance.TutorialMgr.TriggerAnimator(BuildingAnimatorTrigger);

                                TapAction();
                                // Clear to prevent recurring
                                BuildingAnimatorTrigger = string.Empty;
                                TapAction = null;
                                // The label for this building type holds its own TapAction, which
                                // is cleared here so the callback is dropped from both the
                                // building and its label.
                                WorldManager.Instance._UI._WorldView.GetLabelByBuilding(this.m_BuildingType).TapAction = null;
                            }

                            // The switch runs whether or not the tutorial block ran, so a tutorial
                            // tap still navigates.
                            switch (this.m_BuildingType)
                            {
                                case BuildingType.STORE:
                                    WorldManager.Instance.PushNext(WorldStage.STORE);
                                    break;
                                case BuildingType.EVENTS:
                                    WorldManager.Instance.PushNext(WorldStage.EVENTS);
                                    break;
                                case BuildingType.TAVERN:
                                    WorldManager.Instance.PushNext(WorldStage.TAVERN);
                                    break;
                                case BuildingType.QUEST:
                                    WorldManager.Instance.PushNext(WorldStage.QUESTS);
                                    break;
                                case BuildingType.RUNEFORGE:
                                    WorldManager.Instance.PushNext(WorldStage.RUNE);
                                    break;
                                case BuildingType.MAILBOX:
                                    WorldManager.Instance.PushNext(WorldStage.MAILBOX);
                                    break;
                                case BuildingType.CACHEBOX:
                                    WorldManager.Instance.PushNext(WorldStage.REWARD);
                                    break;
                                case BuildingType.LEADERBOARD:
                                    WorldManager.Instance.PushNext(WorldStage.LEADERBOARD);
                                    break;
                                case BuildingType.FRIENDS:
                                    WorldManager.Instance.PushNext(WorldStage.FRIEND);
                                    break;
                                case BuildingType.GUILDS:
                                    WorldManager.Instance.PushNext(WorldStage.GUILD);
                                    break;
                                case BuildingType.COMBAT_PVP:
                                    {
                                        // Combat settings are written before PushNext, so anything
                                        // that reads them on entering PRECOMBAT sees the new type
                                        // and match type.
                                        UnitySingleton<GameFlow>.Instance._CombatSettings.Type = MySqlSerialization.CombatType.PVP;
                                        UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType = MySqlSerialization.MatchType.STANDARD;
                                        WorldManager.Instance.PushNext(WorldStage.PRECOMBAT);
                                    }
                                    break;
                                case BuildingType.COMBAT_QUICKMATCH:
                                    {
                                        UnitySingleton<GameFlow>.Instance._CombatSettings.Type = MySqlSerialization.CombatType.QUICKMATCH;
                                        UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType = MySqlSerialization.MatchType.STANDARD;
                                        WorldManager.Instance.PushNext(WorldStage.PRECOMBAT);
                                    }
                                    break;
                                case BuildingType.COMBAT_PVP_WEEKLY_RANKEDMATCH:
                                    {
                                        // The weekly ranked match reuses the QUICKMATCH type with
                                        // the WEEKLY_BOSS_MATCH match type. It sends a server
                                        // event request with ClaimRewards set, and then goes to
                                        // BOSS instead of PRECOMBAT.
                                        UnitySingleton<GameFlow>.Instance._CombatSettings.Type = MySqlSerialization.CombatType.QUICKMATCH;
                                        UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType = MySqlSerialization.MatchType.WEEKLY_BOSS_MATCH;

                                        var gameMode = NMServerCommand<NMOperation.GameModeAction.EventRequest, NMOperation.GameModeAction.EventResponse>.CreateCommand<NMOperation.GameModeAction>();
                                        gameMode.Request.ClaimRewards = true;
                                        UnitySingleton<NetworkManager>.Instance.QueryServerEvent(gameMode);

                                        WorldManager.Instance.PushNext(WorldStage.BOSS); 
                                    }
                                    break;
                                case BuildingType.COMBAT_CAMPAIGN:
                                    WorldManager.Instance.PushNext(WorldStage.CAMPAIGN);
                                    break;
                                // Unlisted building types only log an error, and the stage stays
                                // unchanged.
                                default:
                                    Debug.LogError("Unsupported building type: " + this.m_BuildingType.ToString());
                                    break;
                            }
                            // The sound plays on every hit on this building, the default case
                            // included.
                            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_BUILDING);
                        }
                    }
                }
            }
            // This runs every frame except when the drag check has returned early.
            PrepareHighlighting();
        }

        /// <summary>
        /// Sets the highlight on only when a touch is held, the stage is MAIN and the ray's nearest
        /// hit is this building. In every other case it sets the highlight off.
        /// </summary>
        void PrepareHighlighting()
        {
            if (UnitySingleton<CrossPlatformInput>.Instance.IsTouchHeld(0))
            {
                if (WorldManager.Instance.CurrentGarrison == WorldStage.MAIN)
                {
                    Ray ray = Camera.main.ScreenPointToRay(UnitySingleton<CrossPlatformInput>.Instance.TouchPositionOnScreen(0));
                    RaycastHit hit;

                    int layerMask = 1 << LayerMask.NameToLayer("Default");
                    if (Physics.Raycast(ray, out hit, 1000, layerMask))
                    {
                        if (this.transform == hit.transform)
                        {
                            HighLightToggle(true);
                            return;
                        }
                    }
                }
            }

            HighLightToggle(false);
        }

        /// <summary>
        /// Changes the flag only when the requested state differs, so repeated calls with the same
        /// value return early.
        /// </summary>
        void HighLightToggle(bool highLightOn)
        {
            if (highLightOn)
            {
                if (_IsHighLighting)
                    return;

                _IsHighLighting = true;
            }
            else
            {
                if (!_IsHighLighting)
                    return;
                
                _IsHighLighting = false;
            }
        }
    }
}
