/*
 * A teleporter pad linked to an exit entity, which is either set directly or looked up as the
 * first teleporter at ExitEntityPosition during Start. In its UPDATE_AFTER callback it takes one
 * teleportable entity that has stepped onto the pad, freezes it, and runs the component's enter
 * animation, then a jump to the exit cell, then the exit animation. isTeleporting refuses further
 * teleports until the exit callback runs. Meanwhile it draws a fading copy of the entity's mesh at
 * the other pad.
 */
using Garvetra.Unity.Extensions;
using System.Collections.Generic;
using UnityEngine;

namespace EntityTypes {
	internal class Teleporter : Entity {
		public Entity ExitEntity;
		public MapPosition? ExitEntityPosition;
		public bool KeepMoving = true;

		private Entity cloneEntity;
		private Matrix4x4 cloneMatrix;
		private Material cloneMaterial;
		private Color32[] cloneColors;
		/// <summary>
		/// Clone opacity from 0 to 1, changed by 5 per second, so a full fade lasts 0.2 s.
		/// </summary>
		private float cloneAlpha = 0;
		private bool isCloneEntity = false;
		private Mesh cloneMesh;
		/// <summary>
		/// True while the clone is drawn at the exit for an entity still on this pad. After the
		/// jump it becomes false, the clone sits at the entry pad and the exit cell is the one
		/// watched.
		/// </summary>
		private bool isCloneEntry = true;

		private bool isTeleporting = false;

		public Teleporter () : base() {
		}

		public override bool IsVulnurable(AttackType attackType) {
			return false;
		}

		public override bool CanPasstrough(Entity other) {
			if (CanTeleport(other)) {
				return true;
			}

			return false;
		}

		public override void Start() {
			if (ExitEntityPosition.HasValue) {
				IList<Entity> entities = WorldView.GetEntities(ExitEntityPosition.Value);
				for (int i = 0; i < entities.Count; i++) {
					Entity entity = entities[i];
					if (entity is Teleporter) {
						ExitEntity = entity;
						break;
					}
				}
			}

			base.Start();
			UpdateOrder.RegisterUpdate(EntityUpdateOrder.UPDATE_AFTER, UpdateAfter);
		}

		public override void Destroy() {
			base.Destroy();
			UpdateOrder.UnregisterUpdate(EntityUpdateOrder.UPDATE_AFTER, UpdateAfter);
		}

		/// <summary>
		/// A teleport is refused while one is in progress or when there is no exit. Otherwise every
		/// occupant of the exit cell except the exit pad must let the entity pass.
		/// </summary>
		public bool CanTeleport(Entity entity) {
			if (isTeleporting) {
				return false;
			}

			if (entity.GetComponent<TeleportableComponent>() == null) {
				return false;
			}

			if (ExitEntity != null) {
				MapPosition pos = new MapPosition(ExitEntity.Position);
				IList<Entity> entities = WorldView.GetEntities(pos);
				for (int i = 0; i < entities.Count; ++i) {
					if (entities[i] == ExitEntity) {
						continue;
					}

					if (!entities[i].CanPasstrough(entity)) {
						return false;
					}
				}

				return true;
			}

			return false;
		}


