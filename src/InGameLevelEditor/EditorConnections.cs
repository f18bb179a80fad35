/*
 * Rebuilds the pairings between teleporter and tunnel entities of a level for the in-game editor.
 * MakeConnections clears both lists and scans the grid row by row. For each cell whose first
 * entity is connectable, it follows that entity's exit position to the cell it points at. A pair
 * is recorded when the target holds an entity of the same type; otherwise the source is listed as
 * broken. Callers read the results through the two getters after MakeConnections has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InGameLevelEditor
{
	public class EditorConnections
	{
		public struct Connection
		{
            public LevelData.Entity entity1;
            public LevelData.Entity entity2;

            public Connection(LevelData.Entity entity1, LevelData.Entity entity2)
            {
                this.entity1 = entity1;
                this.entity2 = entity2;
            }
		}
        
        private List<Connection> connections = new List<Connection>();
        /// <summary>
        /// Source entities whose exit is missing, empty or of another type, or which point at an
        /// entity already paired with something else.
        /// </summary>
        private List<LevelData.Entity> brokenConnectionEntities = new List<LevelData.Entity>();

		public EditorConnections()
        {
        }

        private void clear()
        {
            connections.Clear();
            brokenConnectionEntities.Clear();
        }

        private void addBrokenConnection(LevelData.Entity entity)
        {
            brokenConnectionEntities.Add(entity);
        }

        private bool existsInConnections(LevelData.Entity entity)
        {
            for (int i = 0; i < connections.Count;  i++)
            {
                if (connections[i].entity1 == entity || connections[i].entity2 == entity)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes only the first existing pair that contains either entity, then appends the new
        /// pair. For example, with (A,B) stored, scanning B pointing back at A replaces it with
        /// (B,A).
        /// </summary>
        private void addConnection(LevelData.Entity _entity1, LevelData.Entity _entity2)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                var connection = connections[i];
                if (connection.entity1 == _entity1 ||
                    connection.entity2 == _entity1 ||
                    connection.entity1 == _entity2 ||
                    connection.entity2 == _entity2)
                {
                    connections.RemoveAt(i);
                    break;
                }
            }
                
            connections.Add(new Connection(_entity1,_entity2));
        }
        
        public List<Connection> GetConnectionsList()
        {
            // Returns the live list rather than a copy, so a later MakeConnections empties and
            // refills what callers hold.
            return connections;
        }
        
        public List<LevelData.Entity> GetBrokenConnectionEntities()
        {
            return brokenConnectionEntities;
        }

        public void MakeConnections(LevelData.Level levelData)
        {
            clear();

            // Rows are scanned in order of y, then x within a row, and that order decides which
            // end of a pair is seen first.
            for (int j=0; j<levelData.MapSizeY; j++)
            {
                for (int i=0; i<levelData.MapSizeX; i++)
                {
                    List<LevelData.Entity> entitiesOnThisCell = new List<LevelData.Entity>();
                    levelData.GetEntitiesAt(i,j,ref entitiesOnThisCell);
                    
                    if (entitiesOnThisCell.Count == 0)
                    {
                        continue;
                    }
                    
                    // Only the first entity on each cell is examined, both here and at the exit
                    // cell.
                    if (!IsConnectableEntity(entitiesOnThisCell[0]))
                    {
                        continue;
                    }

                    // if no extras, it is considered as broken connection (it shouldn't have happened in the first place).
                    if (entitiesOnThisCell[0].Extras == null) 
                    {
                        addBrokenConnection(entitiesOnThisCell[0]);
                        continue;
                    }

                    List<LevelData.Entity> entitiesOnTheOtherCell = new List<LevelData.Entity>();
                    
                    MapPosition? exitPoint = GetExitPosition(entitiesOnThisCell[0].Extras);
                    if (!exitPoint.HasValue)
                    {
                        addBrokenConnection(entitiesOnThisCell[0]);
                        continue;
                    }

                    levelData.GetEntitiesAt(exitPoint.Value.x, exitPoint.Value.y, ref entitiesOnTheOtherCell);

                    if (entitiesOnTheOtherCell.Count == 0) //if exit position doesn't contain any entity, then it is considered as broken connection
                    {
                        addBrokenConnection(entitiesOnThisCell[0]);
                        continue;
                    }

                    if (entitiesOnTheOtherCell[0].Type != entitiesOnThisCell[0].Type) //if exit position holds an entity of another type, then it is considered as broken connection
                    {
                        addBrokenConnection(entitiesOnThisCell[0]);
                        continue;
                    }

                    // With A to B already paired, a later C that also exits at B is reported
                    // broken. B itself, already paired, is allowed through to addConnection.
                    if (existsInConnections(entitiesOnTheOtherCell[0]) && !existsInConnections(entitiesOnThisCell[0]))
                    {
                        addBrokenConnection(entitiesOnThisCell[0]); //we dont add entitiesOnTheOtherCell here, it should have already added by us.
                        continue;
                    }

                    addConnection(entitiesOnThisCell[0],entitiesOnTheOtherCell[0]);
                }
            }
        }
        
        /// <summary>
        /// Only teleporter and tunnel extras carry an exit. Any other extras type gives null, which
        /// MakeConnections treats as broken.
        /// </summary>
        public static MapPosition? GetExitPosition(LevelData.EntityExtras extras)
        {
            if (extras is LevelData.TeleporterExtras)
            {
                return ((LevelData.TeleporterExtras)extras).ExitPosition;
            }
            if (extras is LevelData.TunnelExtras)
            {
                return ((LevelData.TunnelExtras)extras).ExitPosition;
            }
            return null;
        }
        
        /// <summary>
        /// TELEPORTER, TELEPORTER_INSTANT and TUNNEL are the only types MakeConnections tries to
        /// pair.
        /// </summary>
        public static bool IsConnectableEntity(LevelData.Entity _entity)
        {
            if (_entity.Type == LevelData.EntityType.TELEPORTER ||
                _entity.Type == LevelData.EntityType.TELEPORTER_INSTANT ||
                _entity.Type == LevelData.EntityType.TUNNEL)
            {
                return true;
            }
            return false;
        }
    }
}
