using Framework.GameCore.Data;
using ProtoBuf;

namespace Games.Tdp.Core
{
	/// <summary>
	/// A rectangle of cells: pos is its lowest corner cell, size its extent in x and z.
	/// </summary>
	[ProtoContract]
	public class CellRect
	{
		[ProtoMember(1)] public CellPoint pos;
		[ProtoMember(2)] public CellPoint size;

		public bool IsInRect(CellPoint p)
		{
			return p.x >= pos.x && p.x < pos.x + size.x && p.z >= pos.z && p.z < pos.z + size.z;
		}

		public CellRect MakeClone()
		{
			return new CellRect { pos = pos.MakeClone(), size = size.MakeClone() };
		}
	}
}
