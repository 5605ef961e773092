/*
 * On entering its state, sets the tavern view's tutorial mode to the enabled field. When
 * HeroCardsToShow has entries, it also has the view hide every troop card not in that list.
 */
using UnityEngine;
using FensaRo.Garrison.World;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleTavernTutorialMode : TutorialAction
    {
        public bool enabled = false;
        public ItemIDRef[] HeroCardsToShow;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            WorldManager.Instance._UI._TavernView.ToggleTutorialMode(enabled);
            if (HeroCardsToShow.Length > 0)
            {
                WorldManager.Instance._UI._TavernView.HideAllOtherTroopCards(HeroCardsToShow);
            }
        }
    }
}
