/*
 * Rotates a pipe entity one step through MapDirection, stored in its PipeExtras, going back to UP
 * once the next value would reach 4.
 */
namespace InGameLevelEditor
{
	using LevelData;
	public class PipeEditor : EntityEditorBase, IRotatable
	{
		public PipeEditor(Entity targetEntity)
		{
			this.targetEntity = targetEntity;
		}

		#region IRotatable implementation

		void IRotatable.Rotate ()
		{
			PipeExtras extras = (PipeExtras)targetEntity.Extras;
			// Missing extras are created and attached first, so the first rotation starts from a
			// new PipeExtras.
			if (extras == null) 
			{
				extras = new PipeExtras ();
				targetEntity.Extras = extras;
			}


			// rotate right
			if (((int)extras.PipeDirection) + 1 >= 4)
				extras.PipeDirection = MapDirection.UP;
			else
				extras.PipeDirection = (MapDirection)((int)extras.PipeDirection + 1);
		}

		#endregion
	}
}
