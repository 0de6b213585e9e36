namespace App.Data
{
	public class AppMagicNumbers
	{
		public const int maxChests = 5;
		/// <summary>
		/// One hour per chest recharge; a recharge refills all the chests at once.
		/// </summary>
		public const int chestRechargeTime = 3600; //in seconds
	}
}
