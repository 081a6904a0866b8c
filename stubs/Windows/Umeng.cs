// Stand-in for the Umeng analytics SDK: analytics is an outside service, so nothing is recorded.
namespace UmengSDK
{
    public static class UmengAnalytics
    {
        public static void TrackPageStart(string pageName)
        {
        }

        public static void TrackPageEnd(string pageName)
        {
        }
    }
}
