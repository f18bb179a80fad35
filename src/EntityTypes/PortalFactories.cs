/*
 * Factories for the paired portals that the editor, the TXT loader and the tutorial boards place:
 * TELEPORTER (stops the entity at the exit) and TUNNEL (opening and exit from TunnelExtras).
 */
using UnityEngine;

namespace EntityTypes
{
    public class TeleporterFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/teleport");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.TELEPORTER;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            var teleport = createSimpleEntity<Teleporter>(prefab, position, out entity, out viewObject);
            if (extras is LevelData.TeleporterExtras)
            {
                teleport.ExitEntityPosition = ((LevelData.TeleporterExtras)extras).ExitPosition;
            }
            // Unlike the instant teleporter, the entity comes to rest at the exit.
            teleport.KeepMoving = false;
        }
    }

    public class TunnelFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/tunnel");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.TUNNEL;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            var tunnel = createSimpleEntity<Tunnel>(prefab, position, out entity, out viewObject);
            if (extras is LevelData.TunnelExtras)
            {
                var tunnelExtras = (LevelData.TunnelExtras)extras;
                tunnel.ExitEntityPosition = tunnelExtras.ExitPosition;
                tunnel.TunnelDirection = tunnelExtras.TunnelDirection;
            }
            else { Debug.LogWarning("Missing extras data for tunnel"); }
        }
    }
}
