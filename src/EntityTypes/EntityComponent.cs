/*
 * Base of the components an Entity carries (AddComponent/GetComponent on Entity).
 */
namespace EntityTypes
{
	public abstract class EntityComponent
	{
		public Entity Owner { get; internal set; }

		/// <summary>
		/// Called when the owner starts (it is on a board then).
		/// </summary>
		internal protected virtual void Start()
		{
		}

		/// <summary>
		/// Called when the owner is destroyed.
		/// </summary>
		internal protected virtual void Destroy()
		{
		}
	}
}
