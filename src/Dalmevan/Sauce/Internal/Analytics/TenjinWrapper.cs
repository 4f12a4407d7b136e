/*
 * Sends a named custom event to Tenjin under the configured API key.
 */
namespace Dalmevan.Sauce.Internal.Analytics
{
    public static class TenjinWrapper
    {
        public static void TrackTenjinCustomEvent(string eventName)
        {
            Tenjin.getInstance(DalmevanSettings.TenjinApiKey).SendEvent(eventName);
        }
    }
}
