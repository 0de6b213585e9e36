namespace Games.Tdp.Data
{
	/// <summary>
	/// The type of a map cell, stored in the map files as a number. Only Ground can be walked on
	/// and built on.
	/// </summary>
	public enum CellType
	{
		Ground,
		Void,
		Friendly,
		Enemy,
		Neutral,
	}
}
