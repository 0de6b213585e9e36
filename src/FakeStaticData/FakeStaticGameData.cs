/*
 * Builds a complete StaticGameData graph of entity templates and card templates in code, for use
 * as test data. CreateFakeData creates both dictionaries. It fills the entity dictionary first
 * through the hero, unit, building and area helpers, then the card dictionary through the
 * building, unit and spell card helpers. Entity helpers write each template once at level 0 and
 * derive levels 1 to 4 by cloning and scaling it, while card helpers rebuild every card inside a
 * level loop. Templates refer to one another only through string ids such as "Footman_2", so every
 * spawn reference can be resolved once CreateFakeData has returned.
 */
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Data.Static.Actions;
using Games.Tdp.Data.Static.Entities;
using System.Collections.Generic;

namespace FakeStaticData
{
    /// <summary>
    /// Holds no fields, so every call to CreateFakeData returns a new set of template objects built
    /// with new inside that call.
    /// </summary>
    public static class FakeStaticGameData
    {
        /// <summary>
        /// Creates fake data to use for testing.
        /// </summary>
        public static StaticGameData CreateFakeData()
        {
            StaticGameData staticGameData = new StaticGameData();
            // Assigned here so that the four entity helpers, which call Add on this dictionary
            // directly, always start from an empty dictionary.
            staticGameData.entityTemplates = new Dictionary<string, EntityTemplate>();

            // Hero effects name unit ids such as "Footman_0" and "Gnoll_0", which only the next
            // call adds. Nothing in this method looks those ids up, so the order matters only for
            // what the dictionary holds when the method returns.
            AddHeroEntities(staticGameData);
            AddUnitEntities(staticGameData);
            // The Crypt and ManaTotem spawn effects name Skeleton_ and Gnoll_ ids that
            // AddUnitEntities has already added.
            AddBuildingEntities(staticGameData);
            // Adds the PoisonArea_ and HealArea_ entities that the Poison and Heal cards spawn.
            AddAreaEntities(staticGameData);

            // Cards reference entity templates by id, so this dictionary is filled only after all
            // entity ids exist. A card of level N always names the entity id of the same level N.
            staticGameData.cardTemplates = new Dictionary<string, CardTemplate>();

            AddBuildingCards(staticGameData);
            AddUnitCards(staticGameData);
            AddSpellCards(staticGameData);

            // The entity dictionary now holds 85 templates: 4 heroes, 8 units, 3 buildings and 2
            // areas, each at five levels. The card dictionary holds 65: 13 kinds at five levels
            // each.
            return staticGameData;
        }

