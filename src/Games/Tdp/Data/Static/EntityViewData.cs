/*
 * Plain display data for entities, in a chain of subclasses: every entity has an id and a prefab,
 * units add health bar size and height, and heroes add an icon, a fraction, a name and a
 * description. None of these classes carries protobuf attributes.
 */
using ProtoBuf;

namespace Games.Tdp.Data.Static
{
    public class EntityViewData
    {
        public string id;
        public string prefab;

        public EntityViewData()
        {
        }
    }

    public class UnitViewData : EntityViewData
    {
        public float healthBarSize;
        public float healthBarHeight;
        
        public UnitViewData()
        {
        }
    }
    
    public class HeroViewData : UnitViewData
    {
        public string icon;
        public string fraction;
        public string name;
        public string description;

        public HeroViewData()
        {
        }
    }
}
