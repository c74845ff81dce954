/*
 * Manages MSDK local notifications around app suspend, quit and resume. Construction cancels every
 * pending local notification and registers a callback. On suspend or quit, if notifications are
 * enabled in options and the device is registered for push, it schedules an idle-ability
 * notification for when the time bonus ends. It also schedules one idle-gold notification for each
 * configured hour offset whose predicted collection is positive. The handles are kept so that
 * resume or quit can cancel and release each one before clearing all local notifications.
 */
using System;
using System.Collections.Generic;

namespace UI.Controllers
{

	public class NotificationController 
	{

		public NotificationController( DataContainer dataContainer, Views.NotificationView view )
		{
			m_MainView = view;
			m_DataContainer = dataContainer;

			MSDK.Notification_CancelAllLocalNotifications();

			ResetBadgeIconNumber();

			m_MainView.OnSuspend += TryIdleAbilityNotification;
			m_MainView.OnSuspend += TryIdleGoldNotification;
			m_MainView.OnQuit += OnQuit;
			m_MainView.OnResume += CancelandDeleteNotifications;
			MSDK.Notification_RegisterCallback( NotificationCallback );
		}

		private UI.Models.OptionsModel m_OptionsModel { get { return m_DataContainer.optionsModel; } }

		private void ResetBadgeIconNumber()
		{
		}

		void OnQuit()
		{
			// Quit first clears whatever an earlier suspend scheduled, so the new schedule doesn't
			// sit alongside it.
			CancelandDeleteNotifications();
			TryIdleAbilityNotification();
			TryIdleGoldNotification();
		}

		private void CancelandDeleteNotifications()
		{
			// Each gold handle is cancelled and then released, and the list is emptied, so no
			// handle is touched twice.
			for( int i = 0; i < m_IdleGoldNotifications.Count; ++i )
			{
				MSDK.Notification_CancelLocal( m_IdleGoldNotifications[i] );
				MSDK.Notification_ReleaseLocal( m_IdleGoldNotifications[i] );
			}
			m_IdleGoldNotifications.Clear();
			CancelAndDeleteIdleAbilityNotification();
			MSDK.Notification_CancelAllLocalNotifications();
		}

		private void CancelAndDeleteIdleAbilityNotification()
		{
			// The flag keeps cancel and release from running on a handle that was never created or
			// was already released.
			if( m_AbilityNotifValid )
			{
				MSDK.Notification_CancelLocal( m_IdleAbilityNotification );
				MSDK.Notification_ReleaseLocal( m_IdleAbilityNotification );
				m_AbilityNotifValid = false;
			}
		}

		private void TryIdleAbilityNotification()
		{
			if( m_OptionsModel.notificationsEnabled && IsRegisteredForPush() )
			{
				ScheduleIdleAbilityNotification( m_DataContainer.idleAbilityModel.timeBonusEnds );
			}
		}

		private void ScheduleIdleAbilityNotification( DateTime date )
		{
			double numSeconds = date.Subtract( DateTime.UtcNow ).TotalSeconds;
			// A bonus end already in the past gives numSeconds <= 0 and schedules nothing; 90.7
			// seconds left becomes a fire time of 90 after the uint cast.
			if( numSeconds > 0 )
			{
				// Any earlier ability notification is released before the handle field is
				// overwritten.
				CancelAndDeleteIdleAbilityNotification();
				m_IdleAbilityNotification = MSDK.Notification_CreateLocalNotification();
				m_AbilityNotifValid = true;
				MSDK.Notification_SetBody( m_IdleAbilityNotification, m_MainView.idleAbilityNotificationMessage );
				MSDK.Notification_SetFireTime( m_IdleAbilityNotification, ( uint ) numSeconds );
				MSDK.Notification_SetTitle( m_IdleAbilityNotification, "Rock Gods Tap Tour" );
				MSDK.Notification_SetIcon( m_IdleAbilityNotification, "icon_notification" );
				MSDK.Notification_ScheduleLocal( m_IdleAbilityNotification );
			}

		}

		private bool IsRegisteredForPush()
		{
			// Any value other than MSDK_FALSE counts as registered.
			return MSDK.MSDK_FALSE != MSDK.Notification_IsRegisteredForPush();
		}

		private void TryIdleGoldNotification()
		{
			if( m_OptionsModel.notificationsEnabled && IsRegisteredForPush() )
			{
				ScheduleIdleGoldNotification();
			}
		}

		private void NotificationCallback( string message, int indexPnLaunched )
		{
		}

		private void ScheduleIdleGoldNotification()
		{
			for( int hoursUntilIdleGoldNotificationsIndex = 0; hoursUntilIdleGoldNotificationsIndex < m_MainView.hoursUntilIdleGoldNotifications.Length; ++hoursUntilIdleGoldNotificationsIndex )
			{
				// Each entry is an hour offset; 8 gives a fire time of 28800 seconds, and the idle
				// model's prediction for 8 hours fills {X}.
				TimeSpan toSchedule = TimeSpan.FromHours( m_MainView.hoursUntilIdleGoldNotifications[hoursUntilIdleGoldNotificationsIndex] );
				double amountCollected = m_DataContainer.idleFarmModel.PredictIdleCurrencyCollected( toSchedule );
				// Offsets whose predicted amount is zero or less produce no notification.
				if( amountCollected > 0 )
				{
					string message = m_MainView.idleGoldNotificationMessage;
					message = message.Replace( "{X}", NumberStringGenerator.GetString( amountCollected ) );
					MSDK.msdk_LocalNotification notification = MSDK.Notification_CreateLocalNotification();
					MSDK.Notification_SetBody( notification, message );
					MSDK.Notification_SetFireTime( notification, ( uint ) toSchedule.TotalSeconds );
					MSDK.Notification_SetTitle( notification, "Rock Gods Tap Tour" );
					MSDK.Notification_SetIcon( notification, "icon_notification" );
					MSDK.Notification_ScheduleLocal( notification );
					// The handle is kept so the next resume or quit can cancel and release it.
					m_IdleGoldNotifications.Add( notification );
				}
			}
		}

		private UI.Views.NotificationView m_MainView;
		private DataContainer m_DataContainer;
		private MSDK.msdk_LocalNotification m_IdleAbilityNotification;
		/// <summary>
		/// True only while m_IdleAbilityNotification holds a created handle that has not been
		/// released.
		/// </summary>
		private bool m_AbilityNotifValid;
		private List<MSDK.msdk_LocalNotification> m_IdleGoldNotifications = new List<MSDK.msdk_LocalNotification>();
	}
}
