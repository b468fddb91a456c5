// Stand-in for the Google Analytics v4 Unity plugin (GoogleAnalyticsV4, global namespace): the
// static instance with LogEvent, LogItem, LogScreen and StopSession, as src calls them. Nothing is
// sent; every hit (a hit builder) is kept in GoogleAnalyticsV4.Hits.
using System.Collections.Generic;

public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

    /// <summary>Every hit logged, in order: EventHitBuilder, ItemHitBuilder or AppViewHitBuilder.</summary>
    public static readonly List<object> Hits = new List<object>();

    public void LogEvent(EventHitBuilder builder)
    {
        Hits.Add(builder);
    }

    public void LogItem(ItemHitBuilder builder)
    {
        Hits.Add(builder);
    }

    public void LogScreen(string title)
    {
        LogScreen(new AppViewHitBuilder().SetScreenName(title));
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        Hits.Add(builder);
    }

    public void StopSession()
    {
    }
}
