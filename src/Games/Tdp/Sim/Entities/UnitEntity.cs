/*
 * A unit on the board, built from a template. It always gets a body and health, gets movement and
 * attack only when the template provides them, and also gets the template's effects and a
 * UnitBehavior. Each tick runs the behavior first and then the base component, effect and action
 * processing. TryToDie disposes the unit once its hitpoints reach 0.
 */
using System.Collections.Generic;
using Framework.GameCore.Data;
using Games.Tdp.Data;
using Games.Tdp.Data.Effects;
using Games.Tdp.Data.Entities;
using Games.Tdp.Data.Static;
using Games.Tdp.Data.Static.Entities;
using Games.Tdp.Sim.Actions;
using Games.Tdp.Sim.Behaviors;
using Games.Tdp.Sim.Components;
using Games.Tdp.Sim.Effects;

namespace Games.Tdp.Sim.Entities
{
	public class UnitEntity : Entity
	{
		public UnitEntity(UnitEntityTemplate template, CellPoint pos, 
			int playerId, GameSimulation simulation) 
		: base(EntityType.Unit, playerId, simulation)
		{
			this.template = template;

			// Only buildings and heroes get solid bodies that block cells; the body registers its
			// cells on the board here, before Initialize runs.
			body = new BodyComponent(this, pos, template.size, 
				template.unitType == UnitType.Building || 
				template.unitType == UnitType.Hero);
			AddComponent(body);

		    health = new HealthComponent(this, template.hitpoints);
		    AddComponent(health);

		    // movement and attack stay null for templates without steps or hits, so callers must
		    // check them before use.
		    if (template.moveStepDuration > 0)
		    {
			    movement = new MovementComponent(this, template.moveStepDuration);
			    AddComponent(movement);
		    }

		    if (template.hit != null)
		    {
			    attack = new AttackComponent(this, template.hit, template.hitRange, template.hitCooldown);
			    AddComponent(attack);
		    }

		    if (template.effects != null)
		    {
			    foreach (EffectTemplate effectTemplate in template.effects)
			    {
				    // Template effects go straight into _effects rather than through AddEffect, so
				    // no EffectAddedEvent is raised for them.
				    _effects.Add(new EntityEffect(effectTemplate, this));
			    }
		    }

			behavior = new UnitBehavior(this);
		}

		// properties

		public UnitEntityTemplate template { get; private set; }

		public EntityBehavior behavior { get; private set; }

		public BodyComponent body { get; private set; }

		public HealthComponent health { get; private set; }

		public MovementComponent movement { get; private set; }

		public AttackComponent attack { get; private set; }

		public override EntityData GetData()
		{
			UnitEntityData entityData = new UnitEntityData()
			{
				id = id,

				template = template.id,
				playerId = playerId,

				pos = body.pos.MakeClone(),

				health = health.hitpoints,

				currentAction = (currentAction != null) ? currentAction.GetData() : null,

				effects = new List<EffectData>()
			};

			foreach (EntityEffect entityEffect in _effects)
			{
				entityData.effects.Add(entityEffect.GetData());
			}

			return entityData;
		}

		public override bool TryToDie()
		{
			if (isDisposed)
			{
				return true;
			}

			if (health != null && health.hitpoints <= 0)
			{
				Dispose();
				return true;
			}	

			return false;	
		}

		public override void ProcessTick()
		{
			// The behavior runs before components tick, so it sees cooldowns as the previous tick
			// left them.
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

			body = null;
			health = null;
			movement = null;
			attack = null;

			template = null;
		}
	}
}
