namespace ClientFramework.Social
{
    using System;
    using Framework.Photon.Data.Users;

    /// <summary>
    /// The social platform the user signs in with: connect, read the user's profile, and give the
    /// data the DB login needs.
    /// </summary>
    public abstract class SocialModelBase : PumpBehaviour
    {
        public abstract void Connect(Action onConnectionComplete = null, Action onFail = null);

        public abstract void RequestAppUserData(Action<UserSocialData> onComplete, Action onFail = null);

        public abstract UserLoginData GetUserLoginData();
    }
}
