/*
 * One boss entry in the boss view. InitCard keeps the parent view and troop info, then shows the
 * name, the boss manager's current level and each stat scaled by the boss state for the troop's
 * role at that level, and picks a frame sprite by role. Selecting the card passes its TroopInfo to
 * the parent's SelectBossCard; the parent drives the highlight through ToggleGlow.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    using System.Collections.Generic;
    using Common;
    using Manager;
    using static Utils.MySqlSerialization;

    public class BossCard : MonoBehaviour
    {
        [Header("UI Elements")]
        public Image BossIcon;
        public Text NameText;
        public Text LevelText;
        public Text HPText;
        public Text ATKText;
        public Text DEFText;
        public Text SPDText;
        public Text CRTDText;
        public Text CRTRText;
        public Image CardFrameGlowing;
        public Image frame;
        public List<Sprite> frameSprites = new List<Sprite>();

        private BossViewUI _ParentView;
        private const string _LevelTextPrefix = "__LV";

        /// <summary>
        /// Set only by InitCard; OnBossCardSelected hands it back to the parent.
        /// </summary>
        [field: HideInInspector] public TroopInfo MyBossInfo { get; private set; }

        public void InitCard(BossViewUI parent, TroopInfo bossTroopInfo, Sprite bossCardSprite)
        {
            _ParentView = parent;
            MyBossInfo = bossTroopInfo;
            BossIcon.sprite = bossCardSprite;
            // The glow starts off on every init and is turned on only through ToggleGlow.
            CardFrameGlowing.gameObject.SetActive(false);

            // The level comes from the boss manager's shared data, so every card shows the same
            // level.
            int currentLvl = GarrisonSingleton<BossManager>.Instance.MyData.lvl;

            NameText.text = LOC.TXT(bossTroopInfo.element.name);
            LevelText.text = LOC.TXT(_LevelTextPrefix) + " " + currentLvl.ToString();

            Info_TroopsElement rawBossData = bossTroopInfo.element;
            Info_BossState bossState = GarrisonSingleton<BossManager>.Instance.GetBossState(rawBossData.role, currentLvl);

            // Each stat is the base value times the state multiplier, truncated, e.g. hp 1000
            // times 1.5 shows 1500.
            HPText.text = ((int)(rawBossData.hp * bossState.hp)).ToString();
            ATKText.text = ((int)(rawBossData.atk * bossState.atk)).ToString();
            DEFText.text = ((int)(rawBossData.def * bossState.def)).ToString();
            SPDText.text = ((int)(rawBossData.speed * bossState.speed)).ToString();
            // Crit damage is shown as 100% plus the bonus: critdmgpct 0.5 with multiplier 1 shows
            // "150%"; crit chance 0.2 with multiplier 1 shows "20%".
            CRTDText.text = ((int)(100f + rawBossData.critdmgpct * bossState.critdmgpct * 100)).ToString() + "%";
            CRTRText.text = ((int)(rawBossData.critchance * bossState.critchance * 100)).ToString() + "%";

            //Frame setup
            frame.sprite = frameSprites[bossTroopInfo.element.role];
        }

        public void OnBossCardSelected()
        {
            _ParentView.SelectBossCard(MyBossInfo);
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
        }

        public void ToggleGlow(bool glowing)
        {
            CardFrameGlowing.gameObject.SetActive(glowing);
        }
    }
}
