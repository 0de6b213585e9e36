/*
 * Registers the app's protobuf subtypes with the default runtime model. Objects written as
 * framework base types (user data, events, operation requests and responses) then serialize and
 * deserialize as their app-specific classes. Bind must run before any such message is handled.
 */
using App.Data;
using App.Data.Events;
using App.Data.Requests;
using App.Data.Responses;
using Framework.Photon;
using Framework.Photon.Data.Users;
using ProtoBuf.Meta;

namespace App
{
	public static class ProtobufBindings
	{
		private static bool _isBinded;

		public static void Bind()
		{
			// The flag makes repeated calls return early, so each subtype is added to the model
			// only once.
			if (_isBinded)
			{
				return;
			}
			_isBinded = true;

			//users
			RuntimeTypeModel.Default[typeof(AppUserData)].AddSubType(4001, typeof(TdpAppUserData));

			//events
			RuntimeTypeModel.Default[typeof(ProtoEvent)].AddSubType(4001, typeof(BattleRewardEvent));

			//requests
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(4001, typeof(SaveBattleDeckOpRequest));
			// Tags must be unique within one base type. Tag 4001 recurs across different bases
			// because each base keeps its own subtype numbers. The numbers are written to the
			// wire, so changing one breaks reading data written earlier.
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(4002, typeof(SaveBattleHeroesOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(4003, typeof(UpgradeCardOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(4004, typeof(UpgradeHeroOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(4005, typeof(RecoveryHeroOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(4006, typeof(AddRewardOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(4007, typeof(ChargeChestsOpRequest));
			RuntimeTypeModel.Default[typeof(ProtoOperationRequest)].AddSubType(4008, typeof(OpenChestOpRequest));

			//responses
			RuntimeTypeModel.Default[typeof(ProtoOperationResponse)].AddSubType(4001, typeof(AddRewardOpResponse));
			RuntimeTypeModel.Default[typeof(ProtoOperationResponse)].AddSubType(4002, typeof(OpenChestOpResponse));
		}
	}
}