        /// <summary>
        /// Adds seven troop cards per level, 35 in all. Each is a SpawnActionTemplate naming the
        /// entity of the same level, so the level-3 Archers card spawns two "Archer_3". Ids must
        /// stay unique within the dictionary, because Dictionary.Add throws ArgumentException on a
        /// duplicate key.
        /// </summary>
        private static void AddUnitCards(StaticGameData staticGameData)
        {
            // The bound of 5 must match the entity clone loops, which create levels 0 to 4. A
            // higher bound here would make cards name entity ids that are never added.
            for (int level = 0; level < 5; level++)
            {
                // The card id uses "Footmans_" while the spawned entity id is "Footman_", so the
                // two strings must be kept in step by hand. viewDataId carries no level and is
                // shared by all five levels.
                CardTemplate template = new CardTemplate
                    {
                        id = "Footmans_" + level,
                        actionTemplate = new SpawnActionTemplate
                            {
                                entityTemplate = "Footman_" + level,
                                amount = 4
                            },
                        manaCost = 5,
                        level = level,
                        viewDataId = "Footmans"
                    };
                // The card is keyed by its own id field, so the key and the id always agree.
                staticGameData.cardTemplates.Add(template.id, template);

                // Reassigning the local to a new object leaves the card already added unchanged;
                // only the variable is reused.
                template = new CardTemplate
                    {
                        id = "Archers_" + level,
                        actionTemplate = new SpawnActionTemplate
                            {
                                entityTemplate = "Archer_" + level,
                                amount = 2
                            },
                        manaCost = 3,
                        level = level,
                        viewDataId = "Archers"
                    };
                staticGameData.cardTemplates.Add(template.id, template);

                // Glooms spawns three of the Flying "Gloom_<level>" unit for 3 mana.
                template = new CardTemplate
                {
                    id = "Glooms_" + level,
                    actionTemplate = new SpawnActionTemplate
                    {
                        entityTemplate = "Gloom_" + level,
                        amount = 3
                    },
                    manaCost = 3,
                    level = level,
                    viewDataId = "Glooms"
                };
                staticGameData.cardTemplates.Add(template.id, template);

                // Card and entity both use the id "Knight_<level>". This is allowed because cards
                // and entities live in separate dictionaries.
                template = new CardTemplate
                {
                    id = "Knight_" + level,
                    actionTemplate = new SpawnActionTemplate
                    {
                        entityTemplate = "Knight_" + level,
                        amount = 1
                    },
                    manaCost = 5,
                    level = level,
                    viewDataId = "Knight"
                };
                staticGameData.cardTemplates.Add(template.id, template);

                // Witch spawns a single unit, which itself spawns Skeletons through its own
                // effect.
                template = new CardTemplate
                    {
                        id = "Witch_" + level,
                        actionTemplate = new SpawnActionTemplate
                            {
                                entityTemplate = "Witch_" + level,
                                amount = 1
                            },
                        manaCost = 5,
                        level = level,
                        viewDataId = "Witch"
                    };
                staticGameData.cardTemplates.Add(template.id, template);

                template = new CardTemplate
                    {
                        id = "Gnolls_" + level,
                        actionTemplate = new SpawnActionTemplate
                            {
                                entityTemplate = "Gnoll_" + level,
                                amount = 3
                            },
                        manaCost = 2,
                        level = level,
                        viewDataId = "Gnolls"
                    };
                staticGameData.cardTemplates.Add(template.id, template);

                // Skeletons is the cheapest card, at 1 mana for two same-level Skeletons.
                template = new CardTemplate
                    {
                        id = "Skeletons_" + level,
                        actionTemplate = new SpawnActionTemplate
                            {
                                entityTemplate = "Skeleton_" + level,
                                amount = 2
                            },
                        manaCost = 1,
                        level = level,
                        viewDataId = "Skeletons"
                    };
                staticGameData.cardTemplates.Add(template.id, template);
            }
        }

        /// <summary>
        /// Adds three building cards per level, 15 in all. Each spawns exactly one building entity
        /// of the same level, built by AddBuildingEntities.
        /// </summary>
        private static void AddBuildingCards(StaticGameData staticGameData)
        {
            for (int level = 0; level < 5; level++)
            {
                CardTemplate template = new CardTemplate
                {
                    id = "WatchTower_" + level,
                    actionTemplate = new SpawnActionTemplate
                    {
                        entityTemplate = "WatchTower_" + level,
                        amount = 1
                    },
                    manaCost = 4,
                    level = level,
                    viewDataId = "WatchTower"
                };
                staticGameData.cardTemplates.Add(template.id, template);

                template = new CardTemplate
                    {
                        id = "Crypt_" + level,
                        actionTemplate = new SpawnActionTemplate
                            {
                                entityTemplate = "Crypt_" + level,
                                amount = 1
                            },
                        manaCost = 4,
                        level = level,
                        viewDataId = "Crypt"
                    };
                staticGameData.cardTemplates.Add(template.id, template);

                // ManaTotem is the dearest building card at 5 mana. The other two buildings cost
                // 4.
                template = new CardTemplate
                    {
                        id = "ManaTotem_" + level,
                        actionTemplate = new SpawnActionTemplate
                            {
                                entityTemplate = "ManaTotem_" + level,
                                amount = 1
                            },
                        manaCost = 5,
                        level = level,
                        viewDataId = "ManaTotem"
                    };
                staticGameData.cardTemplates.Add(template.id, template);
            }
        }

