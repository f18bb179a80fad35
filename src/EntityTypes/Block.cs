/*
 * A rock: nothing passes it and nothing hurts it.
 */
namespace EntityTypes
{
	public class Block : Entity
	{
		public Block() : base()
		{
		}

		public override bool CanPasstrough(Entity other)
		{
			return false;
		}

		public override bool IsVulnurable(AttackType attackType)
		{
			return false;
		}
	}
}
