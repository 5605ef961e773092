/*
 * Turns game events into Wwise calls. Most methods set one or more switches on a game object and
 * then post an event, so the event plays the variant those switches select. Music methods mostly
 * move the MUSIC switch rather than post events. Most playback methods return early when
 * GameSettings.Instance.SoundON is false. Announcer and character voice lines share _VOTimer, a
 * per-key cooldown table that those methods fill and Update counts down each frame. Start applies
 * saved volumes through the RTPC sliders, and the UI init methods hook click sounds onto buttons
 * that carry no UISound component.
 */
using System.Collections;
using System.Collections.Generic;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.World;
using FensaRo.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Reached through Instance. Sounds posted on gameObject come from this manager's own object.
    /// Troop and building sounds use the caller's targetGO, so each unit keeps its own switch
    /// values.
    /// </summary>
    public class SoundManager : UnitySingleton<SoundManager>
    {
        SoundStage _CurrentStage;

        const float MUSIC_VOLUME = 0.3f;
        const float MUSIC_FADE_SPEED = 1f;

        /// <summary>
        /// These are the seconds a voice line stays blocked after it plays; GetAnnouncerWaitTime
        /// and GetCharacterWaitTime map each voice type to one of them.
        /// </summary>
        const float ANNOUNCER_WAITTIME_COOLDOWN = 10f;
        const float ANNOUNCER_WAITTIME_SKILLCOOLDOWN = 10f;
        const float ANNOUNCER_WAITTIME_NORESOURCES = 10f;
        const float ANNOUNCER_WAITTIME_UNDERATTACK = 10f;
        const float ANNOUNCER_WAITTIME_UNDERSIEGE = 10f;
        const float CHARACTER_WAITTIME_ATTACK = 10f;
        const float CHARACTER_WAITTIME_MOVE = 10f;
        const float CHARACTER_WAITTIME_SELECT = 10f;
        const float CHARACTER_WAITTIME_SPAWN = 10f;


        Dictionary<int, AudioSource> _Skill_LocalTeam_AudioSources = new Dictionary<int, AudioSource>();
        Dictionary<int, AudioSource> _Skill_RemoteTeam_AudioSource = new Dictionary<int, AudioSource>();

        List<AudioSource> _MatchEnd_AudioSource = new List<AudioSource>();

        public int spawnSoundIndex = 1;

        /// <summary>
        /// Holds the remaining cooldown seconds per voice-line key, such as
        /// "ANNOUNCER_UNDER_ATTACK" or the troop-and-action key built in PlayCharacterVO; while a
        /// key is present, that line is blocked.
        /// </summary>
        Dictionary<string, float> _VOTimer = new Dictionary<string, float>();
        /// <summary>
        /// Reused each frame to collect expired keys, so they can be removed after the scan has
        /// finished.
        /// </summary>
        List<string> _TempRemovalList = new List<string>();
        List<string> timerKeys = new List<string>();

        /// <summary>
        /// Reads the saved volumes, stored as integer strings from 0 to 100, and passes them to
        /// Wwise as fractions from 0 to 1; nothing is applied when no save exists.
        /// </summary>
        void Start()
        {
            SaveData save_data = SaveLoad.Load();
            if (save_data == null) return;
            string music = save_data.GetValue("MusicVolume");
            string sound = save_data.GetValue("SoundVolume");
            if (!string.IsNullOrEmpty(music))
            {
                // int.Parse throws a FormatException on a non-numeric saved value. For example,
                // "80" becomes 80 in GameSettings and 0.8 on the MX_Slider RTPC.
                GameSettings.Instance.MusicVolume = int.Parse(music);
                MusicVolumeControl(GameSettings.Instance.MusicVolume/100.0f);
            }
            else
            {
                // A missing value is filled with "100" only in the loaded save object;
                // GameSettings and Wwise keep their current volume.
                save_data.SetValue("MusicVolume","100");
            }

            if(!string.IsNullOrEmpty(sound))
            {
                GameSettings.Instance.SoundVolume = int.Parse(sound);
                SoundVolumeControl(GameSettings.Instance.SoundVolume / 100.0f);
            }
            else
            {
                save_data.SetValue("SoundVolume","100");
            }
        }

        /// <summary>
        /// Counts every voice cooldown down by the frame time; at 10 s and 60 fps a key lasts about
        /// 600 frames before it is dropped.
        /// </summary>
        void Update()
        {
            if (_VOTimer.Count > 0)
            {
                _TempRemovalList.Clear();
                // Iterates over a copy of the keys, because writing to a Dictionary while
                // enumerating its own Keys throws InvalidOperationException.
                timerKeys = new List<string>(_VOTimer.Keys);
                foreach (string key in timerKeys)
                {
                    _VOTimer[key] = _VOTimer[key] - Time.deltaTime;
                    // A key expires only once its time is strictly below zero; removal waits until
                    // after the loop for the same enumeration reason.
                    if (_VOTimer[key] < 0)
                    {
                        _TempRemovalList.Add(key);
                    }
                }

                foreach (string key in _TempRemovalList)
                {
                    _VOTimer.Remove(key);
                }
            }
        }

        /// <summary>
        /// Lifts all voice cooldowns at once, so every announcer and character line can play again
        /// immediately.
        /// </summary>
        public void ClearAllSFXTimer()
        {
            _VOTimer.Clear();
        }

        /// <summary>
        /// This is a coroutine, so the bank loads only when the iterator runs; it must be started
        /// with StartCoroutine or yielded, and a plain call loads nothing. After loading it waits
        /// once for the end of the frame.
        /// </summary>
        public IEnumerator LoadSoundBank()
        {
            AkBankManager.LoadBank("GARRISONSFX", false, false);
            yield return new WaitForEndOfFrame();
        }

        #region Music
        /// <summary>
        /// Switches music on or off through Wwise events and reads MusicON at call time, so call it
        /// after that flag changes.
        /// </summary>
        public void MusicToggleControl()
        {
            if (GameSettings.Instance.MusicON)
            {
                AkSoundEngine.PostEvent("TOGGLE_MX_ON", gameObject);
            }
            else
            {
                AkSoundEngine.PostEvent("TOGGLE_MX_OFF", gameObject);
            }
        }

        /// <summary>
        /// No game object is passed, so the RTPC is set globally; Start feeds it values from 0 to
        /// 1.
        /// </summary>
        public void MusicVolumeControl(float value)
        {
            AkSoundEngine.SetRTPCValue("MX_Slider", value);
        }

        /// <summary>
        /// Sets the MUSIC switch and applies both on/off states before restarting Play_MX, so the
        /// music restarts on STARTUP. This is the only method here that posts Play_MX.
        /// </summary>
        public void PlayIntroMusic()
        {//STARTUP
            AkSoundEngine.SetSwitch("MUSIC", "STARTUP", gameObject);
            MusicToggleControl();
            SoundToggleControl();
            AkSoundEngine.PostEvent("Stop_MX", gameObject);
            AkSoundEngine.PostEvent("Play_MX", gameObject);
        }

        /// <summary>
        /// This method and PlayMatchmakingMusic only change the MUSIC switch and post no event.
        /// </summary>
        public void PlayMenuMusic()
        {//MAINMENU
            AkSoundEngine.SetSwitch("MUSIC", "MAINMENU", gameObject);
        }

        public void PlayMatchmakingMusic()
        {//matching
            AkSoundEngine.SetSwitch("MUSIC", "MENU_VS", gameObject);
        }

        /// <summary>
        /// The order is: the mode event, the MX_ingame switch, intensity reset to LOW, and MUSIC
        /// set to INGAME last. A value outside the three cases posts no mode event but still sets
        /// all the switches.
        /// </summary>
        public void PlayInGameMusic(InGameMusic music)
        {
            switch (music)
            {
                case InGameMusic.PVP:
                    AkSoundEngine.PostEvent("Set_PvP", gameObject);
                    break;

                case InGameMusic.QUICKMATCH:
                    AkSoundEngine.PostEvent("Set_QUICKMATCH", gameObject);
                    break;

                case InGameMusic.BOSS_MODE:
                    AkSoundEngine.PostEvent("Set_BOSS_MODE", gameObject);
                    break;

                default:
                    break;
            }
            // ToString yields the enum member name, so the Wwise switch values must match those
            // names exactly.
            AkSoundEngine.SetSwitch("MX_ingame", music.ToString(), gameObject);
            UpdateInGameIntensity(InGameIntensity.LOW);
            AkSoundEngine.SetSwitch("MUSIC", "INGAME", gameObject);
        }

        /// <summary>
        /// PlayInGameMusic calls this with LOW; later calls change intensity without touching the
        /// MUSIC switch.
        /// </summary>
        public void UpdateInGameIntensity(InGameIntensity intensity)
        {
            AkSoundEngine.SetSwitch("MX_PVP_INTENSITY", intensity.ToString(), gameObject);
        }

        /// <summary>
        /// The ending variant is chosen before MUSIC moves to ENDGAME, so the switch already holds
        /// it.
        /// </summary>
        public void PlayEndGameMusic(EndGameMusic music)
        {
            AkSoundEngine.SetSwitch("MX_ENDGAME", music.ToString(), gameObject);
            AkSoundEngine.SetSwitch("MUSIC", "ENDGAME", gameObject);
        }

        /// <summary>
        /// Stopping is not gated by any settings flag.
        /// </summary>
        public void StopMusic()
        {
            AkSoundEngine.PostEvent("Stop_MX", Instance.gameObject);
        }
        #endregion

        #region Sound
        /// <summary>
        /// Does for sound effects what MusicToggleControl does for music, driven by
        /// GameSettings.Instance.SoundON.
        /// </summary>
        public void SoundToggleControl()
        {
            if (GameSettings.Instance.SoundON)
            {
                AkSoundEngine.PostEvent("TOGGLE_SFX_ON", gameObject);
            }
            else
            {
                AkSoundEngine.PostEvent("TOGGLE_SFX_OFF", gameObject);
            }
        }

        public void SoundVolumeControl(float value)
        {
            AkSoundEngine.SetRTPCValue("SFX_Slider", value);
        }

        /// <summary>
        /// Passing true includes inactive buttons. Buttons that have any UISound component are
        /// skipped and keep that component's sound. Each call adds another listener, so call it
        /// once per UI instance, or a click posts the sound several times.
        /// </summary>
        public void InitWorldUISounds()
        {
            var _Buttons = WorldManager.Instance._UI.GetComponentsInChildren<Button>(true);
            for (int i = 0; i < _Buttons.Length; i++)
            {
                if (_Buttons[i].GetComponent<UISound>() == null)
                {
                    _Buttons[i].onClick.AddListener(() =>
                    {
                        PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
                    });
                }
            }
        }

        /// <summary>
        /// Same hookup for the combat UI, also with the positive menu button sound.
        /// </summary>
        public void InitCombatUISounds()
        {
            var _Buttons = CombatManager.Instance._UI.GetComponentsInChildren<Button>(true);
            for (int i = 0; i < _Buttons.Length; i++)
            {
                if (_Buttons[i].GetComponent<UISound>() == null)
                {
                    _Buttons[i].onClick.AddListener(() =>
                    {
                        PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
                    });
                }
            }
        }

        /// <summary>
        /// Posts any Wwise event by name from this manager's object, provided sound is on.
        /// </summary>
        public void PlaySingleSound(string AKEventName)
        {
            if (!GameSettings.Instance.SoundON) return;

            AkSoundEngine.PostEvent(AKEventName, gameObject);
        }

        public void PlayWorldUISound(MenuSFX SFXSwitch)
        {
            if (!GameSettings.Instance.SoundON) return;

            // The MENU switch takes the MenuSFX member name, and Play_MENU then plays that
            // variant.
            AkSoundEngine.SetSwitch("MENU", SFXSwitch.ToString(), gameObject);
            AkSoundEngine.PostEvent("Play_MENU", gameObject);
        }

        /// <summary>
        /// The switch must be set before the event is posted so that the event resolves to the new
        /// value.
        /// </summary>
        private void PlayWwiseSwitch(string switchName, string switchValue, GameObject targetGO, string eventName)
        {
            AkSoundEngine.SetSwitch(switchName, switchValue, targetGO);
            AkSoundEngine.PostEvent(eventName, targetGO);
        }

        public void PlayChestOpenSound(int size)
        {
            // Any size other than 2 or 3, such as 0 or 5, plays the large variant.
            if (!GameSettings.Instance.SoundON) return;

            //2 : small
            //3 : medium
            //4 : large
            PlayWwiseSwitch("CHEST", size == 2 ? "CHEST_SMALL" :
                                         (size == 3 ? "CHEST_MEDIUM" :
                                                      "CHEST_LARGE"), gameObject, "Play_CHEST");

        }

        /// <summary>
        /// Types not listed here, such as BATTLE_BEGIN, VICTORY and DEFEAT, return -1.
        /// PlayAnnouncerSound then starts no cooldown, so those lines can replay at once.
        /// </summary>
        private float GetAnnouncerWaitTime(AnnouncerVO type)
        {
            switch (type)
            {
                case AnnouncerVO.COOLDOWN:
                    return ANNOUNCER_WAITTIME_COOLDOWN;
                case AnnouncerVO.NO_RESOURCES:
                    return ANNOUNCER_WAITTIME_NORESOURCES;
                case AnnouncerVO.SKILL_COOLDOWN:
                    return ANNOUNCER_WAITTIME_SKILLCOOLDOWN;
                case AnnouncerVO.UNDER_ATTACK:
                    return ANNOUNCER_WAITTIME_UNDERATTACK;
                case AnnouncerVO.UNDER_SIEGE:
                    return ANNOUNCER_WAITTIME_UNDERSIEGE;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Voice types not listed return -1 and get no cooldown.
        /// </summary>
        private float GetCharacterWaitTime(CharacterVO type)
        {
            switch (type)
            {
                case CharacterVO.ATTACK:
                    return CHARACTER_WAITTIME_ATTACK;
                case CharacterVO.MOVE:
                    return CHARACTER_WAITTIME_MOVE;
                case CharacterVO.SELECT:
                    return CHARACTER_WAITTIME_SELECT;
                case CharacterVO.SPAWN:
                    return CHARACTER_WAITTIME_SPAWN;
                default:
                    return -1;
            }
        }

        public void PlayAnnouncerSound(AnnouncerVO announcerType)
        {
            if (!GameSettings.Instance.SoundON) return;

            // Outside quick match only the battle-begin, victory and defeat lines pass; in quick
            // match every type may play.
            if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type != CombatType.QUICKMATCH
              && announcerType != AnnouncerVO.BATTLE_BEGIN
              && announcerType != AnnouncerVO.VICTORY
              && announcerType != AnnouncerVO.DEFEAT)
            {
                return;
            }

            // For example, UNDER_ATTACK uses the key "ANNOUNCER_UNDER_ATTACK"; after it plays,
            // repeats within 10 s are dropped.
            string vo_name = "ANNOUNCER_" + announcerType.ToString();
            if (_VOTimer.ContainsKey(vo_name))
            {
                return;
            }

            PlayWwiseSwitch("ANNOUNCER", announcerType.ToString(), gameObject, "Play_ANNOUNCE");

            float waitTime = GetAnnouncerWaitTime(announcerType);
            // Only a positive wait time starts a cooldown; -1 leaves the line free to repeat.
            if (waitTime > 0)
            {
                _VOTimer.Add(vo_name, waitTime);
            }
        }

        public void PlayCharacterVO(ItemIDRef troopType, CharacterVO voType, GameObject targetGO)
        {
            if (!GameSettings.Instance.SoundON) return;

            // Character voice lines play only in quick match and PvP combat.
            if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type != CombatType.QUICKMATCH
              && UnitySingleton<GameFlow>.Instance._CombatSettings.Type != CombatType.PVP
              )
            {
                return;
            }

            // The key has no per-unit part, so all units of one troop type share a cooldown per
            // action. If one ASSASSIN plays SELECT, no ASSASSIN plays SELECT for the next 10 s.
            string vo_name = troopType.ToString() + "_" + voType.ToString();

            if (_VOTimer.ContainsKey(vo_name))
            {
                return;
            }

            // Both switches are set on targetGO, so the line comes from that unit and its switch
            // values stay apart from other units.
            AkSoundEngine.SetSwitch("CHARACTER", troopType.ToString(), targetGO);
            AkSoundEngine.SetSwitch("VO_ACTION", voType.ToString(), targetGO);
            AkSoundEngine.PostEvent("Play_CHAR_DX", targetGO);

            float waitTime = GetCharacterWaitTime(voType);
            if (waitTime > 0)
            {
                _VOTimer.Add(vo_name, waitTime);
            }
        }

        public void PlayCombatUISound(CombatUISFX SFXSwitch)
        {
            if (!GameSettings.Instance.SoundON) return;

            AkSoundEngine.SetSwitch("COMBAT", SFXSwitch.ToString(), gameObject);
            AkSoundEngine.PostEvent("Play_COMBAT", gameObject);
        }

        public void PlayTroopSound(ItemIDRef troopType, CombatFX SFXType, GameObject targetGO)
        {
            if (!GameSettings.Instance.SoundON) return;

            string sfxName = string.Empty;
            // Only ATTACK, DIE, SKILL1, SKILL2 and KILL have an action name; any other CombatFX
            // value returns without posting.
            switch (SFXType)
            {
                case CombatFX.ATTACK:
                    sfxName = "ATTACK";
                    break;
                case CombatFX.DIE:
                    sfxName = "DEATH";
                    break;
                case CombatFX.SKILL1:
                    sfxName = "SKILL_1";
                    break;
                case CombatFX.SKILL2:
                    sfxName = "SKILL_2";
                    break;
                case CombatFX.KILL:
                    sfxName = "KILL";
                    break;
                default:
                    break;
            }

            if (string.IsNullOrEmpty(sfxName)) return;

            AkSoundEngine.SetSwitch("CHARACTER", troopType.ToString(), targetGO);
            AkSoundEngine.SetSwitch("SFX_ACTION", sfxName, targetGO);
            AkSoundEngine.PostEvent("Play_Char_SFX", targetGO);
        }

        public void PlayTroopDeath(ItemIDRef troopType, GameObject targetGO)
        {
            if (!GameSettings.Instance.SoundON) return;

            // Foot soldiers are skipped here; their death sound goes through PlayFootSoldierSound
            // with CombatFX.DIE.
            if (troopType != ItemIDRef.FOOTSOLDIER)
            {
                AkSoundEngine.SetSwitch("CHARACTER", troopType.ToString(), targetGO);
                AkSoundEngine.PostEvent("Play_DEATH", targetGO);
            }
        }

        public void PlayBuildingSound(ItemIDRef buildingType, CombatFX SFXType, GameObject targetGO)
        {
            if (!GameSettings.Instance.SoundON) return;

            // A switch group, a value and an event are built from building type and effect; a
            // sound posts only when all three are set, so unmatched pairs stay silent.
            string switch_type = string.Empty;
            string switch_value = string.Empty;
            string event_name = string.Empty;

            switch (buildingType)
            {
                case ItemIDRef.RESOURCEPOINT:
                    // For resource points, ATTACK maps to the break sound and DESTROY to the
                    // capture sound.
                    switch (SFXType)
                    {
                        case CombatFX.ATTACK:
                            switch_type = "RESOURCE";
                            switch_value = "RESOURCE_BREAK";
                            event_name = "Play_RESOURCE";
                            break;
                        case CombatFX.DESTROY:
                            switch_type = "RESOURCE";
                            switch_value = "RESOURCE_CAPTURE";
                            event_name = "Play_RESOURCE";
                            break;
                        default:
                            break;
                    }
                    break;
                case ItemIDRef.DEFENSETOWER:
                    switch (SFXType)
                    {
                        // A tower attack posts an event with no switch and returns here; otherwise
                        // the final check would reject the empty switch strings.
                        case CombatFX.ATTACK:
                            event_name = "Play_TOWER_ATTACK";
                            AkSoundEngine.PostEvent(event_name, targetGO);
                            return;
                        case CombatFX.DESTROY:
                            switch_type = "DESTROY_TYPE";
                            switch_value = "TOWER";
                            event_name = "Play_DESTROY";
                            break;
                        default:
                            break;
                    }
                    break;
                case ItemIDRef.CASTLE:
                    // Castles have only a destroy sound.
                    if (SFXType == CombatFX.DESTROY)
                    {
                        switch_type = "DESTROY_TYPE";
                        switch_value = "CASTLE";
                        event_name = "Play_DESTROY";
                    }
                    break;
                default:
                    break;
            }


            if (string.IsNullOrEmpty(switch_type)
              || string.IsNullOrEmpty(switch_value)
              || string.IsNullOrEmpty(event_name))
            {
                return;
            }

            AkSoundEngine.SetSwitch(switch_type, switch_value, targetGO);
            AkSoundEngine.PostEvent(event_name, targetGO);
        }

        public void PlayFootSoldierSound(CombatFX SFXType, GameObject targetGO)
        {
            if (!GameSettings.Instance.SoundON) return;

            string sfxName = string.Empty;
            switch (SFXType)
            {
                case CombatFX.ATTACK:
                    sfxName = "FOOT_ATTACK";
                    break;
                case CombatFX.DIE:
                    sfxName = "FOOT_DEATH";
                    break;
                default:
                    break;
            }

            if (string.IsNullOrEmpty(sfxName)) return;

            AkSoundEngine.SetSwitch("FOOT_SOLDIER", sfxName, targetGO);
            AkSoundEngine.PostEvent("Play_FOOTSOLDIER", targetGO);
        }

        public void PlayCombatFX(UnitBase unit, CombatFX source, int skillID, GameObject skillGO)
        {
            // Routes an effect by the unit's item type; NA effects, and items of type NA or
            // Skills, produce nothing.
            if (!GameSettings.Instance.SoundON || source == CombatFX.NA) return;

            var item = unit.m_troopItem;

            bool isSkill = source == CombatFX.SKILL1 || source == CombatFX.SKILL2;
            bool isLocalTeam = unit.TeamID == CombatManager.Instance.LocalTeam.TeamId;

            switch (item.ItemType)
            {
                case ItemType.NA:
                    break;
                case ItemType.Skills:
                    break;
                case ItemType.TROOP:
                    // Troop sounds come from skillGO, while buildings and system troops use the
                    // unit's own object.
                    PlayTroopSound(unit.TroopType, source, skillGO);
                    break;
                case ItemType.Buildings:
                case ItemType.SystemTroops:
                    PlayBuildingSound(unit.TroopType, source, unit.gameObject);
                    break;
                default:
                    break;
            }
        }

        public void PlayImpactSound(ItemIDRef troopType, CombatFX skillFXType, GameObject targetGO)
        {
            if (!GameSettings.Instance.SoundON) return;

            string switch_type = string.Empty;
            string switch_value = string.Empty;

            // Maps attacker type and effect to an impact strength and type; pairs not listed post
            // nothing.
            switch (troopType)
            {
                case ItemIDRef.BEACON:
                    switch (skillFXType)
                    {
                        case CombatFX.ATTACK:
                            switch_type = "WEAK";
                            switch_value = "BEACON";
                            break;
                        default:
                            break;
                    }
                    break;
                case ItemIDRef.DIVINER:
                // DIVINER and DARKWITCH share the DIVINER impact type.
                case ItemIDRef.DARKWITCH:
                    switch (skillFXType)
                    {
                        case CombatFX.ATTACK:
                            switch_type = "WEAK";
                            switch_value = "DIVINER";
                            break;
                    }
                    break;
                case ItemIDRef.MIREFIEND:
                    switch (skillFXType)
                    {
                        case CombatFX.ATTACK:
                            switch_type = "WEAK";
                            switch_value = "MIREFIEND";
                            break;
                        default:
                            break;
                    }
                    break;
                case ItemIDRef.STORM:
                    switch (skillFXType)
                    {
                        case CombatFX.ATTACK:
                            switch_type = "WEAK";
                            switch_value = "STORM";
                            break;
                        default:
                            break;
                    }
                    break;
                case ItemIDRef.SCRAMBLE:
                    // SCRAMBLE's normal attack is a weak bomb, and either of its skills is a
                    // strong bomb.
                    switch (skillFXType)
                    {
                        case CombatFX.ATTACK:
                            switch_type = "WEAK";
                            switch_value = "BOMB";
                            break;
                        case CombatFX.SKILL1:
                        case CombatFX.SKILL2:
                            switch_type = "STRONG";
                            switch_value = "BOMB";
                            break;
                        default:
                            break;
                    }
                    break;
                case ItemIDRef.DEFENSETOWER:
                    switch (skillFXType)
                    {
                        case CombatFX.ATTACK:
                            switch_type = "STRONG";
                            switch_value = "MAGICAL";
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            if (string.IsNullOrEmpty(switch_type)
              || string.IsNullOrEmpty(switch_value)) return;

            AkSoundEngine.SetSwitch("IMPACT_STRENGTH", switch_type, targetGO);
            AkSoundEngine.SetSwitch("IMPACT_TYPE", switch_value, targetGO);
            AkSoundEngine.PostEvent("Play_HERO_IMPACTS", targetGO);
        }

        public void PlayBuffStateSound(StatusSFX status, GameObject targetGO)
        {
        }

        /// <summary>
        /// Picks a footstep variant per troop type and plays only while combat is in the GAMING
        /// stage; WalkSound calls this with its parent troop's type.
        /// </summary>
        public void PlayWalkSound(ItemIDRef troopType, GameObject targetGO)
        {
            if (!GameSettings.Instance.SoundON) return;

            if (CombatManager.Instance.CurrentCombat != CombatStage.GAMING) return;

            string runtype = string.Empty;
            switch (troopType)
            {
                case ItemIDRef.AEGIS:
                    runtype = "RUN_HEAVY_METAL";
                    break;
                case ItemIDRef.MARKSMAN:
                    runtype = "RUN_LIGHT";
                    break;
                case ItemIDRef.GLADIATOR:
                    runtype = "RUN_HEAVY";
                    break;
                case ItemIDRef.BEACON:
                    runtype = "RUN_FLOAT";
                    break;
                case ItemIDRef.ASSASSIN:
                    runtype = "RUN_LIGHT";
                    break;
                case ItemIDRef.DIVINER:
                    runtype = "RUN_FLOAT";
                    break;
                // Foot soldiers leave runtype empty, as do unlisted types, so they make no
                // footstep sound.
                case ItemIDRef.FOOTSOLDIER:
                    break;
                case ItemIDRef.MARAUDER:
                    runtype = "RUN_LIGHT";
                    break;
                case ItemIDRef.AUTOTITAN:
                    runtype = "RUN_HEAVY_METAL";
                    break;
                case ItemIDRef.CLERIC:
                    runtype = "RUN_LIGHT";
                    break;
                case ItemIDRef.MIREFIEND:
                    runtype = "RUN_LIGHT";
                    break;
                case ItemIDRef.SCRAMBLE:
                    runtype = "RUN_LIGHT";
                    break;
                case ItemIDRef.STORM:
                    runtype = "RUN_LIGHT";
                    break;
                case ItemIDRef.THRUM:
                    runtype = "RUN_THRUM";
                    break;
                case ItemIDRef.DARKWITCH:
                    runtype = "RUN_LIGHT";
                    break;
                default:
                    break;
            }

            if (string.IsNullOrEmpty(runtype)) return;
            AkSoundEngine.SetSwitch("RUNTYPE", runtype, targetGO);
            AkSoundEngine.PostEvent("Play_RUNTYPE", targetGO);
        }

        public void StopWalkSound(GameObject targetGO)
        {
            if (!GameSettings.Instance.SoundON) return;

            AkSoundEngine.PostEvent("Stop_RUNTYPE", targetGO);
        }

        public void PlaySpawnSound(GameObject targetGO)
        {
            if (!GameSettings.Instance.SoundON) return;

            AkSoundEngine.PostEvent("Play_SPAWN_HERO", targetGO);
        }

        public void PlayBackgrounds()
        {
            if (!GameSettings.Instance.SoundON) return;
            AkSoundEngine.PostEvent("Play_BACKGROUNDS", gameObject);
        }

        /// <summary>
        /// Not gated by SoundON, so the background sound can be stopped at any time.
        /// </summary>
        public void StopBackgrounds()
        {
            AkSoundEngine.PostEvent("Stop_BACKGROUNDS", gameObject);
        }

        /// <summary>
        /// Posts the battle-begin announcer directly, skipping the combat-type check and the
        /// _VOTimer cooldown that PlayAnnouncerSound applies.
        /// </summary>
        public void PlayBattleBeginSound()
        {
            if (!GameSettings.Instance.SoundON) return;

            AkSoundEngine.SetSwitch("ANNOUNCER", "BATTLE_BEGIN", gameObject);
            AkSoundEngine.PostEvent("Play_ANNOUNCE", gameObject);
        }
        #endregion
    }

}
