/*
 * Builds the web form URLs that Gen2WebView loads, starting from the web application address. One
 * URL creates an entry with a given mask; the other opens an activity started by a trigger.
 */
using Sysworx.Runtime.Wrappers.ELOIndexServerBS;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.UI.WebView.Gen2.WFUrlBuilder
{
    public class WFUrlBuilder
    {
        string m_webAppUrl;
        public WFUrlBuilder(string webAppUrl)
        {
            m_webAppUrl = webAppUrl;
        }


        /// <summary>
        /// The ticket parameter is a fixed literal rather than a session ticket; the session
        /// reaches the server through the JSESSIONID cookie that InitWebView sets. Of the node's
        /// data, only its mask id goes into the URL.
        /// </summary>
        public string BuildUrl(ELORepositoryNode repNode, ELOIXWrapper ixWrapper)
        {
            int maskId = repNode.MaskID;
            string ticketId = "de.elo.ix.client.ticket_from_cookie";


            string fullUrl = $"{m_webAppUrl}/plugin/de.elo.ix.plugin.proxy/wf/apps/app/com.elo.forms.Form/?ticket={ticketId}&lang=en-US&timezone=Europe%2FWarsaw&form=create&parentId=0&saveByClient=true&maskId={maskId}&saveFromClient=true";


            return fullUrl;
        }

        public string BuildUrlTrigger(string triggerId, string ticketId = null)
        {
            if (string.IsNullOrEmpty(ticketId))
                ticketId = "de.elo.ix.client.ticket_from_cookie";

            string fullUrl = m_webAppUrl + "/plugin/de.elo.ix.plugin.proxy/wf/apps/app/";

            bool isApp = true;
            string lang = "en-US";
            if (isApp)
                fullUrl += "com.elo.flows.ActivityUi";
            else
                fullUrl += "com.elo.forms.Form";

            fullUrl = fullUrl + "/?ticket=" + ticketId;

            if (!string.IsNullOrEmpty(triggerId))
            {
                fullUrl = fullUrl + "&trigger=" + triggerId;
            }
            fullUrl = fullUrl + "&lang=" + lang;


            return fullUrl;
        }
    }
}
