namespace InGameLevelEditor
{
	using LevelData;
	public class TeleporterEditor : EntityEditorBase, ILinkable
	{
		public TeleporterEditor(Entity targetEntity)
		{
			this.targetEntity = targetEntity;
		}

		#region ILinkable implementation

		/// <summary>
		/// Links both teleporters both ways. Returns false with nothing changed for a null target
		/// or one of another type.
		/// </summary>
		bool ILinkable.Link (Entity entityToLinkTo, Level levelData)
		{
			if (entityToLinkTo == null)
				return false;

			// only valid if is same type
			if (entityToLinkTo.Type != targetEntity.Type)
				return false;
			
			// fetch extras
			// check if it already had an extras - that would mean that it has already been linked somewhere
			TeleporterExtras extrasOfSelf = (TeleporterExtras)targetEntity.Extras;
			if (extrasOfSelf == null) 
			{
				extrasOfSelf = new TeleporterExtras ();
			} else
			{
				// if we already had an extras:
				// is already connected
				// remove the stored target pos in the entity it was connected to (for the log)
				EditorController.RemoveExitPosFromConnectedEntity (levelData, targetEntity, false);
			}

			TeleporterExtras extrasOfTarget = (TeleporterExtras)entityToLinkTo.Extras;
			// we assume that the target wont have any, for the sake of only making this a one-way interation.
			if (extrasOfTarget == null) 
			{
				extrasOfTarget = new TeleporterExtras ();
			} else 
			{
				// The target may already belong to another pair; that old partner's link is
				// removed so no entity points at a teleporter that has moved on.
				EditorController.RemoveExitPosFromConnectedEntity (levelData, entityToLinkTo, true);
			}


			// Each end stores the other's grid position, so moving either entity afterwards makes
			// the link stale.
			extrasOfSelf.ExitPosition = new MapPosition (entityToLinkTo.X, entityToLinkTo.Y);
			extrasOfTarget.ExitPosition = new MapPosition (targetEntity.X, targetEntity.Y);

			// store in entities (will be stored in the level-log afterwards).
			targetEntity.Extras = extrasOfSelf;
			entityToLinkTo.Extras = extrasOfTarget;

			return true;
		}

		#endregion
	}

}