        /// <summary>
        /// Adds three spell cards per level, 15 in all. Fireball applies its hit directly through a
        /// HitActionTemplate. Heal and Poison instead spawn one area entity, whose own action
        /// template carries the level-scaled value.
        /// </summary>
        private static void AddSpellCards(StaticGameData staticGameData)
        {
            for (int level = 0; level < 5; level++)
            {
                // Fireball damage is computed in each iteration rather than cloned. The formula is
                // 400 × (1 + 0.1 × level), truncated by the int cast, giving 400 at level 0, 440
                // at level 1 and 480 at level 2. Duration and areaSize stay at 10 and 5 for every
                // level.
                CardTemplate template = new CardTemplate
                {
                    id = "Fireball_" + level,
                    actionTemplate = new HitActionTemplate
                        {
                            hitType = HitType.Splash,
                            hitpoints = (int)(400 * (1 + (level*0.1f))),
                            duration = 10,
                            areaSize = 5
                        },
                    manaCost = 4,
                    level = level,
                    viewDataId = "Fireball"
                };
                staticGameData.cardTemplates.Add(template.id, template);

                // The Heal card holds no amount itself. It spawns "HealArea_<level>", whose
                // HealAllyActionTemplate is scaled in AddAreaEntities.
                template = new CardTemplate
                    {
                        id = "Heal_" + level,
                        actionTemplate = new SpawnActionTemplate
                        {
                            entityTemplate = "HealArea_" + level,
                            amount = 1
                        },
                        manaCost = 4,
                        level = level,
                        viewDataId = "Heal"
                    };
                staticGameData.cardTemplates.Add(template.id, template);

                // Poison likewise leaves its damage to "PoisonArea_<level>", and costs 6 mana
                // against Heal's 4.
                template = new CardTemplate
                    {
                        id = "Poison_" + level,
                        actionTemplate = new SpawnActionTemplate
                        {
                            entityTemplate = "PoisonArea_" + level,
                            amount = 1
                        },
                        manaCost = 6,
                        level = level,
                        viewDataId = "Poison"
                    };
                staticGameData.cardTemplates.Add(template.id, template);
            }
        }

