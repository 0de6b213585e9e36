/*
 * Registers the game's concrete types as subtypes of the framework's base data types in
 * protobuf-net's default RuntimeTypeModel. A field declared as a base type, such as
 * GameCommandBase or GameEventBase, can then be written and read back as the matching game type.
 * Bind has to run before these types are serialized, and its static flag makes later calls return
 * at once.
 */
using ProtoBuf;

namespace Games.Tdp
{
    public static class ProtobufBindings
    {
        /// <summary>
        /// Set on the first call, so the registrations are made only once for the process.
        /// </summary>
        static bool _isBinded = false;
        public static void Bind()
        {
            if (_isBinded)
                return;
            _isBinded = true;

            // Subtype numbers are scoped per base type, so each base can reuse 5001. These numbers
            // go into the wire format: changing one makes data written earlier unreadable.
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.BattleRulesBase)].AddSubType(5001,
                typeof (Games.Tdp.Data.BattleRules));
                
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.GameDataBase)].AddSubType(5001,
                typeof (Games.Tdp.Data.GameData));
            
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.BattleResultBase)].AddSubType(5001,
                typeof (Games.Tdp.Data.BattleResult));
                
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.PlayerDataBase)].AddSubType(5001,
                typeof (Games.Tdp.Data.PlayerData));
            
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.Photon.Data.Battle.PlayerDescriptionBase)].AddSubType(5001,
                typeof (Games.Tdp.Data.PlayerDescription));
                
            // GameCommandBase has two subtypes, so they need distinct numbers, 5001 and 5002.
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.GameCommandBase)].AddSubType(5001,
                typeof (Games.Tdp.Data.Commands.UseCardGameCommand));
                
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.GameCommandBase)].AddSubType(5002,
                typeof (Games.Tdp.Data.Commands.SurrenderGameCommand));
             
            // The event subtypes use the numbers 5001 to 5008, one per event class; a new event
            // needs an unused number under GameEventBase.
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.GameEventBase)].AddSubType(5001,
                typeof (Games.Tdp.Data.Events.ActionAddedEvent));
                
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.GameEventBase)].AddSubType(5002,
                typeof (Games.Tdp.Data.Events.ActionCompleteEvent));
                
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.GameEventBase)].AddSubType(5003,
                typeof (Games.Tdp.Data.Events.ActionFailedEvent));
                
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.GameEventBase)].AddSubType(5004,
                typeof (Games.Tdp.Data.Events.ActionChangedEvent));
            
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.GameEventBase)].AddSubType(5005,
                typeof (Games.Tdp.Data.Events.EffectAddedEvent));
                
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.GameEventBase)].AddSubType(5006,
                typeof (Games.Tdp.Data.Events.EffectRemovedEvent));
            
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.GameEventBase)].AddSubType(5007,
                typeof (Games.Tdp.Data.Events.UseCardEvent));
                
            ProtoBuf.Meta.RuntimeTypeModel.Default[typeof (Framework.GameCore.Data.GameEventBase)].AddSubType(5008,
                typeof (Games.Tdp.Data.Events.TimeSyncEvent));
        }
    }
}
