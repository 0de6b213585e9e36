/// <summary>
/// Holds the string identifier used for the first-blood achievement.
/// </summary>
public static class GPGConstants {
	public const string achievement_first_blood = "YOUR_ACHIEVEMENT_ID";
}
