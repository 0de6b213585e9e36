/*
 * Abstract factory for one game type: subclasses supply a player description and, from a battle
 * description, build the simulation and then its visualization.
 */
namespace ClientFramework.Battles
{
    using Framework.GameCore;

    public abstract class GameCoordinatorBase
    {
        public string gameType;

        public abstract Framework.Photon.Data.Battle.PlayerDescriptionBase GetPlayerDescription();
        public abstract IGameSimulation CreateGameSimulation(string battleId, Framework.Photon.Data.Battle.BattleDescriptionBase battleDescription);
        public abstract GameVisualizationBase CreateGameVisualization(IGameSimulation simulation, Framework.Photon.Data.Battle.BattleDescriptionBase battleDescription);
    }
}
