/*
 * Holds references for one rune combination layout: four RuneCombineUI variants, the target card,
 * a cost and the active variant. The class itself has no logic.
 */
using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.World
{
	public class SingleRuneCombination : MonoBehaviour
	{
        #region UI Fields
        [Header("UI Fields")]
        public RuneCombineUI OneRuneCombine;
        public RuneCombineUI TwoRuneCombine;
        public RuneCombineUI ThreeRuneCombine;
        public RuneCombineUI FourRuneCombine;

        public RuneItemCard targetRuneCard;

		[HideInInspector] public int CostAmount = 0;
		[HideInInspector] public RuneCombineUI ActiveRuneCombine = null;
		#endregion
	}
}
