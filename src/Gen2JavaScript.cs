/*
 * Holds JavaScript text that the host runs in the web view to pass messages to the page's
 * PostMessageHandler.
 */
namespace ECMCommander.UI.WebView.Gen2
{
    public class Gen2JavaScript
    {
        /// <summary>
        /// Template for delivering one message: the caller must replace %s with a JSON value before
        /// running it. The script does nothing when the handler is absent and swallows any error
        /// the handler throws.
        /// </summary>
        public const string JS_SEND_MESSAGE = "try {" +
                                              "if (elo && elo.communication && elo.communication.PostMessageHandler){" +
                                              "elo.communication.PostMessageHandler.handleMessage({" +
                                              "data: %s" +
                                              "});" +
                                              "}" +
                                              "} catch (e){}";


        /// <summary>
        /// InitWebView registers this script for every new document. It waits for DOMContentLoaded
        /// so that the page's handler exists, then posts a handshake-frameparent message with
        /// referenceId DMS_DESKTOP as a JSON string. It logs to the console whether the handler was
        /// found or an error occurred.
        /// </summary>
        public const string JS_START_HANDSHAKE = "document.addEventListener('DOMContentLoaded', () => { " +
                                                      "console.log('Handshake payload'); " +
                                                      "try " +
                                                      "{" +
                                                      "var msg = {" +
                                                      "type: 'handshake-frameparent'," +
                                                      "referenceId: 'DMS_DESKTOP'" +
                                                      "};" +
                                                      "if (elo && elo.communication && elo.communication.PostMessageHandler){ " +
                                                      "console.log('Sending Message to ELO '); " +
                                                      "elo.communication.PostMessageHandler.handleMessage({data: JSON.stringify(msg)});" +
                                                      "} else { " +
                                                      "console.log('no ELO'); " +
                                                      "} " +
                                                      "} catch (e) { " +
                                                      "console.log('error handshaking: ' + e); " +
                                                      "} " +
                                                      "})";
    }
}
