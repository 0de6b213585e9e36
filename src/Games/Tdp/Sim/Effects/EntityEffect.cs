/*
 * A timed effect on an entity that repeatedly applies its template's action through the
 * simulation, at the entity's body position or at null if the entity has no body. The owning
 * Entity ticks it each simulation tick and removes and disposes it once state leaves Running. That
 * happens when the effect reaches the template's apply limit or its lifetime runs out.
 */
using Framework.Common.Tasks;
using Framework.GameCore.Data;
using Games.Tdp.Data;
using Games.Tdp.Data.Effects;
using Games.Tdp.Data.Static;
using Games.Tdp.Sim.Components;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim.Effects
{
	public class EntityEffect
	{
		public EntityEffect(EffectTemplate effectTemplate,Entity entity)
		{
			template = effectTemplate;
			id = entity.GetNextEffectId();
			this.entity = entity;

			state = TaskState.Running;

			lifetime = template.lifetime;
			actionCooldown = template.startActionCooldown;
		}
										
		// properties

		public int id { get; private set; }

		public EffectTemplate template { get; private set; }

		public Entity entity { get; private set; }

		public int actionCooldown { get; private set; }

		public int applyCounter { get; private set; }

		public int lifetime { get; private set; }

		public TaskState state { get; protected set; }

		public bool isDisposed { get; private set; }

	    public EffectData GetData()
	    {	         
		    return new EffectData()
		    {
				id = id,
			    entityId = entity.id,
		    };
	    }

		public void ProcessTick()
		{
			if (state != TaskState.Running)
			{
				return;
			}

			if (actionCooldown > 0)
			{
				actionCooldown--;
			}

			// Example: with startActionCooldown 2 the action applies on the second tick and then
			// every actionCooldown ticks; an actionCooldown of 0 applies it every tick.
			if (actionCooldown == 0)
			{
				applyCounter++;
				actionCooldown = template.actionCooldown;
				BodyComponent body = entity.GetComponent<BodyComponent>(ComponentType.Body);
				entity.simulation.ApplyAction(entity, template.actionTemplate, (body != null) ? body.pos : null);

				if (template.applyLimit > 0 && applyCounter >= template.applyLimit)
				{
					state = TaskState.Complete;
				}
			}


			// A template lifetime of 0 or less means no time limit; a lifetime of 3 completes the
			// effect on the third tick.
			if (template.lifetime > 0)
			{
				lifetime--;

				if (lifetime == 0)
				{
					state = TaskState.Complete;
				}
			}
		}


		public virtual void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			isDisposed = true;

			template = null;
			entity = null;
		}
	}
}