        /// <summary>
        /// Adds four heroes with five levels each. Each hero is written once at level 0, and levels
        /// 1 to 4 are clones whose id, level, hitpoints and hit damage are overwritten. Heroes with
        /// a spawn effect also have it retargeted to the unit of the matching level.
        /// </summary>
        private static void AddHeroEntities(StaticGameData staticGameData)
        {
            // Only hitpoints, hit.hitpoints and the spawned unit id are changed per level. Size,
            // ranges, cooldowns and unitType are left as set here for every clone.
            var entity = new UnitEntityTemplate
            {
                id = "Palladin_0",
                level = 0,
                viewDataId = "Palladin",
                unitType = UnitType.Hero,
                hitpoints = 3000,
                size = 3,
                moveStepDuration = 0,
                sightRange = 7,
                priorityTarget = 0,
                hit = new HitActionTemplate()
                    {
                        hitType = HitType.Meelee,
                        hitpoints = 150,
                        duration = 5
                    },
                hitRange = 1,
                hitCooldown = 10,
                effects = new List<EffectTemplate>()
                {
                    new EffectTemplate()
                    {
                        // Spawns one "Footman_0". The clone loop rewrites this id, so a level-N
                        // Palladin spawns "Footman_N".
                        actionTemplate = new SpawnActionTemplate()
                            {
                                entityTemplate = "Footman_0",
                                amount = 1
                            },
                        actionCooldown = 120,
                        applyLimit = 0,
                        lifetime = 0
                    }
                }
            };
            // The level-0 template is added before cloning, and the loop keeps reading its base
            // hitpoints from it.
            staticGameData.entityTemplates.Add(entity.id, entity);
            // Starts at 1 because level 0 is the template itself, so four iterations give levels 1
            // to 4.
            for (int level = 1; level < 5; level++)
            {
                // The clone is cast to UnitEntityTemplate so that its unit fields can be set. An
                // explicit cast to a type the object does not have throws InvalidCastException.
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Palladin_" + level;
                clone.level = level;
                // Hitpoints come from the level-0 value: 3000 × (1 + 0.1 × level), truncated by
                // the int cast, gives 3300 at level 1 and 3600 at level 2.
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                // Hit damage is multiplied by the same level factor, reading the current value
                // from the clone's own hit template.
                clone.hit.hitpoints = (int)(clone.hit.hitpoints * (1 + (level * 0.1f)));
                ((SpawnActionTemplate)clone.effects[0].actionTemplate).entityTemplate = "Footman_" + level;
                // The ids "Palladin_1" to "Palladin_4" differ from the base id and from each
                // other, so Add meets no duplicate here.
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // Elf sets no effects list, so its clone loop only scales hitpoints and hit damage and
            // never indexes effects.
            entity = new UnitEntityTemplate
            {
                id = "Elf_0",
                level = 0,
                viewDataId = "Elf",
                unitType = UnitType.Hero,
                hitpoints = 2500,
                size = 3,
                moveStepDuration = 0,
                sightRange = 7,
                priorityTarget = 0,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Range,
                    hitpoints = 75,
                    duration = 3
                },
                hitRange = 6,
                hitCooldown = 8
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Elf_" + level;
                clone.level = level;
                // Elf's 2500 base gives 2750 at level 1 and 3000 at level 2.
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                clone.hit.hitpoints = (int)(clone.hit.hitpoints * (1 + (level * 0.1f)));
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // Mage is a splash attacker with areaSize 1. Like Elf it sets no effects, so its loop
            // touches only hitpoints and hit damage.
            entity = new UnitEntityTemplate
            {
                id = "Mage_0",
                level = 0,
                viewDataId = "Mage",
                unitType = UnitType.Hero,
                hitpoints = 2500,
                size = 3,
                moveStepDuration = 0,
                sightRange = 7,
                priorityTarget = 0,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Splash,
                    hitpoints = 100,
                    areaSize = 1,
                    duration = 3
                },
                hitRange = 5,
                hitCooldown = 10
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Mage_" + level;
                clone.level = level;
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                clone.hit.hitpoints = (int)(clone.hit.hitpoints * (1 + (level * 0.1f)));
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // Rogue has the same layout as Palladin: one spawn effect, here with actionCooldown
            // 150 instead of 120.
            entity = new UnitEntityTemplate
            {
                id = "Rogue_0",
                level = 0,
                viewDataId = "Rogue",
                unitType = UnitType.Hero,
                hitpoints = 2500,
                size = 3,
                moveStepDuration = 0,
                sightRange = 7,
                priorityTarget = 0,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Meelee,
                    hitpoints = 120,
                    duration = 5
                },
                hitRange = 1,
                hitCooldown = 7,
                effects = new List<EffectTemplate>()
                {
                    new EffectTemplate()
                    {
                        // The clone loop replaces this with "Gnoll_<level>", so a level-N Rogue
                        // spawns a level-N Gnoll.
                        actionTemplate = new SpawnActionTemplate()
                        {
                            entityTemplate = "Gnoll_0",
                            amount = 1
                        },
                        actionCooldown = 150,
                        applyLimit = 0,
                        lifetime = 0,
                    }
                }
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Rogue_" + level;
                clone.level = level;
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                clone.hit.hitpoints = (int)(clone.hit.hitpoints * (1 + (level * 0.1f)));
                ((SpawnActionTemplate)clone.effects[0].actionTemplate).entityTemplate = "Gnoll_" + level;
                staticGameData.entityTemplates.Add(clone.id, clone);
            }
        }

