/*
 * Runs an action template on demand, limited by a cooldown. The first use waits startCooldown
 * ticks and each later use waits maxCooldown ticks, counted down by one per ProcessTick.
 */
using System;
using Framework.GameCore.Data;
using Games.Tdp.Data;
using Games.Tdp.Data.Static.Actions;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim.Components
{
	public class CustomActionComponent : EntityComponent
	{
		public CustomActionComponent(Entity entity, ActionTemplate actionTemplate, 
			int cooldown, int startCooldown) : base(entity, ComponentType.CustomAction)
		{
			this.actionTemplate = actionTemplate;
		    this.cooldown = startCooldown;
		    maxCooldown = cooldown;
		}

		// properties

		public ActionTemplate actionTemplate { get; private set; }

		public int maxCooldown { get; private set; }
		public int cooldown { get; private set; }

		public void DoAction(CellPoint point)
		{
			// This throws while cooling down; otherwise the cooldown is restarted before the
			// action is applied to the simulation at the given point.
			if (cooldown > 0)
			{
				throw new Exception();
			}

			cooldown = maxCooldown;

			entity.simulation.ApplyAction(entity, actionTemplate, point);
		}

		public override void ProcessTick()
		{
			if (cooldown > 0)
			{
				cooldown--;
			}
		}

		public override void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			base.Dispose();

			actionTemplate = null;
		}
	}
}
