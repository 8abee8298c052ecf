/*
 * Holds the sending application's details inside message metadata.
 */
namespace ECMCommander.UI.WebView.Gen2.Communication
{
    public class AppInfo
    {
        public ApplicationObject Application { get; set; }
    }

}
