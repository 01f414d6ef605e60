using LitJson;

namespace Sentry
{
    public static class SentrySdk
    {
        /// <summary>
        /// The project sets no address (DSN) of a Sentry server, so the event is not sent anywhere:
        /// it is written to the log as the JSON that would be sent.
        /// </summary>
        public static void CaptureEvent(SentryEvent sentryEvent)
        {
            UnityEngine.Debug.Log("Sentry event: " + JsonMapper.ToJson(sentryEvent));
        }
    }
}
