/*
 * Carries message metadata. AppInfo starts non-null, so callers can set AppInfo.Application
 * directly.
 */
using EloixClient.IndexServer;

namespace ECMCommander.UI.WebView.Gen2.Communication
{
    public class MetaObject
    {
        public AppInfo AppInfo { get; set; } = new AppInfo();
    }

}
