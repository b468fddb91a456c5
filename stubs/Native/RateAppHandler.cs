// Stand-in for RateAppHandler, the plug-in that decides whether the "rate the app" panel is due.
// The rule is a plain setting: RateAppDue (false unless a test or the console sets it).
public static class RateAppHandler
{
    public static bool RateAppDue;

    public static bool checkValidation()
    {
        return RateAppDue;
    }
}
