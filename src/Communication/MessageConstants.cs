/*
 * Key prefix that Message.PutSord adds to aspect fields and that ProcessDataObjects strips from
 * them.
 */
namespace ECMCommander.UI.WebView.Gen2.Communication
{
    public class MessageConstants
    {
        public const string PREFIX_ASPECTS = "aspects.";
    }
}
