using ProtoBuf;

namespace Framework.GameCore.Data
{
	/// <summary>
	/// A cell of the board. Two points are equal when x and z are; == and != compare the same way
	/// and accept null on either side.
	/// </summary>
	[ProtoContract]
	public class CellPoint
	{
		[ProtoMember(1)] public int x;
		[ProtoMember(2)] public int z;

		public CellPoint() { }

		public CellPoint(int x, int z)
		{
			this.x = x;
			this.z = z;
		}

		public CellPoint MakeClone()
		{
			return new CellPoint(x, z);
		}

		public override bool Equals(object obj)
		{
			var other = obj as CellPoint;
			return other != null && other.x == x && other.z == z;
		}

		public override int GetHashCode()
		{
			return x * 7919 + z;
		}

		public static bool operator ==(CellPoint a, CellPoint b)
		{
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}

		public static bool operator !=(CellPoint a, CellPoint b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			return string.Format("({0},{1})", x, z);
		}
	}
}
