/*
 * Hidden singleton timer of the wheel of fortune: the wheel unlocks one spin interval after the last
 * spin; this watches for that moment and logs it.
 */
using System;
using System.Collections;
using Garvetra.Unity;
using UnityEngine;

namespace GameData_ns
{
	public class WheelUnlockWithTime : GarvetraBehaviourSingleton<WheelUnlockWithTime>
	{
		/// <summary>
		/// One free spin a day; a new player's last spin is set a day back, so the first spin is
		/// free at once.
		/// </summary>
		public static readonly TimeSpan SpinInterval = TimeSpan.FromDays(1);

		void Awake()
		{
			hideInEditor();
		}

		void Start()
		{
			StartCoroutine(watchUnlockCoroutine());
		}

		IEnumerator watchUnlockCoroutine()
		{
			bool wasUnlocked = GameDataService.Instance.WheelUnlocked;
			while (true) {
				bool unlocked = GameDataService.Instance.WheelUnlocked;
				if (unlocked && !wasUnlocked) {
					Debug.Log("Wheel of fortune unlocked");
				}
				wasUnlocked = unlocked;
				yield return new WaitForSeconds(1f);
			}
		}
	}
}
