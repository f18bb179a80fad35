namespace InGameLevelEditor
{
	using LevelData;
	/// <summary>
	/// Rotation and linking work as in PipeEditor and TeleporterEditor: a four-step clockwise turn
	/// with wrap-around, and a two-way link only between entities of the same type.
	/// </summary>
	public class TunnelEditor : EntityEditorBase, IRotatable, ILinkable
	{
		public TunnelEditor(Entity targetEntity)
		{
			this.targetEntity = targetEntity;
		}

		#region IRotatable implementation

		void IRotatable.Rotate ()
		{
			TunnelExtras extras = (TunnelExtras)targetEntity.Extras;
			if (extras == null) 
			{
				extras = new TunnelExtras ();
				targetEntity.Extras = extras;
			}
			
			// rotate right
			if (((int)extras.TunnelDirection) + 1 >= 4)
				extras.TunnelDirection = MapDirection.UP;
			else
				extras.TunnelDirection = (MapDirection)((int)extras.TunnelDirection + 1);
		}
		#endregion

		#region ILinkable implementation

		bool ILinkable.Link (Entity entityToLinkTo, Level levelData)
		{
			if (entityToLinkTo == null)
				return false;

			// Anything that is not another tunnel is refused with no change made.
			if (entityToLinkTo.Type == targetEntity.Type)
			{
				// fetch extras
				TunnelExtras extrasOfSelf = (TunnelExtras)targetEntity.Extras;
				
				// check if it already had an extras - that would mean that it has already been linked somewhere
				if (extrasOfSelf == null)
					extrasOfSelf = new TunnelExtras ();
				else
				{
					// if we already had an extras:
					// is already connected
					// remove the stored target pos in the entity it was connected to (for the log)
					EditorController.RemoveExitPosFromConnectedEntity (levelData, targetEntity, false);
				}
				
				TunnelExtras extrasOfTarget = (TunnelExtras)entityToLinkTo.Extras;
				// we assume that the target wont have any, for the sake of only making this a one-way interation.
				if (extrasOfTarget == null)
					extrasOfTarget = new TunnelExtras ();
				else
					EditorController.RemoveExitPosFromConnectedEntity (levelData, entityToLinkTo, true);
				
				
				extrasOfSelf.ExitPosition = new MapPosition (entityToLinkTo.X, entityToLinkTo.Y);
				extrasOfTarget.ExitPosition = new MapPosition (targetEntity.X, targetEntity.Y);
				
				// store in entities (will be stored in the level-log afterwards).
				targetEntity.Extras = extrasOfSelf;
				entityToLinkTo.Extras = extrasOfTarget;
				
				return true;
			}
			return false;
		}

		#endregion
	}

}
