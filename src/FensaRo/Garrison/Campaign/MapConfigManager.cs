/*
 * Loads a level's CampaignConfig and decides the match result from it. LoadConfig requests the
 * asset from AssetsMgr. When the callback arrives, it stores the config and builds one condition
 * object for each win and each lose enum entry. UpdateResult is called by CampaignManager after
 * castle and troop events. It returns Win when every win condition matches, otherwise Lose when
 * every lose condition matches, and otherwise NA.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using System.Collections.Generic;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Campaign
{
    public class MapConfigManager
    {

        public static MapConfigManager Instance { get; private set; }

        [SerializeField]
        private Transform enemyUnitRoot;

        private CampaignConfig loadedConfig;

        public CampaignConfig Config
        {
            get { return this.loadedConfig; }
        }

        List<CampaignWinLoseConditionBase> winConditions = new List<CampaignWinLoseConditionBase>();
        List<CampaignWinLoseConditionBase> loseConditions = new List<CampaignWinLoseConditionBase>();


        void Awake()
        {
            Instance = this;
        }

        public void LoadConfig(string level)
        {
            UnitySingleton<AssetsMgr>.Instance.LoadAsset<CampaignConfig>(level, (Object obj,bool result) => {
                this.loadedConfig = obj as CampaignConfig;
                // Conditions are appended to the existing lists, so loading a second config adds
                // to the first config's conditions instead of replacing them.
                CreateResultConditions();
            }, CombatManager.Instance);

           

        }



        /// <summary>
        /// Each loop stops at the first condition that does not match, so later conditions are not
        /// evaluated. An empty win list gives 0 == 0 and returns Win at once, while an empty lose
        /// list never yields Lose. Example: win list [KILL_ALL, DESTROY_CASTLE] with only KILL_ALL
        /// met gives countPass 1 against a count of 2, so the lose list is checked next.
        /// </summary>
        public CombatResult UpdateResult()
        {
            int countPass = 0;
            foreach (var item in winConditions)
            {
                if (item.IsConditionMatch())
                {
                    countPass++;
                }
                else
                {
                    break;
                }
            }

            if (countPass == winConditions.Count)
            {
                return CombatResult.Win;
            }

            countPass = 0;
            foreach (var item in loseConditions)
            {
                if (item.IsConditionMatch())
                {
                    countPass++;
                }
                else
                {
                    break;
                }
            }

            if (loseConditions.Count > 0 && countPass == loseConditions.Count)
            {
                return CombatResult.Lose;
            }

            return CombatResult.NA;
        }

        void CreateResultConditions()
        {
            foreach (var item in this.loadedConfig.WinConditions)
            {
                winConditions.Add(CreateConditon(item));
            }
            foreach (var item in this.loadedConfig.LoseConditions)
            {
                loseConditions.Add(CreateConditon(item));
            }
        }

        /// <summary>
        /// An enum value with no case here falls back to the base class, whose IsConditionMatch
        /// always returns false. Such an entry stops its whole list from ever matching.
        /// </summary>
        CampaignWinLoseConditionBase CreateConditon(WinCondition con)
        {
            switch (con)
            {
                case WinCondition.KILL_ALL:
                    return new WinWhenClearEnemyHero();
                case WinCondition.DESTROY_CASTLE:
                    return new WinWhenDestroyEnemyCastle();
                case WinCondition.KILL_UNIT:
                    return new WinWhenKillTargets();
            }
            return new CampaignWinLoseConditionBase();
        }
        CampaignWinLoseConditionBase CreateConditon(LoseCondition con)
        {
            switch (con)
            {
                case LoseCondition.LOSE_ALL_TROOPS:
                    return new LoseWhenClearPlayerHero();
                case LoseCondition.DESTROY_CASTLE:
                    return new LoseWhenDestroyPlayerCastle();
            }
            return new CampaignWinLoseConditionBase();
        }
 

    }
}
