/*
 * Gives a unit a hit that is limited by a cooldown. DoHit queues a splash or single-target hit
 * action on the owning entity and restarts the cooldown. ProcessTick then lowers the cooldown by
 * one each tick until DoHit may be called again.
 */
using System;
using Games.Tdp.Data;
using Games.Tdp.Data.Static.Actions;
using Games.Tdp.Sim.Actions;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim.Components
{
	public class AttackComponent : EntityComponent
	{
		public AttackComponent(Entity entity, HitActionTemplate hitTemplate,
			int range, int cooldown) : base(entity, ComponentType.Attack)
		{
			this.hitTemplate = hitTemplate;
			this.range = range;
			maxCooldown = cooldown;
		}

		// properties

		public HitActionTemplate hitTemplate { get; private set; }

		public int range { get; private set; }

		public int maxCooldown { get; private set; }
		public int cooldown { get; private set; }

		public void DoHit(UnitEntity targetUnit)
		{
			// DoHit throws while the unit is cooling down, so callers must first check that
			// cooldown is 0.
			if (cooldown > 0)
			{
				throw new Exception();
			}

			cooldown = maxCooldown;

			// Splash hits aim at the target's current body position rather than at the unit
			// itself.
			if (hitTemplate.hitType == HitType.Splash)
			{
				entity.AddAction(new SplashHitAction(entity, targetUnit.body.pos, hitTemplate.areaSize,
					hitTemplate.hitpoints, hitTemplate.duration));
			}
			else
			{
				entity.AddAction(new HitAction(entity, targetUnit, hitTemplate.hitpoints, hitTemplate.duration));
			}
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

			hitTemplate = null;
		}
	}
}
