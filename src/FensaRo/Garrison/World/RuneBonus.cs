/*
 * Fills one bonus row with the localized name of an attribute looked up by ID and its value
 * formatted according to that attribute's type; an unknown ID leaves both texts unchanged.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class RuneBonus : MonoBehaviour
    {
        public Text RuneBonusAttrName;
        public Text RuneBonusAttrValue;
        
        public void InitRuneBonus(int runeAttrID, float runeAttrValue)
        {
            Info_AttrList attrInfo = RunesManager.Instance.GetRuneAttrByAttrID(runeAttrID);

            if ((object)attrInfo != null)
            {
                RuneBonusAttrName.text = LOC.TXT(attrInfo.attrname);

                var res = RunesManager.Instance.GetAttrValue(attrInfo.attrtype, runeAttrValue);

                RuneBonusAttrValue.text = res;
            }
        }
        
    }
}
