using System;

namespace Sentry
{
    // One event for the Sentry server: the message, its level and tag, and who and what reported it.
    [Serializable]
    public class SentryEvent
    {
        public string message;
        /// <summary>
        /// "info", "warning" or "error".
        /// </summary>
        public string level = "info";
        public User user = new User();
        public SentryTags tags = new SentryTags();
        public SdkVersion sdk = new SdkVersion();

        public SentryEvent(string message)
        {
            this.message = message;
        }
    }

    // The tags sent with an event; status names the request that the event is about.
    [Serializable]
    public class SentryTags
    {
        public string status;
    }
}
