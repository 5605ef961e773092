using UnityEngine;
using System.Collections.Generic;
using FensaRo;
using FensaRo.Utils;
using FensaRo.Garrison;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.World;
using Action = System.Action;
using System.Linq;
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.Manager
{
	/// <summary>
	/// The mail manager is responsible for creating and maintaining the in-game mails
	/// received from the server. The mail manager is used as a singleton.
	/// </summary>
	public class MailManager : GarrisonSingleton< MailManager > 
	{
		/// <summary>
		/// Not initialised here; Load must run (through Create) before any other member is used.
		/// </summary>
		List<InGameMail> m_mails;

		/// <summary>
		/// Create a mail manager instance from a list of mails 
		/// </summary>
        public static MailManager Create( List< InGameMail > mailInfo )
		{
			_this = new MailManager();
			_this.Load( mailInfo );
			return _this;
		}

		/// <summary>
		/// Loads the mails from a list 
		/// </summary>
		void Load( List< InGameMail > mailInfo )
		{
			// Handle the case where there is no data from server
			if( mailInfo == null )
			{
				m_mails = new List< InGameMail >();
			}
			else
			{
				// The caller's list is kept by reference, so expiry removal and sorting also
				// change the caller's list.
				m_mails = mailInfo;
			}

			// Run clean and sort on loaded mail info
			CleanExpiredMails();
			// Runs after expired mails are removed. ToBinary keeps the DateTimeKind in its top
			// bits, so this order is chronological only when all times share one Kind.
			m_mails.Sort( ( a, b ) => a.BeginTime.ToBinary().CompareTo( b.BeginTime.ToBinary() ) );
		}

		/// <summary>
		/// Gets a list of all mails in the mail storage 
		/// </summary>
		public List<InGameMail> GetMails()
		{
			return m_mails;
		}

		public List< InGameMail > GetUnreadMails()
		{
			// Unlike events, mails whose BeginTime is still ahead of server time are left out.
			return m_mails.FindAll( m => ( m.IsRead == false ) && ( m.IsMail == true ) && ( m.IsDel == false ) && ( m.BeginTime <= GameFlow.Instance.ServerTime ) );
		}

		public List< InGameMail > GetUnreadEvents()
		{
			return m_mails.FindAll( m => ( m.IsRead == false ) && ( m.IsMail == false ) && ( m.IsDel == false ) );
		}

		/// <summary>
		/// Add additional mail objects in the storage 
		/// </summary>
		public void AddMail( InGameMail mail )
		{
			// A MailID already stored is not added again, but the mailbox still refreshes.
			InGameMail newMail = m_mails.Find( x => x.MailID == mail.MailID );

			if( newMail == null )
			{
				// New mails go to the front, so the BeginTime order from Load no longer holds.
				m_mails.Insert( 0 , mail );
			}

			if( WorldManager.Instance != null && WorldManager.Instance.CurrentGarrison == WorldStage.MAILBOX )
			{
				WorldManager.Instance._UI._MailboxView.Refresh();
			}
		}

		// Add a List of mails
		public void AddMails( List<InGameMail> newMails )
		{
			// Find a Product Mail that has a Goods Condition of 2 
			InGameMail productMail = m_mails.Find( o => o.IsMail == false && o.GetConditions() != null && o.GetConditions().Contains( (int) MailCondition.GOODS ) );

			foreach( InGameMail mail in newMails )
			{
				// Each incoming mail whose id is a key in the product event's Goods resets the
				// saved "FBShare" value to "0" before the mail is added.
				if( productMail != null && mail.IsMail && productMail.Goods.ContainsKey( mail.MailID ) )
				{
					SaveData saveData = SaveLoad.Load();
					saveData.SetValue( "FBShare", "0" );
					SaveLoad.Save( saveData );
				}

				AddMail( mail );
			}
		}

		/// <summary>
		/// Signal the server that we want to read a mail ( mark a mail as read ) 
		/// </summary>
		public void ReadMailRequest( InGameMail mailToRead )
		{
			var mailActionRequest = NMOperation.MailAction.CreateCommand<NMOperation.MailAction>();
			mailActionRequest.Request.MailID = mailToRead.MailID;
			mailActionRequest.Request.IsRead = true;

			// Only a request is sent; local state changes when UpdateMailFromServerResponse runs.
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent( mailActionRequest, false );
		}

		/// <summary>
		/// Signal the server that we want to collect a mail
		/// </summary>
		public void CollectMailRequest( InGameMail mailToCollect )
		{
			var mailActionRequest = NMOperation.MailAction.CreateCommand<NMOperation.MailAction>();
			mailActionRequest.Request.MailID = mailToCollect.MailID;
			mailActionRequest.Request.IsColl = true;

			UnitySingleton<NetworkManager>.Instance.QueryServerEvent( mailActionRequest, false );
		}

		public void CollectAllMailRequest()
		{
			// One request goes out per stored mail, whatever its IsColl, IsRead or IsDel state.
			foreach( InGameMail mail in m_mails )
			{
				CollectMailRequest( mail );
			}
		}

		/// <summary>
		/// Signal the server that we want to delete a mail ( mark a mail as deleted ) 
		/// </summary>
		public void DeleteMailRequest( InGameMail mailToDelete )
		{
			var mailActionRequest = NMOperation.MailAction.CreateCommand<NMOperation.MailAction>();
			mailActionRequest.Request.MailID = mailToDelete.MailID;
			mailActionRequest.Request.IsDel = true;
			
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent( mailActionRequest, false );
		}

		public void UpdateMailFromServerResponse( int targetMailId, bool isColl, bool isDel, bool isRead )
		{
			var targetMail = m_mails.Find( x => x.MailID == targetMailId );
			if( targetMail == null )
			{
				// Responses for ids no longer stored are ignored.
				return;
			}

			// Delete takes precedence: isColl and isRead are ignored when isDel is set.
			// WorldManager.Instance must exist here; there is no null check as in AddMail.
			if( isDel )
			{
				m_mails.Remove( targetMail );
				WorldManager.Instance._UI._MailboxView.DeleteMailItem( targetMail );
			}
			else
			{
				if( isColl )
				{
					var targetMailToUpdate = m_mails.Find( x => x.MailID == targetMail.MailID );
					targetMailToUpdate.IsColl = true;
					WorldManager.Instance._UI._MailboxView.MarkMailAsCollected( targetMailToUpdate );
				}

				if( isRead )
				{
					var targetMailToUpdate = m_mails.Find( x => x.MailID == targetMail.MailID );
					targetMailToUpdate.IsRead = true;
					WorldManager.Instance._UI._MailboxView.MarkMailAsRead( targetMailToUpdate );
				}
			}
		}

		/// <summary>
		/// Removes any expire mails from mail storage
		/// </summary>
		public void CleanExpiredMails()
		{
			// Iterating over a copy avoids modifying m_mails inside its own foreach, which would
			// throw.
			var toClean = m_mails.ToList();

			foreach( InGameMail mail in toClean )
			{
				if( IsMailExpired( mail ) )
				{
					m_mails.Remove( mail );
				}
			}
		}

		/// <summary>
		/// Determines if the passed in mail is considered expired 
		/// </summary>
		/// <returns><c>true</c>, if mail is expired, <c>false</c> otherwise.</returns>
		public static bool IsMailExpired( InGameMail mail )
		{
			// A mail whose EndTime equals server time is not yet expired.
			return mail.EndTime < GameFlow.Instance.ServerTime;
		}

		private void SortMail()
		{
			m_mails.Sort( ( x, y ) => x.MailID.CompareTo( y.MailID ) );

		}
	}
}
