/*
 * Wraps a byte-keyed dictionary as a typed message. NetworkID is stored at key 1 and SkillID at
 * key 2, each read and written through NMData's GetValue and SetValue.
 */
using System.Collections.Generic;
using FensaRo.Utils;

namespace FensaRo.Network.Variables
{
	public class CastSkill : NMData
	{		
        public int NetworkID
        {
            get { return GetValue<int>(1); }
            set { SetValue<int>(1, value); }
        }

        public int SkillID
        {
            get { return GetValue<int>(2); }
            set { SetValue<int>(2, value); }
        }

        public Dictionary<byte, object> Data { get { return _data; } }

        public CastSkill()
        {
            // Starts with an empty dictionary, so both keys are absent until set.
            _data = new Dictionary<byte, object>();
        }

        public CastSkill(Dictionary<byte, object> obj) : base(obj) { }
    }
}
