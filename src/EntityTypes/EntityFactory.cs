/*
 * Builds game entities together with their Unity view objects, with one factory for each level
 * entity type. Each concrete factory loads its prefabs through Resources.Load when the factory is
 * constructed. Its Create call instantiates a prefab, creates the matching Entity subtype,
 * attaches view components and applies type-specific settings read from the extras object. The
 * base class holds the shared wiring: every view behaviour already on the prefab and every added
 * view receive the GridTool and the entity. Added views also receive the SoundPlayer, so both
 * fields should be assigned before Create is called.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UniExtensions;

namespace EntityTypes
{
    /// <summary>
    /// Common base for the per-type factories; GetEntityType tells which level entity type a
    /// factory serves, and SetRandomSeed does nothing unless a subclass overrides it.
    /// </summary>
    public abstract class EntityFactoryBase
    {
        public IGridTool GridTool;
        public IEntitySoundPlayer SoundPlayer;

        public virtual void SetRandomSeed(int? seed) { }

        /// <summary>
        /// Implementations return the new entity and its instantiated view through the out
        /// parameters. extras carries optional per-type data; factories that read it fall back to
        /// their own defaults when it is of another type or null.
        /// </summary>
        public abstract void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject);

        public abstract LevelData.EntityType GetEntityType();

        /// <summary>
        /// Scratch list for the component scan in setupEntityViewBehaviours; it is cleared before
        /// each use.
        /// </summary>
        private List<EntityViewBehaviour> tmpEntityViews = new List<EntityViewBehaviour>(5);

        /// <summary>
        /// Instantiates the prefab, creates a T and wires the two together. It returns the entity
        /// typed as T so callers can set subtype fields, and the entity out parameter holds the
        /// same object.
        /// </summary>
        protected T createSimpleEntity<T>(GameObject prefab, Vector2 position, out Entity entity, out GameObject viewObject) where T : Entity, new()
        {
            T t = new T();

            viewObject = GameObject.Instantiate(prefab);

            setupEntityAndView(position, t, viewObject);

            entity = t;

            return t;
        }

        /// <summary>
        /// Views are fed in two passes. First, every EntityViewBehaviour already on the view object
        /// gets the grid tool and the entity. Then an EntityView is added through AddView, which
        /// also hands over the sound player. Position and StartPosition both start at the spawn
        /// point.
        /// </summary>
        protected void setupEntityAndView(Vector2 position, Entity entity, GameObject viewObject)
        {
            setupEntityViewBehaviours(entity, viewObject);

            entity.Position = position;
            entity.StartPosition = position;
            entity.ViewObject = viewObject;

            if (entity != null)
            {
                AddView<EntityView>(viewObject, entity);
            }
        }

        private void setupEntityViewBehaviours(Entity entity, GameObject viewObject)
        {
            tmpEntityViews.Clear();
            // GetComponents with a list argument fills that list rather than allocating a new
            // array.
            viewObject.GetComponents<EntityViewBehaviour>(tmpEntityViews);
            for (int i = 0; i < tmpEntityViews.Count; i++)
            {
                EntityViewBehaviour behaviour = tmpEntityViews[i];
                behaviour.SetGridTool(GridTool);
                behaviour.SetEntity(entity);
            }
        }

        /// <summary>
        /// Obtains a T on the view object through DefaultComponent and gives it the grid tool, the
        /// sound player and the entity, in that order; the view is returned so the caller can set
        /// it up further.
        /// </summary>
        protected T AddView<T>(GameObject viewObject, Entity entity) where T : EntityViewBehaviour
        {
            T view = GameObjectExtensionMethods.DefaultComponent<T>(viewObject);
            view.SetGridTool(GridTool);
            view.SetSoundPlayer(SoundPlayer);
            view.SetEntity(entity);

            return view;
        }

    }


    /// <summary>
    /// Picks one of four rock prefabs at random for each block; the sequence of choices repeats
    /// when the same seed is set.
    /// </summary>
    public class BlockFactory : EntityFactoryBase
    {
        private System.Random rnd = new System.Random();

        private GameObject prefab1 = Resources.Load<GameObject>("GameElements/rock_1");
        private GameObject prefab2 = Resources.Load<GameObject>("GameElements/rock_2");
        private GameObject prefab3 = Resources.Load<GameObject>("GameElements/rock_3");
        private GameObject prefab4 = Resources.Load<GameObject>("GameElements/rock_4");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.BLOCK;
        }

        /// <summary>
        /// With a seed the rock choices repeat, e.g. two factories seeded with 7 pick the same
        /// prefabs in the same order; null builds a new generator with the parameterless
        /// constructor.
        /// </summary>
        public override void SetRandomSeed(int? seed = default(int?))
        {
            if (seed.HasValue)
                this.rnd = new System.Random(seed.Value);
            else this.rnd = new System.Random();
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            // Next returns a non-negative int, so idx is 0 to 3; 0 keeps prefab1, and 1, 2 and 3
            // select the other three prefabs.
            int idx = rnd.Next() % 4;
            GameObject prefab = prefab1;
            if (idx == 1)
                prefab = prefab2;
            if (idx == 2)
                prefab = prefab3;
            if (idx == 3)
                prefab = prefab4;

            createSimpleEntity<Block>(prefab, position, out entity, out viewObject);
        }
    }

    public class DiamondFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/diamond");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.DIAMOND;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            createSimpleEntity<Diamond>(prefab, position, out entity, out viewObject);

            // Diamonds get a SpriteAnimationRandomShiftView on top of the simple setup.
            AddView<SpriteAnimationRandomShiftView>(viewObject, entity);
        }
    }

    public class FireFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/fire");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.FIRE;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            // Fire gets the same extra SpriteAnimationRandomShiftView as Diamond.
            createSimpleEntity<Fire>(prefab, position, out entity, out viewObject);

            AddView<SpriteAnimationRandomShiftView>(viewObject, entity);
        }
    }

    public class PipeFactory : EntityFactoryBase
    {
        private GameObject prefab_up = Resources.Load<GameObject>("GameElements/pipe_up_right");
        private GameObject prefab_down = Resources.Load<GameObject>("GameElements/pipe_down_left");
        private GameObject prefab_left = Resources.Load<GameObject>("GameElements/pipe_up_left");
        private GameObject prefab_right = Resources.Load<GameObject>("GameElements/pipe_down_right");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.PIPE;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            // Without PipeExtras the pipe falls back to DOWN and logs a warning.
            MapDirection dir = MapDirection.DOWN;//default direction
            if(extras is LevelData.PipeExtras)
            {
                LevelData.PipeExtras pipeExtras = (LevelData.PipeExtras)extras;
                dir = pipeExtras.PipeDirection;
            }
            else { Debug.LogWarning("Missing extras data for pipe direction"); }

            // Each direction value selects a corner prefab: DOWN uses down-left, UP up-right, LEFT
            // up-left and RIGHT down-right, which match the two openings set below. A value
            // outside these four keeps the down-left prefab.
            GameObject prefab = prefab_down;
            switch(dir)
            {
                case MapDirection.DOWN:
                    prefab = prefab_down;
                    break;
                case MapDirection.UP:
                    prefab = prefab_up;
                    break;
                case MapDirection.LEFT:
                    prefab = prefab_left;
                    break;
                case MapDirection.RIGHT:
                    prefab = prefab_right;
                    break;
            }

            var pipe = createSimpleEntity<Pipe>(prefab, position, out entity, out viewObject);

            // Direction1 and Direction2 are the two sides the corner connects, e.g. LEFT gives UP
            // and LEFT. For a value outside the four cases, both keep the defaults of Pipe.
            switch (dir)
            {
                case MapDirection.DOWN:
                    pipe.Direction1 = MapDirection.DOWN;
                    pipe.Direction2 = MapDirection.LEFT;
                    break;
                case MapDirection.UP:
                    pipe.Direction1 = MapDirection.UP;
                    pipe.Direction2 = MapDirection.RIGHT;
                    break;
                case MapDirection.LEFT:
                    pipe.Direction1 = MapDirection.UP;
                    pipe.Direction2 = MapDirection.LEFT;
                    break;
                case MapDirection.RIGHT:
                    pipe.Direction1 = MapDirection.DOWN;
                    pipe.Direction2 = MapDirection.RIGHT;
                    break;
            }
        }
    }

    public class JellyfishFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/jellyfish");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.JELLYFISH;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            createSimpleEntity<Jellyfish>(prefab, position, out entity, out viewObject);
            // Jellyfish get a JellyfishView in addition to the EntityView.
            AddView<JellyfishView>(viewObject, entity);
        }
    }

    public class BarrelFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/barrel");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.BARREL;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            // Barrels are vertical unless BarrelExtras says otherwise.
            bool vertical = true;
            if(extras is LevelData.BarrelExtras)
            {
                vertical = (extras as LevelData.BarrelExtras).Vertical;
            }

            var barrel = createSimpleEntity<Barrel>(prefab, position, out entity, out viewObject);
            if(vertical)
                barrel.BarrelDirection = Barrel.Direction.VERTICAL;
            else barrel.BarrelDirection = Barrel.Direction.HORIZONTAL;
            // Views are attached after the direction is set, in the order teleportable,
            // tunnelable, barrel, scaler.
            AddView<TeleportableView>(viewObject, entity);
            AddView<TunnelableView>(viewObject, entity);
            AddView<BarrelView>(viewObject, entity);
            AddView<EntityScaler>(viewObject, entity);
        }
    }

    public class TeleporterInstantFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/teleportInstant");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.TELEPORTER_INSTANT;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            // ExitEntityPosition is set only when TeleporterExtras is supplied, while KeepMoving
            // is set for every instant teleporter.
            var teleport = createSimpleEntity<Teleporter>(prefab, position, out entity, out viewObject);
            if (extras is LevelData.TeleporterExtras)
            {
                var teleextras = (LevelData.TeleporterExtras)extras;
                teleport.ExitEntityPosition = teleextras.ExitPosition;
            }
            teleport.KeepMoving = true;
        }
    }

    public class StickyFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/sticky");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.STICKY;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            // A plain entity with no extra views or settings; DiamondCrapper, Star and Target
            // follow the same pattern.
            createSimpleEntity<Sticky>(prefab, position, out entity, out viewObject);
        }
    }

    public class DiamondCrapperFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/diamondCrapper");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.DIAMOND_CRAPPER;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            createSimpleEntity<DiamondCrapper>(prefab, position, out entity, out viewObject);
        }
    }


    public class MinigameStarterFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/minigamestarter");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.MINIGAME_STARTER;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            var starter = createSimpleEntity<MinigameStarter>(prefab, position, out entity, out viewObject);
            var mgExtras = extras as LevelData.MinigameStarterExtras;
            // Without MinigameStarterExtras the starter type is RANDOM.
            MinigameStarter.MinigameType t = MinigameStarter.MinigameType.RANDOM;
            if (mgExtras != null)
            {
                t = mgExtras.Type;
            }
            starter.Type = t;
        }
    }

    public class StarFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/star");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.STAR;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            createSimpleEntity<Star>(prefab, position, out entity, out viewObject);
        }
    }

    public class CharacterFactory : EntityFactoryBase
    {
        /// <summary>
        /// Unlike the other factories, this one creates the entity and loads the prefab itself, and
        /// it attaches its views before setupEntityAndView. The component scan there then reaches
        /// these views too and sets their grid tool and entity a second time. The entity's position
        /// is assigned only after the views already hold the entity.
        /// </summary>
        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            entity = new Character();

            // The prefab is loaded on each call rather than once per factory.
            viewObject = UnityEngine.Object.Instantiate(Resources.Load("GameElements/character")) as GameObject;
            AddView<CharacterView>(viewObject, entity);
            AddView<TeleportableView>(viewObject, entity);
            AddView<TunnelableView>(viewObject, entity);
            AddView<EntityScaler>(viewObject, entity);

            setupEntityAndView(position, entity, viewObject);
        }

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.CHARACTER;
        }
    }

    public class TargetFactory : EntityFactoryBase
    {
        private GameObject prefab = Resources.Load<GameObject>("GameElements/target");

        public override LevelData.EntityType GetEntityType()
        {
            return LevelData.EntityType.TARGET;
        }

        public override void Create(object extras, Vector2 position, out Entity entity, out GameObject viewObject)
        {
            createSimpleEntity<Target>(prefab, position, out entity, out viewObject);
        }
    }

}
