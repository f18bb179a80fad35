// Scene setups and prefabs for the player-data, sound and notification parts: the toast and popup
// prefabs NotificationManager loads, the icon spawner's canvas and the achievements test scene.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Host.Setup
{
	public static class DataScenes
	{
		public static void Register()
		{
			// The mixer data is filled before any prefab is registered; FillMixer returns at once
			// for a null instance or one whose MasterMixer is already set, so calling Register
			// again keeps the existing mixers.
			FillMixer(GameAudioMixerGroupsData.Instance);

			EngineStandIn.RegisterPrefab("Notifications/Notification", () =>
			{
				GameObject go = new GameObject("Notification", typeof(RectTransform));
				// ScreenSpaceOverlay draws the toast above the scene without needing a camera.
				go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
				Notification notification = go.AddComponent<Notification>();
				notification.NotificationText = AddText(go, "Text");
				return go;
			});

			EngineStandIn.RegisterPrefab("Notifications/NotificationPopup", () =>
			{
				// The popup, unlike the toast, also gets a CanvasGroup.
				GameObject go = new GameObject("NotificationPopup", typeof(RectTransform));
				go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
				go.AddComponent<CanvasGroup>();
				NotificationPopup popup = go.AddComponent<NotificationPopup>();
				popup.NotificationText = AddText(go, "Text");
				return go;
			});

			EngineStandIn.RegisterPrefab("IconSpawnerCanvas", () =>
			{
				GameObject go = new GameObject("IconSpawnerCanvas", typeof(RectTransform));
				Canvas canvas = go.AddComponent<Canvas>();
				// ScreenSpaceCamera renders through worldCamera, so an orthographic camera is
				// created, parented to the canvas object and assigned before the prefab is
				// returned.
				canvas.renderMode = RenderMode.ScreenSpaceCamera;
				GameObject cameraGo = new GameObject("Camera");
				cameraGo.transform.SetParent(go.transform, false);
				Camera camera = cameraGo.AddComponent<Camera>();
				camera.orthographic = true;
				canvas.worldCamera = camera;
				return go;
			});

			EngineStandIn.RegisterScene("testAchievements", () =>
			{
				// The scene holds only this one object carrying testAchievements.
				new GameObject("testAchievements").AddComponent<testAchievements>();
			});
		}

		/// <summary>
		/// The "Mixer" asset (a ScriptableObject, loaded as a blank one): its three mixers, their
		/// groups and the snapshots the code transitions to by name.
		/// </summary>
		static void FillMixer(GameAudioMixerGroupsData data)
		{
			if (data == null || data.MasterMixer != null) return;
			data.name = "Mixer";
			data.MasterMixer = new AudioMixer { name = "Master" };
			data.MusicMixer = new AudioMixer { name = "Music" };
			data.SFXMixer = new AudioMixer { name = "SFX" };
			// Only the Master group uses MasterMixer and only Music uses MusicMixer; the remaining
			// three groups all share SFXMixer.
			data.GroupMaster = new AudioMixerGroup { name = "Master", audioMixer = data.MasterMixer };
			data.GroupMusic = new AudioMixerGroup { name = "Music", audioMixer = data.MusicMixer };
			data.GroupLevelSelectionEnvironment = new AudioMixerGroup { name = "LevelSelectionEnvironment", audioMixer = data.SFXMixer };
			data.GroupGame = new AudioMixerGroup { name = "Game", audioMixer = data.SFXMixer };
			data.GroupUI = new AudioMixerGroup { name = "UI", audioMixer = data.SFXMixer };
			// Every snapshot is looked up by name on MasterMixer alone; none comes from the Music
			// or SFX mixer.
			data.SnapshotMainmenu = data.MasterMixer.FindSnapshot("Mainmenu");
			data.SnapshotMinigame = data.MasterMixer.FindSnapshot("Minigame");
			data.SnapshotLevelSelection = data.MasterMixer.FindSnapshot("LevelSelection");
			data.SnapshotLevelSelectionDialog = data.MasterMixer.FindSnapshot("LevelSelectionDialog");
			data.SnapshotGame = data.MasterMixer.FindSnapshot("Game");
		}

		/// <summary>
		/// Creates a named object with a RectTransform, parents it to parent with local values
		/// kept, and returns its Text, which each caller stores on the component that shows the
		/// message.
		/// </summary>
		static Text AddText(GameObject parent, string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<Text>();
		}
	}
}
