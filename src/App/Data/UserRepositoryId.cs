/*
 * String keys naming the user's hero and card repositories.
 */
namespace App.Data
{
	public static class UserRepositoryId
	{
		public const string Heroes = "Heroes";
		public const string Cards = "Cards";
	}
}
