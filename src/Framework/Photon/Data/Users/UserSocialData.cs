namespace Framework.Photon.Data.Users
{
	/// <summary>
	/// The user's profile from the social platform.
	/// </summary>
	public class UserSocialData
	{
		public string userId;
		public string firstName;
		public string lastName;
		public string nickName;
		public string photoUrl;

		/// <summary>
		/// The nick name if there is one, otherwise the first and last names.
		/// </summary>
		public string screenName
		{
			get { return !string.IsNullOrEmpty(nickName) ? nickName : (firstName + " " + lastName).Trim(); }
		}

		public UserSocialData MakeClone()
		{
			return (UserSocialData)MemberwiseClone();
		}

		public override string ToString()
		{
			return string.Format("[UserSocialData userId={0}, firstName={1}, lastName={2}, nickName={3}, photoUrl={4}]", userId, firstName, lastName, nickName, photoUrl);
		}
	}
}
