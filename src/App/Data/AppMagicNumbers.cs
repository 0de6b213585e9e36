namespace App.Data
{
	public class AppMagicNumbers
	{
		public const int maxChests = 5;
		/// <summary>
		/// One hour per chest recharge; with 5 chests, charging all of them takes 18000 seconds.
		/// </summary>
		public const int chestRechargeTime = 3600; //in seconds
	}
}
