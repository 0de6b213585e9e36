/*
 * Registers each framework message subtype under its base type in protobuf-net's default model. A
 * value written as a base type then carries a tag naming its concrete class, and it is read back
 * as that class. Bind must run before any of these subtypes are serialized or deserialized, or
 * their tags are unknown to the model. Tags are unique only within one base type, which is why 100
 * and 101 repeat across ProtoEvent, GameEventBase and ProtoOperationRequest.
 */
using Framework.GameCore.Data;
using Framework.GameCore.Data.Events;
using Framework.Photon.Data.Users;
using Framework.Photon.Events.Lobby;
using Framework.Photon.Requests;
using Framework.Photon.Requests.DB;
using Framework.Photon.Requests.Lobby;
using Framework.Photon.Responses;
using Framework.Photon.Responses.DB;
using Framework.Photon.Responses.Lobby;
using ProtoBuf.Meta;

namespace Framework.Photon
{
	/// <summary>
	/// Registers the framework's own subtypes with protobuf-net's default model. It runs before the
	/// app's and the game's bindings, whose tags start at 4001 and 5001; the framework uses 100-199.
	/// </summary>
	public static class ProtobufBindings
	{
		/// <summary>
		/// Set on the first Bind, so later calls return without registering anything again.
		/// </summary>
		static bool _isBinded = false;

		public static void Bind()
		{
			if (_isBinded)
				return;
			_isBinded = true;

			RuntimeTypeModel.Default[typeof(ProtoEvent)].AddSubType(100, typeof(GameEventBase));
			RuntimeTypeModel.Default[typeof(ProtoEvent)].AddSubType(101, typeof(BattlesInfoChangedEvent));
			// GameEventBase's own subtypes nest under its tag 100, so a BattleStartedGameEvent is
			// written as ProtoEvent, then GameEventBase, then BattleStartedGameEvent.
			RuntimeTypeModel.Default[typeof(GameEventBase)].AddSubType(100, typeof(BattleStartedGameEvent));
			RuntimeTypeModel.Default[typeof(GameEventBase)].AddSubType(101, typeof(BattleFinishedGameEvent));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(100, typeof(GameCommandBase));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(101, typeof(JoinRoomOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(102, typeof(LeaveRoomOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(103, typeof(LoginOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(104, typeof(GetUserDataOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(105, typeof(GetCurrentBattlesOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(106, typeof(CreateBattleOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(107, typeof(FindBattleOpRequest));
			// Response tags start at 101 and each equals its request's tag; GameCommandBase (100)
			// and FindBattleOpRequest (107) have no response here.
			RuntimeTypeModel.Default[typeof(ProtoOperationResponse)].AddSubType(101, typeof(JoinRoomOpResponse));
			RuntimeTypeModel.Default[typeof(ProtoOperationResponse)].AddSubType(102, typeof(LeaveRoomOpResponse));
			RuntimeTypeModel.Default[typeof(ProtoOperationResponse)].AddSubType(103, typeof(LoginOpResponse));
			RuntimeTypeModel.Default[typeof(ProtoOperationResponse)].AddSubType(104, typeof(GetUserDataOpResponse));
			RuntimeTypeModel.Default[typeof(ProtoOperationResponse)].AddSubType(105, typeof(GetCurrentBattlesOpResponse));
			RuntimeTypeModel.Default[typeof(ProtoOperationResponse)].AddSubType(106, typeof(CreateBattleOpResponse));
			// Login data is its own base type, so FBUserLoginData can reuse tag 100.
			RuntimeTypeModel.Default[typeof(UserLoginData)].AddSubType(100, typeof(FBUserLoginData));
		}
	}
}
