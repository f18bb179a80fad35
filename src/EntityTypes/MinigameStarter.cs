/*
 * A collectible map entity that launches one of two minigames and returns that game's observable,
 * passing the completion handler through. Others can pass through it, and only squash attacks
 * affect it.
 */
using MiniGames;

using UnityEngine;
using UniRx;
using System;
using Garvetra.Unity.Extensions;

namespace EntityTypes {
	public class MinigameStarter : Entity {

		public enum MinigameType {
			TRIPLE_LANE,
			CHUBBY_DRIFT,
			RANDOM

		}

		MinigameType type;
		public MinigameType Type {
			get {
				return type;
			}
			set {
				type = value;
			}
		}

		public MinigameStarter () : base() {
			AddComponent<CollectibleComponent>();
		}


		public IObservable<MiniGameBase> StartMiniGame(MiniGameBase.GameDoneHandler gdh) {
			var miniGameType = Type;
			if (miniGameType == MinigameType.RANDOM) {
				// RANDOM is resolved again on every call. The integer overload of Range excludes
				// its upper bound, so each game has even odds.
				if (UnityEngine.Random.Range(0, 2) == 0) {
					miniGameType = MinigameType.CHUBBY_DRIFT;
				} else {
					miniGameType = MinigameType.TRIPLE_LANE;
				}
			}

			switch (miniGameType) {
			case MinigameType.TRIPLE_LANE:
				return EndlessCar.StartGame(gdh);
			case MinigameType.CHUBBY_DRIFT:
				return ChubbyDrift.StartGame(gdh);
			}

			return ChubbyDrift.StartGame(gdh);
		}

		public override bool CanPasstrough(Entity other) {
			return true;
		}

		public override bool IsVulnurable(AttackType attackType) {
			return attackType == AttackType.SQUASH;
		}
	}
}
