// Stand-in for CALVETIAHandler, the iOS help-desk plug-in bridge. The product is the Android
// build, so no help desk opens.
public static class CALVETIAHandler
{
    public static void callHelpDeskIOS(string domain, string apiKey, string objectName)
    {
    }
}
