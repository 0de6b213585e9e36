/*
 * Wraps one hero's saved progress (level, experience points, recovery time) together with its
 * static hero template and the unit template for its current level. The unit template is looked up
 * from static game data by the current level's card template, and the private level setter
 * refreshes it on every level change, so level and unitTemplate stay in step. UpdateData takes
 * server data for the same hero, and UpgradeHero spends experience locally to raise the level.
 */
namespace App.Users
{
    using System;
    using App.Data;
    using App.Data.Static;
    using Framework.Common;
    using Games.Tdp.Data.Static.Entities;

    public class AppHero : IDisposable, IHaveID<string>
    {
        public AppHeroTemplate template;

        private int _level;
        public int expPoints;
        public long recoveryTime;

        public string id { get; private set; }

        public UnitEntityTemplate unitTemplate { get; private set; }

        /// <summary>
        /// Assigning an unchanged level returns early, so the unit template is only looked up again
        /// on a real change.
        /// </summary>
        public int level
        {
            get
            {
                return _level;
            }

            private set
            {
                if (_level == value)
                    return;

                _level = value;
                this.unitTemplate = TdpApplication.instance.staticGameData.entityTemplates[this.template.heroLevels[_level].cardTemplate] as UnitEntityTemplate;
            }
        }

        /// <summary>
        /// Both values are DateTime ticks: a recoveryTime 600,000,000 ticks after server time gives
        /// 60 seconds, a time already passed gives a negative number, and zero or less means
        /// nothing is pending.
        /// </summary>
        public int recoveryCooldown
        {
            get
            {
                if (recoveryTime <= 0)
                    return 0;

                return (int)(new DateTime(this.recoveryTime) - new DateTime(TdpApplication.instance.dbMediator.serverTime)).TotalSeconds;
            }
        }

        public bool isDisposed { get; private set; }

        public AppHero(AppHeroData heroData)
        {
            this.id = heroData.templateId;
            this.template = TdpApplication.instance.staticAppData.heroes[this.id];
            this._level = heroData.level;
            this.expPoints = heroData.expPoints;
            this.recoveryTime = heroData.recoveryTime;
            // Assigned here rather than through level because _level starts at 0, so a level-0
            // hero would hit the setter's early return and never get a unit template.
            this.unitTemplate = TdpApplication.instance.staticGameData.entityTemplates[this.template.heroLevels[this._level].cardTemplate] as UnitEntityTemplate;
        }

        public void UpdateData(AppHeroData heroData)
        {
            if (this.id != heroData.templateId)
                throw new Exception(this.id + " != " + heroData.templateId);

            this.level = heroData.level;
            this.expPoints = heroData.expPoints;
            this.recoveryTime = heroData.recoveryTime;
        }

        public bool UpgradeHero()
        {
            var nextLevel = this.level < this.template.maxLevel ? this.template.heroLevels[this.level + 1] : null;
            if (nextLevel == null)
                return false;

            // Example: 120 points against 100 required leaves 20 and raises the level by one; at
            // maxLevel there is no next level and false is returned.
            if (this.expPoints < nextLevel.expRequired)
                return false;

            this.expPoints -= nextLevel.expRequired;
            this.level++;
            this.recoveryTime = 0;
            return true;
        }

        public void Dispose()
        {
            if (this.isDisposed)
                return;

            this.template = null;
            this.unitTemplate = null;
            this.isDisposed = true;
        }
    }
}
