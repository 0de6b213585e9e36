namespace Games.Tdp.Data
{
	/// <summary>
	/// The keys of an entity's components; each entity holds at most one component of a type.
	/// </summary>
	public static class ComponentType
	{
		public const byte Body = 1;
		public const byte Movement = 2;
		public const byte Health = 3;
		public const byte Attack = 4;
		public const byte CustomAction = 5;
	}
}
