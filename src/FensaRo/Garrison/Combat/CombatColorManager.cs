using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Team colours of one combat, indexed as CombatManager.GetTeamColorIndex gives them: 0 NPC,
    /// 1 the local team, 2 any other team.
    /// </summary>
    public class CombatColorManager
    {
        public class TeamColorSet
        {
            public Color[] colorList;
        }

        public TeamColorSet TeamColor { get; private set; }

        public CombatColorManager()
        {
            TeamColor = new TeamColorSet
            {
                colorList = new Color[]
                {
                    new Color(0.6f, 0.6f, 0.6f, 1f),
                    new Color(0.2f, 0.5f, 1f, 1f),
                    new Color(1f, 0.25f, 0.2f, 1f)
                }
            };
        }

        public Color GetHomeTeamColor()
        {
            return TeamColor.colorList[1];
        }
    }
}
