/*
 * A diamond the character collects by reaching its cell.
 */
namespace EntityTypes
{
	public class Diamond : Entity
	{
		public Diamond() : base()
		{
			AddComponent<CollectibleComponent>();
		}

		public override bool CanPasstrough(Entity other)
		{
			return true;
		}

		public override bool IsVulnurable(AttackType attackType)
		{
			return false;
		}
	}
}
