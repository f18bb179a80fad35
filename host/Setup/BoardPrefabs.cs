// Prefabs of the board: the map sprites (GameMap/*, with the grid markers GridTool looks up and the
// GridToolSize it finds) and the entity views (GameElements/*, with the components and named
// children the views look up). Art is blank: each element has one quad mesh. The character's Spine
// data holds every animation CharacterAnimationController plays, each with a duration.
using System;
using System.Reflection;
using UnityEngine;
using static Host.Setup.UiKit;

namespace Host.Setup
{
	/// <summary>
	/// Registers one prefab factory per resource path with EngineStandIn; each call of a factory
	/// builds a fresh GameObject tree with new quad meshes and materials. Maps get a quad, a
	/// GridToolSize holding the grid's width and height, and two grid markers; board elements are a
	/// named root with a "sprite" quad child, and the barrel, jellyfish and character add named
	/// children and components. The character's skeleton data, animation controller and
	/// CharacterView with its shadow are filled in before the object is returned.
	/// </summary>
	public static class BoardPrefabs
	{
		/// <summary>
		/// The game's assembly, found through GridToolSize; Character reaches CharacterView through
		/// it by name.
		/// </summary>
		static readonly Assembly game = typeof(GridToolSize).Assembly;

		public static void Register()
		{
			RegisterMap("GameMap/gameMechanicsDialog", 5, 5);
			RegisterMap("GameMap/size0", 6, 9);
			RegisterMap("GameMap/size1", 8, 12);
			RegisterMap("GameMap/size2", 10, 15);
			RegisterMap("GameMap/size3", 12, 18);

			// Eighteen elements that need nothing beyond the plain named root and its "sprite"
			// quad.
			foreach (string name in new[] {
				"rock_1", "rock_2", "rock_3", "rock_4", "diamond", "fire", "pipe_up_right", "pipe_down_left",
				"pipe_up_left", "pipe_down_right", "teleportInstant", "teleport", "tunnel", "sticky",
				"diamondCrapper", "minigamestarter", "star", "target" })
			{
				string n = name;
				EngineStandIn.RegisterPrefab("GameElements/" + n, () => Element(n));
			}

			EngineStandIn.RegisterPrefab("GameElements/barrel", () =>
			{
				// The barrel carries "vertical" and "horizontal" quads beside its "sprite".
				GameObject go = Element("barrel");
				Quad(go, "vertical");
				Quad(go, "horizontal");
				return go;
			});

			EngineStandIn.RegisterPrefab("GameElements/jellyfish", () =>
			{
				GameObject go = Element("jellyfish");
				GameObject anim = Child(go, "anim");
				anim.AddComponent<Animator>();
				GameObject body = Child(anim, "body");
				Child(body, "lefteye").AddComponent<Animator>();
				Child(body, "righteye").AddComponent<Animator>();
				JellyfishView view = go.AddComponent<JellyfishView>();
				// The cheeks sprite is a child of the root, not of the animated body.
				view.CheeksSprite = Child(go, "cheeks").AddComponent<tk2dSprite>();
				return go;
			});

			EngineStandIn.RegisterPrefab("GameElements/character", Character);
		}

		static void RegisterMap(string path, int width, int height)
		{
			EngineStandIn.RegisterPrefab(path, () =>
			{
				// The object takes the path's last segment as its name, e.g. "GameMap/size1"
				// becomes "size1".
				GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				go.AddComponent<MeshFilter>().sharedMesh = QuadMesh();
				go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
				GridToolSize size = go.AddComponent<GridToolSize>();
				size.GridWidth = width;
				size.GridHeight = height;
				GameObject markers = Child(go, "GridMarkers");
				Child(markers, "GridMarkerBottomLeft").transform.localPosition = Vector3.zero;
				// Markers sit one unit per cell, so for size0 (6 × 9) the top-right marker is at
				// (5, 8) from the bottom-left one at the origin.
				Child(markers, "GridMarkerTopRight").transform.localPosition = new Vector3(width - 1, height - 1, 0f);
				return go;
			});
		}

		/// <summary>The character's skeleton with every animation CharacterAnimationController plays.</summary>
		internal static SkeletonAnimation AddCharacterSkeleton(GameObject go)
		{
			SkeletonAnimation skeleton = go.AddComponent<SkeletonAnimation>();
			// Enter, roll, end and idle for each of four directions make sixteen animations; the
			// seven named ones below bring the total to 23.
			foreach (string dir in new[] { "Left", "Right", "Up", "Down" })
			{
				skeleton.skeleton.Data.AddAnimation("rollEnter" + dir, 0.1f);
				skeleton.skeleton.Data.AddAnimation("roll" + dir, 0.3f);
				skeleton.skeleton.Data.AddAnimation("rollEnd" + dir, 0.1f);
				skeleton.skeleton.Data.AddAnimation("idle" + dir, 1f);
			}
			foreach (string name in new[] { "death1", "death2", "death3", "success1_smoke", "success1", "success2", "idleDown_wave" })
			{
				skeleton.skeleton.Data.AddAnimation(name, 1f);
			}
			return skeleton;
		}

		static GameObject Character()
		{
			GameObject go = Element("character");
			AddCharacterSkeleton(go);

			CharacterAnimationController animation = go.AddComponent<CharacterAnimationController>();
			animation.idleToInactiveTime = 3f;
			animation.inactiveAnimationChangeFrequency = 2f;
			animation.inactiveChanceForSpecialAnimation = 20f;

			GameObject shadow = Child(go, "shadow");
			shadow.AddComponent<tk2dSprite>();
			// CharacterView is looked up by name and its ShadowObject field set by reflection,
			// pointing at the shadow child built just above.
			Component view = go.AddComponent(game.GetType("CharacterView"));
			view.GetType().GetField("ShadowObject").SetValue(view, shadow.transform);
			return go;
		}

		static GameObject Element(string name)
		{
			GameObject go = new GameObject(name);
			Quad(go, "sprite");
			return go;
		}

		static GameObject Quad(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<MeshFilter>().sharedMesh = QuadMesh();
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
			return go;
		}

		static Mesh QuadMesh()
		{
			Mesh mesh = new Mesh();
			// A unit quad centred on the origin with the full UV range; white vertex colours leave
			// the material's colour as it is, and the two triangles share the 0–2 diagonal.
			mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) };
			mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) };
			Color32 white = new Color32(255, 255, 255, 255);
			mesh.colors32 = new[] { white, white, white, white };
			mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
			return mesh;
		}

	}
}
