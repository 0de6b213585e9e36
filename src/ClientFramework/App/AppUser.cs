/*
 * Base player model: it keeps authentication and social data, a resource value collection and a
 * repository of item collections. The constructor subscribes to resource update events, and
 * Dispose unsubscribes before releasing the resources and disposing the repository. Subclasses
 * extend InitUserData and GetUserData to load and export their own data.
 */
namespace ClientFramework.App
{
    using Framework.Common;
    using Framework.Common.Collections;
    using Framework.Photon.Data.Users;

    public class AppUser
    {
        protected UserAuthData _authData;

        public bool isDisposed { get; private set; }

        public string userId
        {
            // Stays null until InitAuthData has supplied auth data.
            get { return this._authData != null ? this._authData.userId : null; }
        }

        public UserSocialData socialData { get; protected set; }

        public ValueCollection resources { get; protected set; }

        public Repository repository { get; protected set; }

        public AppUser()
        {
            this.repository = new Repository();
            this.resources = new ValueCollection();
            this.resources.eventMessenger.AddListener((int)EventType.AppUserUpdate, OnResourceChangedEvent);
        }

        public void InitAuthData(UserAuthData authData)
        {
            _authData = authData;
        }

        public void InitSocialData(UserSocialData socialData)
        {
            this.socialData = socialData;
        }

        public virtual void InitUserData(AppUserData userData)
        {
            var logMessage = string.Empty;
            // The log line lists each resource as " key=value"; when resources are null the
            // current values are left untouched.
            if (userData.resources != null)
            {
                foreach (var resource in userData.resources.Keys)
                {
                    logMessage += " " + resource + "=" + userData.resources[resource];
                }
            }
            UnityEngine.Debug.Log("InitUserData " + logMessage);

            if(userData.resources != null)
            {
                this.resources.SetValues(userData.resources);
            }
        }

        public virtual AppUserData GetUserData()
        {
            return new AppUserData()
            {
                id = this.userId,
                resources = this.resources.GetAllValues()
            };
        }

        public virtual UserAuthData GetAuthData()
        {
            // Requires InitAuthData to have run first, since _authData is null until then.
            return _authData.MakeClone();
        }

        private void OnResourceChangedEvent(IEvent @event)
        {
        }

        public virtual void Dispose()
        {
            if (this.isDisposed)
                return;

            // The flag is set before releasing anything, so a repeated call returns at the guard.
            this.isDisposed = true;

            this.resources.eventMessenger.RemoveListener((int)EventType.AppUserUpdate, OnResourceChangedEvent);
            this.resources = null;

            this.repository.Dispose();
            this.repository = null;
        }
    }
}
