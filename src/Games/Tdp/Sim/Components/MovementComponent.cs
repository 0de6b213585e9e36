/*
 * Turns a move request into a MoveAction on the owning entity. It goes through Entity.AddAction,
 * so a move with a non-zero duration throws while another action is still running.
 */
using Framework.GameCore.Data;
using Games.Tdp.Data;
using Games.Tdp.Sim.Actions;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim.Components
{
	public class MovementComponent : EntityComponent
	{
		public MovementComponent(Entity entity, int stepDuration) 
	    : base(entity, ComponentType.Movement)
	    {
			this.stepDuration = stepDuration;
	    }

		// properties

		public int stepDuration { get; private set; }

		public void DoMove(CellPoint pos)
		{
			MoveAction moveAction = new MoveAction(entity, pos, false);
			entity.AddAction(moveAction);
		}
	}
}
