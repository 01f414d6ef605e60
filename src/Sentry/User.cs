using System;

namespace Sentry
{
    // Data stored for a user for logging on the Sentry server
    [Serializable]
    public class User
    {
        /// <summary>
        /// A field initializer, so the name is fetched each time a User is constructed.
        /// </summary>
        public string username = GalvoDexAppUtils.SetSentryUsername();
    }
}
