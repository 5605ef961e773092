/*
 * Fills the login username from the local save and, on start, writes the entered name and password
 * into that save. It then moves the game flow on to the world stage.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
	public class LoginViewUI : ScreenElement
	{
		public InputField _Username;
		public InputField _Password;
		
		/// <summary>
		/// Only the name is restored. The password field starts with whatever the user types.
		/// </summary>
		void Awake()
		{
			SaveData save = SaveLoad.Load();
			if (save != null)
			{
				string playerName = save.GetValue("PlayerName");
				if (!string.IsNullOrEmpty(playerName))
				{
					_Username.text = playerName;
				}
			}
		}
		public void OnStartGameClicked()
		{
			SaveData save = SaveLoad.Load();
			if (!string.IsNullOrEmpty(_Username.text) && !string.IsNullOrEmpty(_Password.text))
			{
				string playerName = null;
				string playerPassword = null;

				if (save != null)
				{
					playerName = save.GetValue("PlayerName");
					playerPassword = save.GetValue("PlayerPassword");
				}
				else
				{
					//local save is corrupted, restart game.
					string title = LOC.TXT("__ERROR");
					// With no save loaded, an error dialog appears whose confirm action restarts
					// the game. Returning here skips both saving and the stage push.
					string body = LOC.TXT("__CLIENTERROR");
					UIMessageView.IconType icon = UIMessageView.IconType.Error;
					List<UnityAction> onConfirmActions = new List<UnityAction>()
					{
						() =>
						{
							GameFlow.RestartGame();
						}
					};
					UIMessageView.Show(title, body, icon, false, onConfirmActions);
					return;
				}

				// If the typed name matches the stored name, the stored password is kept and the
				// typed one is not written.
				if (_Username.text != playerName)
				{
					// new account
					playerName = _Username.text;
					playerPassword = _Password.text;
				}
				
				save.SetValue("PlayerName", playerName);
				save.SetValue("PlayerPassword", playerPassword);
				SaveLoad.Save(save);
			}
			// This runs even when either field is empty, in which case nothing is saved.
			UnitySingleton<GameFlow>.Instance.PushNext(OverallStage.WORLD, false);
		}
	}
}
