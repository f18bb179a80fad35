/*
 * Rotates a barrel entity by flipping the Vertical flag in its BarrelExtras. If the entity has no
 * extras yet, a new BarrelExtras is created and attached first.
 */
namespace InGameLevelEditor
{
	using LevelData;
	public class BarrelEditor : EntityEditorBase, IRotatable
	{
		public BarrelEditor(Entity targetEntity)
		{
			this.targetEntity = targetEntity;
		}

		#region IRotatable implementation

		void IRotatable.Rotate ()
		{
			BarrelExtras extras = (BarrelExtras)targetEntity.Extras;
			if (extras == null) 
			{
				extras = new BarrelExtras ();
				targetEntity.Extras = extras;
			}
		
			// toggle rotation
			extras.Vertical = (extras.Vertical == false);
		}

		#endregion
	}

}
