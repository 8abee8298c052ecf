/*
 * Derives the web application address, host, path and secure flag from the index server URL.
 * InitWebView uses these values to build the form URL and the session cookie.
 */
using System;

namespace ECMCommander.UI.WebView.Gen2.HelperObjects
{
    public class IXURLBuilder
    {
        string m_ixBaseUrl;
        public IXURLBuilder(string ixBaseUrl)
        {
            m_ixBaseUrl = ixBaseUrl;
        }

        public string GetIXWebAppUrl()
        {
            string result = null;
            if (!string.IsNullOrEmpty(m_ixBaseUrl))
            {
                result = m_ixBaseUrl;

                if (result.EndsWith("/ix"))
                {
                    result = result.Substring(0, result.Length - 3);
                }
            }

            return result;
        }
        /// <summary>
        /// For the example above this gives "/app", and GetIXWebHost gives "server". With a null
        /// web app URL the Uri constructor throws ArgumentNullException.
        /// </summary>
        public string GetIXWebAppUri()
        {
            return new Uri(GetIXWebAppUrl()).PathAndQuery;
        }

        public string GetIXWebHost()
        {
            return new Uri(GetIXWebAppUrl()).Host;
        }

        public bool IsSecure()
        {
            if (!string.IsNullOrEmpty(m_ixBaseUrl))
            {
                if (m_ixBaseUrl.StartsWith("https://"))
                    return true;
            }

            return false;
        }
    }
}
