/*
 * Draws editor gizmos that show, for each entity the sibling GameController's level manager holds,
 * the map points that entity occludes, as small spheres tinted per entity. Awake caches the
 * controller. OnDrawGizmos does nothing until the controller and its LevelManager exist, then
 * fills reused lists with entities and their occluded points.
 */
using UnityEngine;
using System.Collections.Generic;
using Garvetra.Unity.Extensions;

using UniExtensions.Colors;

[RequireComponent(typeof(GameController))]
public class GameControllerGizmos : MonoBehaviour
{	
	private GameController controller;
	
	#region Initialization
	private void Awake()
	{
		this.controller = GetComponent<GameController>();
	}
	
	#endregion Initialization

	#region Unity Hooks
	 // Called when the object should draw gizmos.
	private void OnDrawGizmos ()
	{	
		if(this.controller == null || this.controller.LevelManager == null)
		{
			return;
		}
		var entityManager = this.controller.LevelManager.EntityManager;
		
		if(entityManager != null)
		{
			var entities = new List<Entity>();
			var occludedPoints = new List<MapPosition>(100);
			
			entityManager.GetEntities(ref entities);
			
			for(int i = 0; i < entities.Count; i++)
			{
				var entity = entities[i];
				
				occludedPoints.Clear();
				entityManager.GetEntityOccludedPoints(entity, ref occludedPoints);
				
				// Hue comes from the hash code modulo 1000, scaled to a fraction; for example,
				// hash 123456 gives 456, so hue 0.456.
				var color = new HSV((entity.GetHashCode() % 1000) / 1000f, 1, 1).ToRGB();				
				for(int j = 0; j < occludedPoints.Count; j++)
				{
					var position = occludedPoints[j];
					
					Gizmos.color = color;
					// Radius is 0.15 of GridDist; for example, GridDist 2 gives 0.3.
					Gizmos.DrawSphere(this.controller.gridTool.GetGridPos(position.x, position.y).vec3(), this.controller.gridTool.GridDist / 2f * 0.3f);
				}
			}
		}
	}
	
	#endregion Unity Hooks
}
