/*
 * A board area owned by a player that lives a set number of ticks. It runs its template's action
 * through a CustomActionComponent, driven by an AreaBehavior. Each tick lowers lifetime, runs the
 * behavior, then runs the base component, effect and action processing. EntityManager later calls
 * TryToDie, which disposes the area once lifetime reaches 0.
 */
using Framework.GameCore.Data;
using Games.Tdp.Data;
using Games.Tdp.Data.Entities;
using Games.Tdp.Data.Static.Entities;
using Games.Tdp.Sim.Actions;
using Games.Tdp.Sim.Behaviors;
using Games.Tdp.Sim.Components;

namespace Games.Tdp.Sim.Entities
{
	public class AreaEntity : Entity
	{
		public AreaEntity(AreaEntityTemplate template, CellPoint pos,int playerId, GameSimulation simulation)
	 : base(EntityType.Area, playerId, simulation)
	 	{
			this.template = template;
			this.pos = pos;
			lifetime = template.lifetime;

			actionComponent = new CustomActionComponent(this, template.actionTemplate, 
				template.actionCooldown, template.startActionCooldown);
			AddComponent(actionComponent);

			behavior = new AreaBehavior(this);
	 	}

		// properties

		public AreaEntityTemplate template { get; private set; }

		public CellPoint pos { get; private set; }

		public int lifetime { get; private set; }

	    public EntityBehavior behavior { get; private set; }
		public CustomActionComponent actionComponent { get; private set; }

		public override EntityData GetData()
		{
			// pos is cloned so the snapshot does not share the live point.
			return new AreaEntityData()
			{
				id = id,

				template = template.id,
				playerId = playerId,

				pos = pos.MakeClone(),

				lifetime = lifetime,

				currentAction = (currentAction != null) ? currentAction.GetData() : null,
			};
		}

		public override bool TryToDie()
		{
			if (isDisposed)
			{
				return true;
			}

			if (lifetime <= 0)
			{
				Dispose();
				return true;
			}

			return false;
		}

		public override void ProcessTick()
		{
			// Example: a lifetime of 2 reaches 0 on the second tick, and TryToDie disposes the
			// area at the end of that same manager tick.
			lifetime--;

			behavior.Behave();

			base.ProcessTick();
		}

		public override void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			if (behavior != null)
			{
				behavior.Dispose();
				behavior = null;
			}

			base.Dispose();

			actionComponent = null;

			template = null;
		}
	}
}
