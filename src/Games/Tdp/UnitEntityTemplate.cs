/*
 * Describes a unit entity: its unit type, hitpoints, size, sight range, time per move step, its
 * attack as a hit template with cooldown and range, a priority target byte and a list of effects.
 * The constructor sets type to Unit. MakeClone creates a new UnitEntityTemplate and
 * CopyParametersTo copies the base fields and then its own, cloning the hit template and every
 * effect so the copy owns them.
 */
using System.Collections.Generic;
using ProtoBuf;
using Games.Tdp.Data.Static.Actions;
using Games.Tdp.Data.Static;

namespace Games.Tdp
{
    namespace Data
    {
        namespace Static
        {
            namespace Entities
            {
                [ProtoBuf.ProtoContract]
                public class UnitEntityTemplate : EntityTemplate
                {
                   [ProtoBuf.ProtoMember(1)]
                    public UnitType unitType;

                   [ProtoBuf.ProtoMember(2)]
                   public int hitpoints;
                   
                   [ProtoBuf.ProtoMember(3)]
                   public int size;
                   
                   [ProtoBuf.ProtoMember(4)]
                   public int sightRange;

                   [ProtoBuf.ProtoMember(5)]
                   public int moveStepDuration;
                   
                   [ProtoBuf.ProtoMember(6)]
                   public HitActionTemplate hit;

                   [ProtoBuf.ProtoMember(7)]
                   public int hitCooldown;
                   
                   [ProtoBuf.ProtoMember(8)]
                   public int hitRange;

                   [ProtoBuf.ProtoMember(9)]
                   public byte priorityTarget;

                   /// <summary>
                   /// May be null; a null list stays null in clones.
                   /// </summary>
                   [ProtoBuf.ProtoMember(10)]
                   public List<EffectTemplate> effects;

                   public UnitEntityTemplate()
                   {
                       type = EntityType.Unit;
                   }
                
                   public override EntityTemplate MakeClone()
                   {
                       var target = new Games.Tdp.Data.Static.Entities.UnitEntityTemplate();
                       CopyParametersTo(target);
                       return target;
                   }

                   protected override void CopyParametersTo(EntityTemplate target)
                   {
                       base.CopyParametersTo(target);
                       var targetTyped = (Games.Tdp.Data.Static.Entities.UnitEntityTemplate)target;
                       targetTyped.unitType = unitType;
                       targetTyped.hitpoints = hitpoints;
                       targetTyped.size = size;
                       targetTyped.sightRange = sightRange;
                       targetTyped.moveStepDuration = moveStepDuration;
                       // ActionTemplate.MakeClone returns the base type, so the result is cast
                       // back. The cast holds because HitActionTemplate.MakeClone always creates a
                       // HitActionTemplate.
                       targetTyped.hit = hit != null ? (HitActionTemplate)hit.MakeClone() : null;
                       targetTyped.hitCooldown = hitCooldown;
                       targetTyped.hitRange = hitRange;
                       targetTyped.priorityTarget = priorityTarget;
                       // The list is rebuilt with each effect cloned through its virtual
                       // MakeClone. A null entry in the list would throw NullReferenceException.
                       if (effects != null)
                       {
                           targetTyped.effects = new List<EffectTemplate>();
                           foreach (var effect in effects)
                               targetTyped.effects.Add(effect.MakeClone());
                       }
                   }
                }
            }
        }
    }
}
