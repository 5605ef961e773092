using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.World
{
	/// <summary>
	/// Base for the tavern info tab panels. Subclasses implement ClosePanel to clean up when their
	/// tab is left.
	/// </summary>
	public abstract class TavernPanel : MonoBehaviour
	{
		protected TavernViewUI _parentView;
		protected TroopItem m_troopItem;
		protected bool _isEnabled;

		//called when user clicks off tab to clean
		public abstract void ClosePanel();

		//set parent view frame
		private void Awake()
		{
			// Needs WorldManager and its tavern view to exist before this panel wakes.
			_parentView = WorldManager.Instance._UI._TavernView;
		}

		/// <summary>
		/// Overrides must call base so the troop and enabled flag are stored.
		/// </summary>
		public virtual void UpdateTroopInfo(TroopItem troopItem, bool isEnabled)
		{
			m_troopItem = troopItem;
			_isEnabled = isEnabled;
		}
	}
}
