/*
 * Wraps either a WinForms or a WPF WebView2 so callers can reach the CoreWebView2 without caring
 * which one is used; each constructor sets one of the two fields. Gen2WebView uses only the
 * WinForms side. It creates its control through NewWinForms and later wraps that same control
 * again to hand it to the host object.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.Threading.Tasks;

namespace ECMCommander.UI.WebView.Gen2
{
    public class WebView2Wrapper
    {
        private Microsoft.Web.WebView2.WinForms.WebView2 m_webView2Forms = null;
        private Microsoft.Web.WebView2.Wpf.WebView2 m_webView2Wpf = null;

        public WebView2Wrapper(Microsoft.Web.WebView2.WinForms.WebView2 wf)
        {
            m_webView2Forms = wf;
        }

        public WebView2Wrapper(Microsoft.Web.WebView2.Wpf.WebView2 wv)
        {
            m_webView2Wpf = wv;
        }

        /// <summary>
        /// Starts core initialization without waiting for it to finish. The WinForms control is
        /// checked first.
        /// </summary>
        public void EnsureWebView()
        {
            if (m_webView2Forms != null)
                m_webView2Forms.EnsureCoreWebView2Async().ConfigureAwait(false);
            else if (m_webView2Wpf != null)
                m_webView2Wpf.EnsureCoreWebView2Async().ConfigureAwait(false);
        }

        public static WebView2Wrapper NewWinForms()
        {
            return new WebView2Wrapper(new WebView2());
        }

        public static WebView2Wrapper NewWPF()
        {
            return new WebView2Wrapper(new Microsoft.Web.WebView2.Wpf.WebView2());
        }

        /// <summary>
        /// Returns null when no control is wrapped. The underlying CoreWebView2 is itself null
        /// until initialization completes, so callers must wait for that before using it.
        /// </summary>
        public CoreWebView2 CoreWebView2
        {
            get
            {
                if (m_webView2Forms != null)
                    return m_webView2Forms.CoreWebView2;
                else if (m_webView2Wpf != null)
                    return m_webView2Wpf.CoreWebView2;
                else return null;
            }
        }

        public Microsoft.Web.WebView2.WinForms.WebView2 WinFormsControl
        {
            get
            {
                return m_webView2Forms;
            }
        }

        public Microsoft.Web.WebView2.Wpf.WebView2 WPFControl
        {
            get
            {
                return m_webView2Wpf;
            }
        }
    }
}
