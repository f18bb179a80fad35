/*
 * Adds energy over time and keeps a scheduled Android "energy full" notification current. Start
 * launches two endless coroutines and subscribes to GameDataService changes. An energy change or
 * init event triggers an immediate recount. Energy is granted in whole units: each full 20-minute
 * span since the stored last earn time gives one unit, until the game data reports the maximum.
 */
using UnityEngine;
using System;
using System.Collections;
using Garvetra.Unity;

namespace GameData_ns
{
	internal class EnergyEarnWithTime : GarvetraBehaviourSingleton<EnergyEarnWithTime> 
	{
		public static readonly string LOGTAG = "<color=blue>ENERGY: </color>";

		public static readonly int InitialMaxEnergy = 3;
		public static readonly int FinalMaxEnergy = 5;

		public static readonly TimeSpan EnergyEarnTimespan = TimeSpan.FromMinutes(20.0f);

		void Awake()
		{
			hideInEditor();
		}

		void Start()
		{
			StartCoroutine(earnEnergyCoroutine());
			StartCoroutine(energyFullOsNotificationCoroutine());
			GameDataService.Instance.OnDataChanged += gameDataService_OnDataChanged;
		}

		void gameDataService_OnDataChanged (GameDataService.DataChangedReason reason)
		{
			if (reason == GameDataService.DataChangedReason.ENERGY_CHANGE || reason == GameDataService.DataChangedReason.INIT) {
	            updateEnergy();
	            LogNextEnergyTime(GameDataService.Data);
	        }
		}

		IEnumerator energyFullOsNotificationCoroutine()
		{	
			// A fixed id lets each pass clear and reschedule the same notification instead of
			// stacking new ones.
			int androidNotificationId = 1212;

			while (true) {	

				// Every 10 seconds this clears the notifications and reschedules. A new
				// notification is set only when energy is above zero, full energy is more than 10
				// minutes away, and the notifications option is on (it defaults to false). The
				// delay is the seconds left until NextEnergyFullTime.
				AndroidScheduledNotifications.Notifications.ClearAllNotifications();
				AndroidScheduledNotifications.Notifications.ClearScheduledNotifications(androidNotificationId);

				if(GameDataService.EnergyCount > 0){					
					if (GameDataService.Instance.NextEnergyFullTime > DateTime.UtcNow.AddMinutes(10) && ConfigurationOptions.Get<bool>(ConfigurationOptions.NOTIFICATIONS, false)) {
						AndroidScheduledNotifications.Notifications.ScheduleNotification(androidNotificationId, Garvetra.Unity.Localization.Translator.T("NOTIFICATION_ENERGYFULL"),
		                                                                                 Garvetra.Unity.Localization.Translator.T("NOTIFICATION_ENERGYFULL_TEXT"),
		                                                                                 Garvetra.Unity.Localization.Translator.T("NOTIFICATION_ENERGYFULL_TICKER"),
												(int)GameDataService.Instance.NextEnergyFullTime.Subtract(DateTime.UtcNow).TotalSeconds);
					}
				}
				yield return new WaitForSeconds(10f);
			}
		}

		IEnumerator earnEnergyCoroutine()
		{
			LogNextEnergyTime(GameDataService.Data);

			while (true) {
				updateEnergy();
				yield return new WaitForSeconds(3f);
			}
		}

		static void updateEnergy()
		{
			TimeSpan timeSinceLastEnergyUpdate = DateTime.UtcNow.Subtract(GameDataService.Data.EnergyLastEarnTime);
            double secondsSinceLastEnergyUpdate = timeSinceLastEnergyUpdate.TotalSeconds;
			
			// Example with 1200 s per unit: 50 minutes elapsed is 3000 s, which grants two units
			// (3000 to 1800 to 600). The loop also stops early once the maximum is reached.
			while (secondsSinceLastEnergyUpdate >= EnergyEarnWithTime.EnergyEarnTimespan.TotalSeconds) {
				GameDataService.Instance.EarnEnergyWithTime(1);
				secondsSinceLastEnergyUpdate -= EnergyEarnWithTime.EnergyEarnTimespan.TotalSeconds;
				if (GameDataService.IsEnergyMaxedOut) {
					break;
				}
			}
		}

		public static void LogNextEnergyTime(GameDataReadOnly data)
		{
		}
	}
}
