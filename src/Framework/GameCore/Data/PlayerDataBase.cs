using ProtoBuf;

namespace Framework.GameCore.Data
{
	/// <summary>
	/// A player inside a battle: the battle's player id and the user behind it.
	/// </summary>
	[ProtoContract]
	public class PlayerDataBase
	{
		[ProtoMember(1)] public int id;
		[ProtoMember(2)] public string userId;
		[ProtoMember(3)] public string userName;

		public virtual PlayerDataBase MakeClone()
		{
			var clone = new PlayerDataBase();
			CopyParametersTo(clone);
			return clone;
		}

		protected virtual void CopyParametersTo(PlayerDataBase target)
		{
			target.id = id;
			target.userId = userId;
			target.userName = userName;
		}
	}
}
