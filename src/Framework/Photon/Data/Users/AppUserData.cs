using System.Collections.Generic;
using ProtoBuf;

namespace Framework.Photon.Data.Users
{
	/// <summary>
	/// The user's data kept by the DB server; games extend it (subtypes from 4001).
	/// </summary>
	[ProtoContract]
	public class AppUserData
	{
		[ProtoMember(1)] public string id;
		[ProtoMember(2)] public Dictionary<string, int> resources;

		public virtual AppUserData MakeClone()
		{
			var clone = new AppUserData();
			CopyParametersTo(clone);
			return clone;
		}

		protected virtual void CopyParametersTo(AppUserData target)
		{
			target.id = id;
			target.resources = resources != null ? new Dictionary<string, int>(resources) : null;
		}
	}
}
