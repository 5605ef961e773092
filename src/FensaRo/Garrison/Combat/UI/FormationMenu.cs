/*
 * Drives the pre-battle formation screen for quick matches and campaign combat. Awake warns about
 * unassigned references and localizes texts by object name. LoadPlayerInfo fills the left (local
 * player) and right (opponent or weekly boss) panels, then enables the controls through
 * FormationMenuSwitch. ShowTroopSkills stores the chosen troop in _CurrentSelectedTroop, which
 * OnSkillClicked later reads, so it must run first. Button clicks are forwarded to
 * QuickMatchManager or CampaignManager depending on the combat type. ReadyToStartMatch plays the
 * start animation, and StartMatch runs 1.2 s later to push the GAMING stage.
 */
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat.Troop;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat.UI
{
  public class FormationMenu : ScreenElement
  {
    [HeaderAttribute("UI Elements")]
    public Button Btn_Start;
    public Button Btn_Quit;
    public GameObject Btn_Refresh;
    public GameObject Timer;
    public Text TimerText;
    public Text[] m_allLocalizationTextField;

    public GameObject startAnimation;

    public Image LeftPlayerPortrait;
    public Image RightPlayerPortrait;

    public Text LeftPlayerLevel;
    public Text RightPlayerLevel;

    public List<RawImage> SkillImages;
    public SkillButton[] skillButtons;
    public GameObject statGroup;
    public GameObject skillDescGroup;

    public Text TroopNameText;
    public Text TroopLevelText;
    public Text HPText;
    public Text attackText;
    public Text defenseText;
    public Text skillNameText;
    public Text skillDescText;

    public Text RightPlayerNameText;

    public GameObject[] disabledElements;
    public Text SkirmishRefreshCostText;

    [HeaderAttribute("Art Assets")]
    public AvatarImageObject AvatarArt;
    public TroopImageObject TroopArt;

    [HeaderAttribute("Starting Camera Movement Fields")]
    public Vector3 ArenaCentrePoint = new Vector3(0, 0, -10.0f);
    public float ArenaStartingZoom = 20.0f;

    /// <summary>
    /// Stays null until ShowTroopSkills first receives a non-null unit; OnSkillClicked dereferences
    /// it.
    /// </summary>
    TroopUnit _CurrentSelectedTroop;

    void Awake()
    {
      NullCheck();
      LocalizeAllTexts();
    }

    /// <summary>
    /// Only logs a warning and does not stop setup, so a missing reference shows up later as an
    /// exception at its first use.
    /// </summary>
    void NullCheck()
    {
      if (Btn_Refresh == null ||
          Btn_Start == null ||
          Btn_Quit == null ||
          Timer == null ||
          TimerText == null
      )
      {
        Debug.LogWarning(name + ": missing reference");
      }
    }

    /// <summary>
    /// Hides the container of the skill buttons, which is the parent of the first button;
    /// ShowTroopSkills turns it back on.
    /// </summary>
    void OnDisable()                              //losing skill image frame problem
    {
      if (skillButtons.Length > 0)
      {
        skillButtons[0].transform.parent.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// The localization key is "__" plus the GameObject's name, so a Text object named START looks
    /// up "__START".
    /// </summary>
    void LocalizeAllTexts()
    {
      foreach (var t in m_allLocalizationTextField)
      {
        t.text = LOC.TXT("__" + t.name);
      }
    }

    void FormationMenuSwitch(bool enable)
    {
      // Weekly boss quick matches always hide the refresh button; other quick matches follow
      // enable and show the refresh cost. Campaign leaves the refresh button untouched, and
      // unknown types only log an error.
      switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
      {
        case CombatType.QUICKMATCH:
          Btn_Start.gameObject.SetActive(enable);
          Btn_Quit.gameObject.SetActive(enable);
          if (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)
          {
            Btn_Refresh.gameObject.SetActive(false);
          }
          else
          {
            Btn_Refresh.gameObject.SetActive(enable);
            if (enable)
            {
              SetNoRefreshIcon();
            }
          }
          Timer.SetActive(enable);
          break;
        case CombatType.CAMPAIGN:
          Btn_Start.gameObject.SetActive(enable);
          Btn_Quit.gameObject.SetActive(enable);
          Timer.SetActive(enable);
          break;
        default:
          Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type);
          break;
      }
    }

    void SetNoRefreshIcon()
    {
      // Shows the gold price of refreshing the opponent, read from the game settings.
      int refreshcost = GarrisonSingleton<GameSettingsManager>.Instance.Settings.SkirmishRefreshCost;
      SkirmishRefreshCostText.text = refreshcost.ToString();
    }

    public void ReadyToStartMatch()
    {
      startAnimation.SetActive(true);
      foreach (GameObject decoration in disabledElements)
      {
        decoration.SetActive(false);
      }
      // Invoke looks the method up by its string name, so renaming StartMatch would stop the match
      // from starting without a compile error.
      Invoke("StartMatch", 1.2f);
      CameraController.Instance.Focus(true, ArenaCentrePoint, false);
      CameraController.Instance.ZoomToSize(ArenaStartingZoom);
    }

    void StartMatch()
    {
      startAnimation.SetActive(false);
      switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
      {
        case CombatType.QUICKMATCH:
          QuickMatch.QuickMatchManager.Instance.PushNext(CombatStage.GAMING);
          break;
        case CombatType.CAMPAIGN:
          Campaign.CampaignManager.Instance.PushNext(CombatStage.GAMING);
          break;
        default:
          Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type);
          break;
      }

    }

    public void OnClickStartCombat()
    {
      UnitySingleton<SoundManager>.Instance.PlayBattleBeginSound();

      // Any type other than QUICKMATCH goes to the campaign manager, unlike FormationMenuSwitch,
      // which rejects unknown types.
      if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.QUICKMATCH)
        QuickMatch.QuickMatchManager.Instance.OnClickStartCombat();
      else
        Campaign.CampaignManager.Instance.OnClickStartCombat();
    }

    public void OnClickRefreshOpponent()
    {
      // The check is inclusive: with a cost of 50, a player holding exactly 50 gold may refresh.
      if (GarrisonSingleton<ProfileManager>.Instance.Info.data.gold >= GarrisonSingleton<GameSettingsManager>.Instance.Settings.SkirmishRefreshCost)
        QuickMatch.QuickMatchManager.Instance.OnClickRefreshOpponent();
      else
      {
        string title = LOC.TXT("__ERROR");
        // The message puts the localized gold currency name between two localized halves through
        // the {0} placeholder.
        string message = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") +
                                       "{0}" +
                                       LOC.TXT("__CURRENCYNOTENOUGH1"),
                                       LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.GOLD)));
        UIMessageView.IconType icon = UIMessageView.IconType.Error;
        List<UnityEngine.Events.UnityAction> eventList = new List<UnityEngine.Events.UnityAction>();
        // The dialog gets a single OK action that does nothing, so the dialog can only be
        // dismissed.
        eventList.Add(() => { return; });    // do nothing for ok button
        UIMessageView.Show(title, message, icon, false, eventList);
      }

    }

    public void OnClickQuitCombat()
    {
      if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.QUICKMATCH)
        QuickMatch.QuickMatchManager.Instance.OnClickQuitCombat();
      else
        Campaign.CampaignManager.Instance.OnClickQuitCombat();
    }

    public void LoadPlayerInfo()
    {
      // The opponent is the first room player whose MasterID differs from the local client's.
      RoomPlayerInfo opponent = GameRoom.Instance.CurrentRoomPlayers.Find(x => x.MasterID != UnitySingleton<NetworkManager>.Instance.Client.MasterID);

      // this shouldn't happen, because opponent isn't null only when the whole room is filled.
      if (opponent == null)
      {
        Debug.LogError("Can not find quick match opponent player info!");
        return;
      }

      LeftPlayerPortrait.sprite = AvatarArt.FindSpriteByID(GarrisonSingleton<ProfileManager>.Instance.Info.data.avatar);
      LeftPlayerLevel.text = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevel().ToString();

      if (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)
      {
        TroopArtAsset bossArtAsset = TroopArt.imgList.Find(x => x.id == UnitySingleton<GameFlow>.Instance._CombatSettings.BossItemID);
        // The boss portrait is built from the boss troop's square thumbnail, cast to Texture2D, as
        // a sprite covering the whole texture with a centred pivot.
        Texture2D bossTexture = (Texture2D)bossArtAsset.squareThumbnail;

        RightPlayerPortrait.sprite = Sprite.Create(bossTexture, new Rect(0, 0, bossTexture.width, bossTexture.height), new Vector2(0.5f, 0.5f));
        RightPlayerLevel.text = UnitySingleton<GameFlow>.Instance._CombatSettings.BossLevel.ToString();
        TroopInfo t = GarrisonSingleton<TroopsManager>.Instance.GetTroopByItemIdAndLevel(UnitySingleton<GameFlow>.Instance._CombatSettings.BossItemID, 1);         // the boss will always be level 1
        RightPlayerNameText.text = LOC.TXT(t.element.name);
      }
      else
      {
        RightPlayerPortrait.sprite = AvatarArt.FindSpriteByID(opponent.Avatar);
        // The opponent's level is derived from their XP rather than read directly.
        RightPlayerLevel.text = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevelFromXp(opponent.XP).ToString();
        RightPlayerNameText.text = opponent.NickName;
      }

      // Controls are enabled only after the player info is filled in. The early return above
      // leaves them in whatever state they were in before.
      FormationMenuSwitch(true);
    }

    public void ShowTroopSkills(TroopUnit selectedUnit)
    {
      // If no troop has been selected, don't do anything
      if (selectedUnit == null)
        return;

      _CurrentSelectedTroop = selectedUnit;

      if (skillButtons.Length > 0)
      {
        skillButtons[0].transform.parent.gameObject.SetActive(true);
      }

      //Show only the skills the player has
      for (int i = 0; i < SkillImages.Count; ++i)
      {
        string path = AssetsConst.TEXTURE_EMPTY;
        
        // -1 is to leave out the base unit
        if (i < selectedUnit.m_troopItem.skills.Count - 1)
        {
          //URIs use "/" not "\"
          path = selectedUnit.skills[i].IconPath;
          skillButtons[i].frame.gameObject.SetActive(true);
        }
        else
        {
          skillButtons[i].frame.gameObject.SetActive(false);     // remove the glow
        }

        // The asset name is "t_" plus the last path segment, so "Skills\Fire\Blast" becomes
        // "t_Blast". With no slash, LastIndexOf returns -1 and the whole path is kept.
        path = path.Replace("\\", "/");

        path = "t_" + path.Substring(path.LastIndexOf("/") + 1);
        // A C# for loop shares one variable i across iterations, so the callback captures this
        // local copy to make sure the texture lands in its own slot.
        RawImage skillImage = SkillImages[i];
        // The load completes through a callback, so the icon may appear after this method has
        // returned.
        AssetsMgr.Instance.LoadAsset<Texture>(path,
                      (t, result) =>
                      {
                        skillImage.texture = t as Texture;
                      },
                      this);
      }

      //reset buttons to initial state
      statGroup.SetActive(true);
      skillDescGroup.SetActive(false);
      for (int i = 0; i < skillButtons.Length; ++i)
      {
        skillButtons[i].ToggleHighlight(false);
      }

      // default state will just show the statGroup
      //load up the proper stats into the text
      TroopNameText.text = LOC.TXT(selectedUnit.m_troopItem.troopInfo.element.name);
      TroopLevelText.text = selectedUnit.m_troopItem.troopInfo.element.lvl.ToString();
      HPText.text = selectedUnit.m_troopItem.troopInfo.element.hp.ToString();
      attackText.text = selectedUnit.m_troopItem.troopInfo.element.atk.ToString();
      defenseText.text = selectedUnit.m_troopItem.troopInfo.element.def.ToString();
    }

    // when a skill is clicked, the appropriate info will display
    public void OnSkillClicked(int index)
    {
      // This uses the same bound as ShowTroopSkills, so clicks on slots without a skill are
      // ignored.
      if (index >= _CurrentSelectedTroop.m_troopItem.skills.Count - 1)
      {
        return;
      }

      // Clicking the highlighted skill again switches back to the stats view and refills the same
      // stats that ShowTroopSkills sets.
      if (skillButtons[index].IsHighlighted) // already highlighted means they're clicking the stats menu
      {
        statGroup.SetActive(true);
        skillDescGroup.SetActive(false);
        for (int i = 0; i < skillButtons.Length; ++i)
        {
          skillButtons[i].ToggleHighlight(false);
        }



        TroopNameText.text = LOC.TXT(_CurrentSelectedTroop.m_troopItem.troopInfo.element.name);
        TroopLevelText.text = _CurrentSelectedTroop.m_troopItem.troopInfo.element.lvl.ToString();
        HPText.text = _CurrentSelectedTroop.m_troopItem.troopInfo.element.hp.ToString();
        attackText.text = _CurrentSelectedTroop.m_troopItem.troopInfo.element.atk.ToString();
        defenseText.text = _CurrentSelectedTroop.m_troopItem.troopInfo.element.def.ToString();
      }
      else // activate skill description
      {
        statGroup.SetActive(false);
        skillDescGroup.SetActive(true);
        for (int i = 0; i < skillButtons.Length; ++i)
        {
          // Only the clicked button stays highlighted, which lets the next click on it be
          // recognised as a toggle back to the stats view.
          skillButtons[i].ToggleHighlight(i == index);
        }

        skillNameText.text = LOC.TXT(_CurrentSelectedTroop.skills[index].Info.element.skill_name);
        // The description text is built by UITextHelper from the skill's info, while the name is a
        // plain localization lookup.
        skillDescText.text = UITextHelper.GetSkillDescription(_CurrentSelectedTroop.skills[index].Info);
      }
    }
  }
}
