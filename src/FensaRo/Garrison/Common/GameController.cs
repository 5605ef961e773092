/*
 * Decides which registered sub-screens are shown. The mask from GetMainMask is passed through the
 * UI controller's GetUIMask, and each ScreenElement is active only if its mask shares a bit with
 * the result.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace FensaRo.Garrison.Common { 
	public class GameController : MonoBehaviour {
		public GameObject WorldRoot;
		[SerializeField] protected GameUIController ud;
		protected List<ScreenElement> _SubScreens = new List<ScreenElement>();

		protected void UpdateScreenElements()
		{
			long mask = 0;

			mask = GetMainMask(mask);

			mask = ud.GetUIMask(mask);

			foreach (ScreenElement se in _SubScreens)
			{
				if ((se.Mask & mask) != 0)
				{
					se.gameObject.SetActive(true);
				}
				else
				{
					se.gameObject.SetActive(false);
				}
			}
		}
			
		public virtual long GetMainMask(long mask)
		{
			// The base mask is 0, which hides every sub-screen unless the overrides supply bits.
			return 0;
		}
		public void AppendScreen(ScreenElement obj)
		{
			_SubScreens.Add(obj);
			// Each screen receives its 1-based position in the list.
			obj.UpdateMask(_SubScreens.Count);
		}
	}
}
