using Framework.GameCore.Data;
using Framework.GameCore.Data.Events;
using ProtoBuf.Meta;

namespace Framework.Photon
{
	/// <summary>
	/// Registers the framework's own subtypes with protobuf-net's default model. It runs before the
	/// game's and the app's bindings, whose tags start at 4001 and 5001; the framework uses 100-199.
	/// </summary>
	public static class ProtobufBindings
	{
		static bool _isBinded = false;

		public static void Bind()
		{
			if (_isBinded)
				return;
			_isBinded = true;

			RuntimeTypeModel.Default[typeof(ProtoEvent)].AddSubType(100, typeof(GameEventBase));
			RuntimeTypeModel.Default[typeof(GameEventBase)].AddSubType(100, typeof(BattleStartedGameEvent));
			RuntimeTypeModel.Default[typeof(GameEventBase)].AddSubType(101, typeof(BattleFinishedGameEvent));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(100, typeof(GameCommandBase));
		}
	}
}
