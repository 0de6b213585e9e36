/*
 * Represents one running battle: it holds the game simulation and its visualization, steps the
 * simulation every Update, and disposes itself when the visualization raises BattleFinished.
 * StartBattle adopts the simulation's battle id and raises onBattleIdChanged so the owner can
 * re-key it, then fires onBattleStarting before the simulation starts. Dispose fires
 * onBattleComplete once and releases the visualization and simulation.
 */
namespace ClientFramework.Battles
{
    using Framework.Common;
    using Framework.GameCore;

    public class Battle : PumpBehaviour, IHaveID<string>
    {
        public string id { get; private set; }

        public IGameSimulation simulation { get; private set; }

        public GameVisualizationBase visualization { get; private set; }

        public System.Action<Battle> onBattleStarting;
        public System.Action<string, string> onBattleIdChanged;
        public System.Action<Battle> onBattleComplete;

        public void Initialize(string battleId)
        {
            this.id = battleId;
        }

        public void StartBattle(IGameSimulation simulation, GameVisualizationBase visualization)
        {
            // The simulation's id wins; listeners receive the old and new ids, and id already
            // holds the new value when they run.
            if (this.id != simulation.battleId)
            {
                var oldBattleId = this.id;
                this.id = simulation.battleId;

                if (this.onBattleIdChanged != null)
                {
                    this.onBattleIdChanged(oldBattleId, this.id);
                }
            }

            this.simulation = simulation;
            this.visualization = visualization;

            if (this.onBattleStarting != null)
            {
                this.onBattleStarting(this);
            }

            // Subscribed after onBattleStarting and before Start, so a finish raised once the
            // simulation runs disposes this battle.
            visualization.eventMessenger.AddListener((int)EventType.BattleFinished, this.OnBattleFinished);

            simulation.Start();
        }

        private void OnBattleFinished(IEvent e)
        {
            this.Dispose();
        }

        protected override void Update()
        {
            if (this.simulation != null)
            {
                this.simulation.Update();
            }
        }

        private void CallCompleteCallback()
        {
            if (this.onBattleComplete != null)
            {
                this.onBattleComplete(this);
                // Cleared after the call, so completion is reported at most once.
                this.onBattleComplete = null;
            }
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            // While releasing, the battle counts as disposed, so any Dispose reached from the
            // completion callback or the visualization returns at the guard; the flag is cleared
            // again before base.Dispose.
            isDisposed = true;

            this.CallCompleteCallback();

            if (this.visualization != null)
            {
                visualization.eventMessenger.RemoveListener((int)EventType.BattleFinished, this.OnBattleFinished);
                visualization.Dispose();
                visualization = null;
            }

            if (this.simulation != null)
            {
                this.simulation.Dispose();
                this.simulation = null;
            }

            isDisposed = false;
            base.Dispose();
        }
    }
}
