/*
 * Per-unit minimap marker: SetupColor tints the marker sprite with the team's color from
 * CombatManager, and SetupHeroIcon loads an icon texture asynchronously into a RawImage for unit
 * types other than castle, tower, resource point and foot soldier. MiniMap calls both right after
 * instantiating a marker and calls SetupColor again when a resource point changes team.
 */
using DG.Tweening;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat
{
    public class MiniMapIndicator : MonoBehaviour
    {
        public SpriteRenderer IndicatorSprite;
        public RawImage HeroIconImage;

        public void SetupHeroIcon(ItemIDRef troopType)
        {
            if (troopType == ItemIDRef.CASTLE || troopType == ItemIDRef.DEFENSETOWER ||
                troopType == ItemIDRef.RESOURCEPOINT || troopType == ItemIDRef.FOOTSOLDIER) return;
            // The asset name is built from the enum name with only its first letter upper-case, so
            // a member named ABCD yields "t_Minimap_Abcd".
            string mapIcon = "t_Minimap_" + troopType.ToString().Substring(0, 1).ToUpper() +
                             troopType.ToString().Substring(1).ToLower();

            AssetsMgr.Instance.LoadAsset<Texture>(mapIcon, (UIObj, result) =>
            {
                // The texture is replaced only when the load reports success; otherwise the image
                // keeps whatever texture it had.
                if (result)
                {
                     HeroIconImage.texture = UIObj as Texture;
                }
            }, this);
        }

        public void SetupColor(int teamId)
        {
            Color teamColor = CombatManager.Instance.GetTeamColor(teamId);
            IndicatorSprite.color = teamColor;
        }
    }
}
