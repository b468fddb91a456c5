// Stand-in for CALVETIAHandler, the iOS help-desk plug-in bridge. The product is the Android
// build, so no help desk opens; each request is kept in Requests.
using System.Collections.Generic;

public static class CALVETIAHandler
{
    public sealed class HelpDeskRequest
    {
        public string Domain, ApiKey, ObjectName;
    }

    public static readonly List<HelpDeskRequest> Requests = new List<HelpDeskRequest>();

    public static void callHelpDeskIOS(string domain, string apiKey, string objectName)
    {
        Requests.Add(new HelpDeskRequest { Domain = domain, ApiKey = apiKey, ObjectName = objectName });
    }
}
