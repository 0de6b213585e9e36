/*
 * An entity that stands for a player, with no components or behavior. Its snapshot is a plain
 * EntityData, and because it uses the base TryToDie it leaves the manager only after it has been
 * disposed.
 */
using Games.Tdp.Data;
using Games.Tdp.Data.Entities;
using Games.Tdp.Sim.Actions;

namespace Games.Tdp.Sim.Entities
{
	public class PlayerEntity : Entity
	{
	    public PlayerEntity(int playerId, GameSimulation simulation)
	 : base(EntityType.Player, playerId, simulation)
	 	{
	 	}

		public override EntityData GetData()
		{
			return new EntityData()
			{
				id = id,
				entityType = entityType,
				playerId = playerId,

				currentAction = (currentAction != null) ? currentAction.GetData() : null,
			};
		}

		public override void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			base.Dispose();
		}
	}
}