		private void UpdateAfter(float deltatime) {
			if (cloneEntity != null) {
				MapPosition pos = new MapPosition(isCloneEntry ? Position : ExitEntity.Position);
				IList<Entity> entities = WorldView.GetEntities(pos);
				// The clone fades in while the copied entity stays on the watched cell and starts
				// fading out once it leaves.
				if (!entities.Contains(cloneEntity)) {
					isCloneEntity = false;
				}

				// The mesh is rebuilt from the entity's current shared mesh every frame. Triangles
				// are cleared first so that replacing the vertex data never leaves triangles
				// pointing past the new vertices.
				Mesh entityMesh = cloneEntity.ViewObject.GetComponentInChildren<MeshFilter>().sharedMesh;
				if (cloneMesh == null) {
					cloneMesh = new Mesh();
				}
				cloneMesh.triangles = null;
				cloneMesh.vertices = entityMesh.vertices;
				cloneMesh.uv = entityMesh.uv;
				cloneMesh.normals = entityMesh.normals;
				cloneMesh.tangents = entityMesh.tangents;
				cloneMesh.bounds = entityMesh.bounds;

				// Clone alpha peaks at half the entity's own alpha, read from its first vertex
				// colour. For example, 255 gives a peak of 127.
				byte colorMax = (byte)(entityMesh.colors32[0].a / 2);
				if (isCloneEntity && cloneAlpha < 1f || !isCloneEntity && cloneAlpha > 0f) {
					cloneAlpha = isCloneEntity ?
				Mathf.Min(1f, cloneAlpha + deltatime * 5f) :
				Mathf.Max(0f, cloneAlpha - deltatime * 5f);

					for (int i = 0; i < cloneColors.Length; ++i) {
						cloneColors[i].a = (byte)(cloneAlpha * colorMax);
					}
				}
				cloneMesh.colors32 = cloneColors;
				cloneMesh.triangles = entityMesh.triangles;

				Graphics.DrawMesh(cloneMesh, cloneMatrix, cloneMaterial, 0);

				// The clone is dropped only after it has fully faded out.
				if (!isCloneEntity && cloneAlpha == 0f) {
					cloneEntity = null;
				}
			}

			if (ExitEntity != null && !isTeleporting) {
				MapPosition pos = new MapPosition(Position);
				IList<Entity> entities = WorldView.GetEntities(pos);

				for (int i = 0; i < entities.Count; i++) {
					Entity entity = entities[i];
					if (entity == this) {
						continue;
					}

					TeleportableComponent teleportComp = entity.GetComponent<TeleportableComponent>();
					if (teleportComp != null && MapHelper.HasSteppedTrough(pos, entity) && CanTeleport(entity)) {
						RollingComponent rollingComp = entity.GetComponent<RollingComponent>();
						// Rolling is disabled and the move vector saved and cleared, so the entity
						// sits snapped to this pad for the enter animation. doTeleport's exit
						// callback re-enables rolling.
						rollingComp.DisableRolling = true;

						cloneEntity = entity;
						isCloneEntity = true;
						Mesh mesh = cloneEntity.ViewObject.GetComponentInChildren<MeshFilter>().sharedMesh;
						cloneMaterial = cloneEntity.ViewObject.GetComponentInChildren<Renderer>().material;
						// The first clone position is the entity's view shifted by the offset
						// between the two pads, which is where it will reappear.
						cloneMatrix = Matrix4x4.TRS(entity.ViewObject.transform.position + (ExitEntity.ViewObject.transform.position - ViewObject.transform.position), Quaternion.identity, entity.ViewObject.transform.localScale);
						cloneAlpha = 0f;

						cloneColors = mesh.colors32;
						for (int j = 0; j < cloneColors.Length; ++j) {
							cloneColors[j].a = 0;
						}

						isCloneEntry = true;

						isTeleporting = true;

						Vector2? moveVector = entity.MoveVector;
						entity.MoveVector = null;
						entity.SetPositionImmediate(Position.Round());


						doTeleport(teleportComp, entity, moveVector, rollingComp);


						break;
					}
				}
			}
		}

		/// <summary>
		/// isTeleporting is cleared and rolling re-enabled only when the exit animation reports
		/// completion. With KeepMoving, the saved move vector is restored so the entity carries on
		/// in its old direction.
		/// </summary>
		private void doTeleport(TeleportableComponent teleportComp, Entity entity, Vector2? moveVector, RollingComponent rollingComp) {
			teleportComp.TeleportEnter(() => {
				// Before the jump, the clone is placed at the entity's current spot on this pad
				// and restarted from transparent.
				cloneMatrix = Matrix4x4.TRS(entity.ViewObject.transform.position, Quaternion.identity, entity.ViewObject.transform.localScale);
				cloneAlpha = 0f;
				isCloneEntry = false;

				entity.SetPositionImmediate(ExitEntity.Position.Round());
				if (KeepMoving) {
					teleportComp.TeleportExit(() => {
						entity.MoveVector = moveVector;
						rollingComp.DisableRolling = false;
						isTeleporting = false;
					});
				} else {
					// Without KeepMoving the entity stops at the exit.
					if (rollingComp != null) {
						rollingComp.StopMoving(true, true);
					}
					teleportComp.TeleportExit(() => {
						rollingComp.DisableRolling = false;
						isTeleporting = false;
					});
				}
			});
		}
	}
}
