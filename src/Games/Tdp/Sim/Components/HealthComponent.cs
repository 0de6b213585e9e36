/*
 * Holds a unit's hitpoints. SetHealth clamps values below zero, so SetHealth(-5) stores 0, and
 * UnitEntity.TryToDie disposes the unit once hitpoints reach 0.
 */
using Games.Tdp.Data;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim.Components
{
	public class HealthComponent : EntityComponent
	{
		public HealthComponent(Entity entity, int hitpoints)
	    : base(entity, ComponentType.Health)
		{
			this.hitpoints = hitpoints;
	    }

		// properties

		public int hitpoints { get; private set; }

		public void SetHealth(int newHealth)
		{
			if (hitpoints == newHealth)
			{
				return;
			}

			hitpoints = newHealth;
			if (hitpoints < 0)
			{
				hitpoints = 0;
			}
		}
	}
}
