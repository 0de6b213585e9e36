/*
 * Builds a StaticGameViewData by hand. CreateFakeData makes empty card and entity dictionaries and
 * fills them through three helpers, one per view kind, plus two area entries added inline. Heroes,
 * units and areas all share the entities dictionary, so each id may appear there only once,
 * because Dictionary.Add throws on a duplicate. Entity ids are singular unit names such as
 * Footman, while card ids can be plural such as Footmans, and the two never clash because cards
 * live in their own dictionary.
 */
using Games.Tdp.Data.Static;
using System.Collections.Generic;

namespace FakeStaticData
{
    /// <summary>
    /// Builds in-code view data for every card, hero, unit and area view id that
    /// FakeStaticGameData names. Icons are sprite paths and prefabs are names under Game/Units or
    /// Game/Areas.
    /// </summary>
    public static class FakeStaticGameViewData
    {
        public static StaticGameViewData CreateFakeData()
        {
            StaticGameViewData staticGameViewData = new StaticGameViewData();
            staticGameViewData.cards = new Dictionary<string, CardViewData>();
            staticGameViewData.entities = new Dictionary<string, EntityViewData>();

            // The card id is both the key and the last segment of the icon path, for example
            // Game/Icons/Cards/WatchTower. The name is the display text, so it can differ from the
            // id, as "Watch tower" does.
            AddCard(staticGameViewData, "Footmans", "Footmans", "Four sturdy footmen that march down the lane.");
            AddCard(staticGameViewData, "Archers", "Archers", "Two archers that shoot from a distance.");
            AddCard(staticGameViewData, "Glooms", "Glooms", "Three flying glooms that cross any ground.");
            AddCard(staticGameViewData, "Knight", "Knight", "A heavy knight with plenty of health.");
            AddCard(staticGameViewData, "Witch", "Witch", "A witch whose spells hit an area and who raises skeletons.");
            AddCard(staticGameViewData, "Gnolls", "Gnolls", "A pack of three quick gnolls.");
            AddCard(staticGameViewData, "Skeletons", "Skeletons", "Two cheap skeletons.");
            AddCard(staticGameViewData, "WatchTower", "Watch tower", "A tower that shoots at enemies nearby; it decays over time.");
            AddCard(staticGameViewData, "Crypt", "Crypt", "A crypt that raises skeletons; it decays over time.");
            AddCard(staticGameViewData, "ManaTotem", "Mana totem", "A totem that calls gnolls; it decays over time.");
            AddCard(staticGameViewData, "Fireball", "Fireball", "Burns every enemy unit in the area.");
            AddCard(staticGameViewData, "Heal", "Heal", "An area that heals your units standing in it.");
            AddCard(staticGameViewData, "Poison", "Poison", "An area that hurts enemy units standing in it.");

            // The second argument is the fraction. Every hero gets the same bar size 2 and height
            // 3 as the large units.
            AddHero(staticGameViewData, "Palladin", "Light", "Palladin", "A holy warrior who calls footmen to his side.");
            AddHero(staticGameViewData, "Elf", "Nature", "Elf", "A swift archer of the forest.");
            AddHero(staticGameViewData, "Mage", "Arcane", "Mage", "A mage whose spells strike an area.");
            AddHero(staticGameViewData, "Rogue", "Shadow", "Rogue", "A rogue who calls gnolls to his side.");

            // Bar size and height follow the body size: 1 cell or 3 cells.
            foreach (string id in new[] { "Footman", "Archer", "Gloom", "Witch", "Skeleton", "Gnoll", "ManaTotem" })
            {
                // Each small unit gets bar size 1 at height 1.5, and the int literal widens to
                // float.
                AddUnit(staticGameViewData, id, 1, 1.5f);
            }
            foreach (string id in new[] { "Knight", "Dragon", "WatchTower", "Crypt" })
            {
                // Large units get size 2 and height 3, double the small units' values on both
                // counts.
                AddUnit(staticGameViewData, id, 2, 3);
            }

            foreach (string id in new[] { "PoisonArea", "HealArea" })
            {
                // Areas are plain EntityViewData with no health-bar values set, and their prefab
                // is named like their id.
                staticGameViewData.entities.Add(id, new EntityViewData { id = id, prefab = id });
            }

            return staticGameViewData;
        }

        private static void AddCard(StaticGameViewData staticGameViewData, string id, string name, string description)
        {
            staticGameViewData.cards.Add(id, new CardViewData { id = id, icon = "Game/Icons/Cards/" + id, name = name, description = description });
        }

        private static void AddHero(StaticGameViewData staticGameViewData, string id, string fraction, string name, string description)
        {
            staticGameViewData.entities.Add(id, new HeroViewData
            {
                id = id,
                prefab = id,
                healthBarSize = 2,
                healthBarHeight = 3,
                icon = "Game/Icons/Heroes/" + id,
                fraction = fraction,
                name = name,
                description = description
            });
        }

        private static void AddUnit(StaticGameViewData staticGameViewData, string id, float healthBarSize, float healthBarHeight)
        {
            // An id already in entities, such as a hero id, would make this throw.
            staticGameViewData.entities.Add(id, new UnitViewData { id = id, prefab = id, healthBarSize = healthBarSize, healthBarHeight = healthBarHeight });
        }
    }
}
