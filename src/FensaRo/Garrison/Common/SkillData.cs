/*
 * Serializable skill records. SkillInfo wraps a skill table element with separate buff and debuff
 * lists, each BuffInfo holding one buff row. It also holds enum values for area style, attack and
 * selection targets, skill type and release center.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class BuffInfo
        {
            public Info_BuffElement element;
        }

        [Serializable]
        public class SkillInfo
        {
            public Info_Skill element;
            public List<BuffInfo> buffList;
            public List<BuffInfo> debuffList;
            public SkillAoeType aoeStyle;
            public SkillTargetType attackTarget;
            public SkillTargetType selectTarget;
            public SkillType type;
            public SkillReleaseType releaseCenter;
        }
}