        /// <summary>
        /// Adds eight unit templates with five levels each. Unlike the hero loops, each troop loop
        /// reads both the base hitpoints and the base hit damage from the level-0 template held in
        /// entity.
        /// </summary>
        private static void AddUnitEntities(StaticGameData staticGameData)
        {
            // Footman is the unit every Palladin level spawns, so all five of its ids must exist
            // for those references to resolve.
            var entity = new UnitEntityTemplate
            {
                id = "Footman_0",
                level = 0,
                viewDataId = "Footman",
                unitType = UnitType.Troop,
                hitpoints = 450,
                size = 1,
                moveStepDuration = 5,
                sightRange = 5,
                priorityTarget = 0,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Meelee,
                    hitpoints = 100,
                    duration = 3
                },
                hitRange = 1,
                hitCooldown = 15
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Footman_" + level;
                clone.level = level;
                // 450 × 1.1 gives 495 at level 1, and 450 × 1.2 gives 540 at level 2, after
                // truncation to int.
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                // Base hit damage of 100 becomes 110 at level 1 and 120 at level 2.
                clone.hit.hitpoints = (int)(entity.hit.hitpoints * (1 + (level * 0.1f)));
                staticGameData.entityTemplates.Add(clone.id, clone);
            }
            
            // Archer and Gnoll are the troops built with priorityTarget 8, and Knight the one with
            // 16; the rest use 0. The clones inherit the value unchanged.
            entity = new UnitEntityTemplate
            {
                id = "Archer_0",
                level = 0,
                viewDataId = "Archer",
                unitType = UnitType.Troop,
                hitpoints = 200,
                size = 1,
                moveStepDuration = 5,
                sightRange = 5,
                priorityTarget = 8,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Range,
                    hitpoints = 70,
                    duration = 5
                },
                hitRange = 5,
                hitCooldown = 12
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Archer_" + level;
                clone.level = level;
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                clone.hit.hitpoints = (int)(entity.hit.hitpoints * (1 + (level * 0.1f)));
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // Gloom is one of the two Flying units, alongside Dragon, and its card spawns three
            // per level.
            entity = new UnitEntityTemplate
            {
                id = "Gloom_0",
                level = 0,
                viewDataId = "Gloom",
                unitType = UnitType.Flying,
                hitpoints = 150,
                size = 1,
                moveStepDuration = 4,
                sightRange = 5,
                priorityTarget = 0,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Range,
                    hitpoints = 60,
                    duration = 5
                },
                hitRange = 3,
                hitCooldown = 10
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Gloom_" + level;
                clone.level = level;
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                clone.hit.hitpoints = (int)(entity.hit.hitpoints * (1 + (level * 0.1f)));
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // Knight is the one Troop with size 3 and moveStepDuration 7. Its clones keep both,
            // because only hitpoints and hit damage are scaled.
            entity = new UnitEntityTemplate
            {
                id = "Knight_0",
                level = 0,
                viewDataId = "Knight",
                unitType = UnitType.Troop,
                hitpoints = 2500,
                size = 3,
                moveStepDuration = 7,
                sightRange = 5,
                priorityTarget = 16,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Meelee,
                    hitpoints = 150,
                    duration = 5
                },
                hitRange = 1,
                hitCooldown = 15
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Knight_" + level;
                clone.level = level;
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                clone.hit.hitpoints = (int)(entity.hit.hitpoints * (1 + (level * 0.1f)));
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // Witch is the one troop with an effect. It spawns three "Skeleton_0", and the loop
            // retargets that to "Skeleton_<level>", so Skeleton ids must exist for all five
            // levels.
            entity = new UnitEntityTemplate
            {
                id = "Witch_0",
                level = 0,
                viewDataId = "Witch",
                unitType = UnitType.Troop,
                hitpoints = 500,
                size = 1,
                moveStepDuration = 5,
                sightRange = 5,
                priorityTarget = 0,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Splash,
                    hitpoints = 40,
                    duration = 4,
                    areaSize = 3
                },
                hitRange = 5,
                hitCooldown = 7,
                effects = new List<EffectTemplate>()
                {
                    new EffectTemplate()
                    {
                        actionTemplate = new SpawnActionTemplate()
                            {
                                entityTemplate = "Skeleton_0",
                                amount = 3
                            },
                        actionCooldown = 70,
                        applyLimit = 0,
                        lifetime = 0,
                    }
                }
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Witch_" + level;
                clone.level = level;
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                clone.hit.hitpoints = (int)(entity.hit.hitpoints * (1 + (level * 0.1f)));
                ((SpawnActionTemplate)clone.effects[0].actionTemplate).entityTemplate = "Skeleton_" + level;
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // Skeleton is spawned by both Witch and Crypt. Its base hit damage of 50 gives 55 at
            // level 1 and 60 at level 2.
            entity = new UnitEntityTemplate
            {
                id = "Skeleton_0",
                level = 0,
                viewDataId = "Skeleton",
                unitType = UnitType.Troop,
                hitpoints = 50,
                size = 1,
                moveStepDuration = 4,
                sightRange = 5,
                priorityTarget = 0,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Meelee,
                    hitpoints = 50,
                    duration = 2
                },
                hitRange = 1,
                hitCooldown = 10
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Skeleton_" + level;
                clone.level = level;
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                clone.hit.hitpoints = (int)(entity.hit.hitpoints * (1 + (level * 0.1f)));
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // Gnoll is spawned by Rogue, by ManaTotem and by its own Gnolls card.
            entity = new UnitEntityTemplate
            {
                id = "Gnoll_0",
                level = 0,
                viewDataId = "Gnoll",
                unitType = UnitType.Troop,
                hitpoints = 75,
                size = 1,
                moveStepDuration = 4,
                sightRange = 5,
                priorityTarget = 8,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Range,
                    hitpoints = 35,
                    duration = 2
                },
                hitRange = 5,
                hitCooldown = 13
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Gnoll_" + level;
                clone.level = level;
                // Truncation shows here: 75 × 1.1 = 82.5 becomes 82 at level 1, while level 2
                // gives 90.
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                // Hit damage 35 gives 38 at level 1 (38.5 truncated) and 42 at level 2.
                clone.hit.hitpoints = (int)(entity.hit.hitpoints * (1 + (level * 0.1f)));
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // Dragon is the second Flying unit and has the highest unit hitpoints, at 3000.
            entity = new UnitEntityTemplate
            {
                id = "Dragon_0",
                level = 0,
                viewDataId = "Dragon",
                unitType = UnitType.Flying,
                hitpoints = 3000,
                size = 3,
                moveStepDuration = 4,
                sightRange = 5,
                priorityTarget = 0,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Splash,
                    hitpoints = 80,
                    areaSize = 1,
                    duration = 5
                },
                hitRange = 3,
                hitCooldown = 15
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Dragon_" + level;
                clone.level = level;
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                clone.hit.hitpoints = (int)(entity.hit.hitpoints * (1 + (level * 0.1f)));
                staticGameData.entityTemplates.Add(clone.id, clone);
            }
        }

        /// <summary>
        /// Adds three buildings with five levels each. Every building carries a
        /// HitSelfActionTemplate as effects[0], which its clone loop scales by the same level
        /// factor. The loops cast effects by index, so the order of each effects list must be kept.
        /// </summary>
        private static void AddBuildingEntities(StaticGameData staticGameData)
        {
            var entity = new UnitEntityTemplate
            {
                id = "WatchTower_0",
                level = 0,
                viewDataId = "WatchTower",
                unitType = UnitType.Building,
                hitpoints = 700,
                size = 3,
                moveStepDuration = 0,
                sightRange = 5,
                priorityTarget = 0,
                hit = new HitActionTemplate()
                {
                    hitType = HitType.Range,
                    hitpoints = 100,
                    duration = 3
                },
                hitRange = 5,
                hitCooldown = 10,
                effects = new List<EffectTemplate>()
                {
                    new EffectTemplate()
                    {
                        // A self-targeted action of 10 hitpoints with actionCooldown 10. The
                        // clones scale it to 11 at level 1 and 12 at level 2.
                        actionTemplate = new HitSelfActionTemplate()
                            {
                                hitpoints = 10,
                                duration = 0
                            },
                        actionCooldown = 10,
                        applyLimit = 0,
                        lifetime = 0
                    }
                }
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "WatchTower_" + level;
                clone.level = level;
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                // WatchTower is the one building with a hit, so only its loop scales hit damage:
                // 100 becomes 110 and then 120.
                clone.hit.hitpoints = (int)(entity.hit.hitpoints * (1 + (level * 0.1f)));
                ((HitSelfActionTemplate)clone.effects[0].actionTemplate).hitpoints =
                    (int) (((HitSelfActionTemplate)entity.effects[0].actionTemplate).hitpoints*(1 + (level*0.1f)));
                // The self action was scaled from the level-0 value read through
                // entity.effects[0], and the clone is now stored under its level id.
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // Crypt has no attack: hit is null, with zero range and cooldown. Its clone loop must
            // therefore not touch clone.hit, since dereferencing null throws
            // NullReferenceException.
            entity = new UnitEntityTemplate
            {
                id = "Crypt_0",
                level = 0,
                viewDataId = "Crypt",
                unitType = UnitType.Building,
                hitpoints = 500,
                size = 3,
                moveStepDuration = 0,
                sightRange = 0,
                priorityTarget = 0,
                hit = null,
                hitRange = 0,
                hitCooldown = 0,
                effects = new List<EffectTemplate>()
                {
                    new EffectTemplate()
                    {
                        // effects[0] must stay the HitSelfActionTemplate and effects[1] the
                        // SpawnActionTemplate. The clone loop casts them by those indexes, and a
                        // swapped order would throw InvalidCastException.
                        actionTemplate = new HitSelfActionTemplate()
                            {
                                hitpoints = 10,
                                duration = 0
                            },
                        actionCooldown = 10,
                        applyLimit = 0,
                        lifetime = 0
                    },
                    new EffectTemplate()
                    {
                        actionTemplate = new SpawnActionTemplate()
                            {
                                entityTemplate = "Skeleton_0",
                                amount = 3
                            },
                        actionCooldown = 100,
                        applyLimit = 0,
                        lifetime = 0,
                    }
                }
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "Crypt_" + level;
                clone.level = level;
                // Crypt's 500 hitpoints give 550 and 600. The self action and the Skeleton_ spawn
                // target are then updated through the index casts that follow.
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                ((HitSelfActionTemplate)clone.effects[0].actionTemplate).hitpoints =
                    (int)(((HitSelfActionTemplate)entity.effects[0].actionTemplate).hitpoints * (1 + (level * 0.1f)));
                ((SpawnActionTemplate)clone.effects[1].actionTemplate).entityTemplate = "Skeleton_" + level;
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // ManaTotem has the same two-effect layout as Crypt, but size 1 and a spawn of two
            // "Gnoll_0" with actionCooldown 120. Its loop relies on the same index order.
            entity = new UnitEntityTemplate
            {
                id = "ManaTotem_0",
                level = 0,
                viewDataId = "ManaTotem",
                unitType = UnitType.Building,
                hitpoints = 500,
                size = 1,
                moveStepDuration = 0,
                sightRange = 0,
                priorityTarget = 0,
                hit = null,
                hitRange = 0,
                hitCooldown = 0,
                effects = new List<EffectTemplate>()
                {
                    new EffectTemplate()
                    {
                        actionTemplate = new HitSelfActionTemplate()
                            {
                                hitpoints = 10,
                                duration = 0
                            },
                        actionCooldown = 10,
                        applyLimit = 0,
                        lifetime = 0
                    },
                    new EffectTemplate()
                    {
                        actionTemplate = new SpawnActionTemplate()
                            {
                                entityTemplate = "Gnoll_0",
                                amount = 2
                            },
                        actionCooldown = 120,
                        applyLimit = 0,
                        lifetime = 0,
                    }
                }
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (UnitEntityTemplate)entity.MakeClone();
                clone.id = "ManaTotem_" + level;
                clone.level = level;
                // As with Crypt, the loop scales only hitpoints and the self action, because hit
                // is null. It then retargets effects[1] to "Gnoll_<level>".
                clone.hitpoints = (int)(entity.hitpoints * (1 + (level * 0.1f)));
                ((HitSelfActionTemplate)clone.effects[0].actionTemplate).hitpoints =
                    (int)(((HitSelfActionTemplate)entity.effects[0].actionTemplate).hitpoints * (1 + (level * 0.1f)));
                ((SpawnActionTemplate)clone.effects[1].actionTemplate).entityTemplate = "Gnoll_" + level;
                staticGameData.entityTemplates.Add(clone.id, clone);
            }
        }

        /// <summary>
        /// Adds the two area entities that the Poison and Heal cards spawn. An AreaEntityTemplate
        /// carries a single actionTemplate instead of an effects list. The clone loops scale only
        /// that action's hitpoints, leaving size, actionCooldown and lifetime as at level 0.
        /// </summary>
        private static void AddAreaEntities(StaticGameData staticGameData)
        {
            // PoisonArea makes splash hits of 60 over areaSize 5, equal to its size, with
            // actionCooldown 5 and lifetime 50.
            var entity = new AreaEntityTemplate
            {
                id = "PoisonArea_0",
                level = 0,
                viewDataId = "PoisonArea",
                size = 5,
                actionTemplate = new HitActionTemplate()
                    {
                        hitType = HitType.Splash,
                        hitpoints = 60,
                        areaSize = 5,
                    },
                actionCooldown = 5,
                lifetime = 50,
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                // Cast to AreaEntityTemplate so that actionTemplate can be reached. The action
                // then needs a second cast to HitActionTemplate before its hitpoints can be set.
                var clone = (AreaEntityTemplate)entity.MakeClone();
                clone.id = "PoisonArea_" + level;
                // Poison damage of 60 becomes 66 at level 1 and 72 at level 2.
                clone.level = level;
                ((HitActionTemplate)clone.actionTemplate).hitpoints =
                    (int)(((HitActionTemplate)entity.actionTemplate).hitpoints*(1 + (level*0.1f)));
                staticGameData.entityTemplates.Add(clone.id, clone);
            }

            // HealArea's action is a HealAllyActionTemplate rather than a HitActionTemplate, so
            // its clone loop casts to that type. Size and areaSize are both 7.
            entity = new AreaEntityTemplate
            {
                id = "HealArea_0",
                level = 0,
                viewDataId = "HealArea",
                size = 7,
                actionTemplate = new HealAllyActionTemplate()
                    {
                        hitpoints = 100,
                        areaSize = 7
                    },
                actionCooldown = 10,
                lifetime = 30
            };
            staticGameData.entityTemplates.Add(entity.id, entity);
            for (int level = 1; level < 5; level++)
            {
                var clone = (AreaEntityTemplate)entity.MakeClone();
                clone.id = "HealArea_" + level;
                // A heal value of 100 gives 110 at level 1 and 120 at level 2.
                clone.level = level;
                ((HealAllyActionTemplate)clone.actionTemplate).hitpoints =
                    (int)(((HealAllyActionTemplate)entity.actionTemplate).hitpoints * (1 + (level * 0.1f)));
                // After this loop, every area id that the Heal_ and Poison_ cards will name exists
                // at all five levels.
                staticGameData.entityTemplates.Add(clone.id, clone);
            }
        }
    }
}
