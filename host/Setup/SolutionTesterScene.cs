// The solution tester scene ("SolutionTester"): a camera fitted to the map, a level root, and
// InGameLevelEditor.SceneTestingController replaying every shipped solution from level 1.
using System.Reflection;
using UnityEngine;

namespace Host.Setup
{
	public static class SolutionTesterScene
	{
		public static void Register()
		{
			EngineStandIn.RegisterScene("SolutionTester", () =>
			{
				GameObject cameraGo = new GameObject("Main Camera");
				Camera camera = cameraGo.AddComponent<Camera>();
				camera.orthographic = true;
				cameraGo.transform.position = new Vector3(0f, 0f, -10f);
				CameraAlignWithMap align = cameraGo.AddComponent<CameraAlignWithMap>();

				GameObject root = new GameObject("LevelRoot");

				GameObject go = new GameObject("SceneTestingController");
				var controller = go.AddComponent<InGameLevelEditor.SceneTestingController>();
				controller.CameraMapAlign = align;
				controller.LevelRootObject = root.transform;
				typeof(InGameLevelEditor.SceneTestingController)
					.GetField("startLevel", BindingFlags.NonPublic | BindingFlags.Instance)
					.SetValue(controller, 1);
			});
		}
	}
}
