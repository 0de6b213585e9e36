/*
 * Builds a StaticAppData from fixed hero and card templates defined in code, without loading
 * anything. CreateFakeData makes an empty instance, then AddHeroes and AddCards each assign a new
 * dictionary and fill it from a hard-coded id list. Every hero gets the same five-level table, and
 * so does every card.
 */
using App.Data.Rewards;
using App.Data.Static;

namespace FakeStaticData
{
    public static class FakeStaticAppData
    {
        public static StaticAppData CreateFakeData()
        {
            StaticAppData staticAppData = new StaticAppData();

            AddHeroes(staticAppData);
            AddCards(staticAppData);

            return staticAppData;
        }

        private static void AddHeroes(StaticAppData staticAppData)
        {
            // Assigns a new map, replacing any existing one.
            staticAppData.heroes = new System.Collections.Generic.Dictionary<string, AppHeroTemplate>();
            System.Collections.Generic.List<string> heroIds = new System.Collections.Generic.List<string>() {
                "Palladin",
                "Elf",
                "Mage",
                "Rogue"
            };

            foreach (string id in heroIds)
            {
                // maxLevel 4 matches the highest index of the five levels, 0 to 4. Each level
                // names its card template as the id, an underscore and the index, so the Mage's
                // level 2 uses Mage_2, with recovery time 600, 50 exp and 100 gold.
                AppHeroTemplate heroTemplate = new AppHeroTemplate() { 
                    id = id,
                    maxLevel = 4,
                    heroLevels = new System.Collections.Generic.List<AppHeroLevel>() 
                    { 
                        new AppHeroLevel() { cardTemplate = id + "_0", recoveryTime = 100, expRequired = 0, goldRequired = 0 },
                        new AppHeroLevel() { cardTemplate = id + "_1", recoveryTime = 300, expRequired = 20, goldRequired = 10 },
                        new AppHeroLevel() { cardTemplate = id + "_2", recoveryTime = 600, expRequired = 50, goldRequired = 100 },
                        new AppHeroLevel() { cardTemplate = id + "_3", recoveryTime = 1500, expRequired = 100, goldRequired = 300 },
                        new AppHeroLevel() { cardTemplate = id + "_4", recoveryTime = 3000, expRequired = 300, goldRequired = 1000 }
                    }
                };
                // The ids in the list are distinct; a repeated one would make Add throw
                // ArgumentException.
                staticAppData.heroes.Add(heroTemplate.id, heroTemplate);
            }
        }

        private static void AddCards(StaticAppData staticAppData)
        {
            staticAppData.cards = new System.Collections.Generic.Dictionary<string, AppCardTemplate>();
            System.Collections.Generic.List<string> cardIds = new System.Collections.Generic.List<string>() {
                "Footmans",
                "Archers",
                "Glooms",
                "Knight",
                "Witch",
                "Gnolls",
                "Skeletons",
                "WatchTower",
                "Crypt",
                "ManaTotem",
                "Fireball",
                "Heal",
                "Poison"
            };

            foreach (string id in cardIds)
            {
                // All cards share one cost table: level 3 of Archers is Archers_3, needing 50 exp
                // and 300 gold, while level 0 costs nothing.
                AppCardTemplate cardTemplate = new AppCardTemplate() {
                    id = id,
                    maxLevel = 4,
                    cardLevels = new System.Collections.Generic.List<AppCardLevel>() {
                        new AppCardLevel() { cardTemplate = id + "_0", expRequired = 0, goldRequired = 0 },
                        new AppCardLevel() { cardTemplate = id + "_1", expRequired = 5, goldRequired = 10 },
                        new AppCardLevel() { cardTemplate = id + "_2", expRequired = 20, goldRequired = 100 },
                        new AppCardLevel() { cardTemplate = id + "_3", expRequired = 50, goldRequired = 300 },
                        new AppCardLevel() { cardTemplate = id + "_4", expRequired = 100, goldRequired = 1000 }
                    }
                };

                // Keyed by the template's own id, so a lookup by card template id finds it.
                staticAppData.cards.Add(cardTemplate.id, cardTemplate);
            }
        }
    }
}
