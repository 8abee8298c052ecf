/*
 * Hosts the web form in a modal dialog and loads it in stages. GetWindow builds the dialog around
 * a control that holds either a repository node or a trigger id. The first time the control
 * becomes visible it creates the browser core; InitWebView then builds the URL, shares the index
 * server session through a cookie, exposes a host object to page script and navigates. The page
 * answers through that host object: validity messages toggle OkEnabled, and a saved message writes
 * the data and closes the dialog with OK.
 */
using DevExpress.XtraEditors;
using ECMCommander.UI.WebView.Gen2.Communication;
using ECMCommander.UI.WebView.Gen2.HelperObjects;
using ECMCommander.UI.WebView.Gen2.WebView;
using ECMCommander.UI.WebView.Gen2.WFUrlBuilder;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json.Linq;
using Sysworx.Forms;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS.Objects;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace ECMCommander.UI.WebView.Gen2
{
    public class Gen2WebView : DevExpress.XtraEditors.XtraUserControl, IModalDialogControl
    {
        private ELORepositoryNode m_repNode = null;
        private Gen2FormHostObject m_hostObject = null;
        private WebView2 m_webView = null;
        /// <summary>
        /// Set once the CoreWebView2 has finished initializing. LoadCore uses it to choose between
        /// starting initialization and building the page.
        /// </summary>
        private bool m_isWebView2Loaded = false;
        private string m_triggerId = null;
        /// <summary>
        /// Set when LoadCore had to wait for initialization, so the completion handler knows to
        /// call LoadCore again.
        /// </summary>
        private bool m_loadPending = false;
        /// <summary>
        /// Guards OnVisibleChanged so that loading starts only the first time the control becomes
        /// visible.
        /// </summary>
        private bool m_isInitted = false;

        public Gen2WebView()
        {
            m_webView = WebView2Wrapper.NewWinForms().WinFormsControl;
            m_webView.Dock = DockStyle.Fill;
            this.Controls.Add(m_webView);
        }

        public event System.EventHandler OkEnabledChanged;

        protected void ExecuteScript()
        {
        }

        bool m_okEnabled = false;
        /// <summary>
        /// Every set raises OkEnabledChanged, even when the value is unchanged. Gen2FormHostObject
        /// sets this property from each ISVALID message.
        /// </summary>
        public bool OkEnabled
        {
            get => m_okEnabled;
            set
            {
                m_okEnabled = value;
                OkEnabledChanged?.Invoke(this, new System.EventArgs());
            }
        }

        private async void CoreWebView2_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
        {
        }

        /// <summary>
        /// Builds an 850 by 650 dialog around a new control. A repository node takes precedence
        /// over a trigger id, so when both are given only the node is used. An empty title falls
        /// back to the node's short name.
        /// </summary>
        public static ModalDialog GetWindow(ELORepositoryNode repNode = null, string triggerId = null, string title = null, string fileName = null)
        {
            if (string.IsNullOrEmpty(title))
            {
                if (repNode != null)
                {
                    title = repNode.ShortName;
                }
            }

            Gen2WebView ctl = new Gen2WebView();

            ModalDialog dlg = new ModalDialog();
            dlg.Width = 850;
            dlg.Height = 650;
            dlg.Text = title;
            dlg.MainControl = ctl;
            if (repNode != null)
            {
                ctl.SetRepositoryNode(repNode);
            }
            else if (!string.IsNullOrEmpty(triggerId))
            {
                ctl.SetTriggerId(triggerId);
            }

            return dlg;
        }

        /// <summary>
        /// A pending load is posted back with BeginInvoke so LoadCore runs on the UI thread. By
        /// then m_isWebView2Loaded is set, so LoadCore goes straight to InitWebView.
        /// </summary>
        private void M_webView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            m_isWebView2Loaded = true;
            if (m_loadPending)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    // update on UI thread
                    LoadCore();
                }));
                m_loadPending = false;
            }
        }

        /// <summary>
        /// Needs an initialized CoreWebView2. Derives the web app address from the index server URL
        /// and picks a new-entry form URL for a node or an activity URL for a trigger. Before
        /// navigating it wires up the page: the host object, the document scripts and a JSESSIONID
        /// cookie that carries the index server's HTTP session.
        /// </summary>
        protected void InitWebView()
        {
            try
            {
                ELOIXWrapper ixWrapper = m_repNode != null ? m_repNode.IXWrapper as ELOIXWrapper : null;
                if (ixWrapper == null)
                    ixWrapper = ECMCommander.Interfaces.AppEngine.IXWrapper; // Must be a new repnode. Assign to main connection

                IXURLBuilder ixUrlBuilder = new IXURLBuilder(ixWrapper.Config.IndexServerURL);
                string cookieDomain = ixUrlBuilder.GetIXWebHost();
                string cookiePath = ixUrlBuilder.GetIXWebAppUri();
                string webAppUrl = ixUrlBuilder.GetIXWebAppUrl();

                WFUrlBuilder.WFUrlBuilder urlBuilder = new WFUrlBuilder.WFUrlBuilder(webAppUrl);
                string webUrl = null;
                EloixClient.IndexServer.Sord sord = null;
                if (m_repNode != null)
                {
                    webUrl = urlBuilder.BuildUrl(m_repNode, ixWrapper);
                    sord = (EloixClient.IndexServer.Sord)m_repNode;
                }
                else
                {
                    webUrl = urlBuilder.BuildUrlTrigger(m_triggerId);
                }


                // Appends the current tick count so each load gets a different URL, for example
                // "...&lang=en-US&tic=123456". Both base URLs already carry a query string, so &
                // is the right separator.
                webUrl = webUrl + "&tic=" + Environment.TickCount.ToString();

                string sessionId = ixWrapper.Connection.getHttpSession();
                WebView2Wrapper w = new WebView2Wrapper(this.m_webView);
                // The host object gets the control, so ISVALID messages can switch OkEnabled. It
                // also gets the entry, so SAVED data can be written back; for triggers the entry
                // is null.
                m_hostObject = new Gen2FormHostObject(w, ixWrapper, this, sord);
                m_hostObject.OnSaved += M_hostObject_OnSaved;
                w.CoreWebView2.AddHostObjectToScript("external", m_hostObject);
                // These scripts run on every new document before its own scripts, so
                // window.external and window.javaclient both point at the host object when the
                // form starts.
                m_webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.external = chrome.webview.hostObjects.external;");
                m_webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.javaclient = chrome.webview.hostObjects.external;");
                m_webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(Gen2JavaScript.JS_START_HANDSHAKE);
                CoreWebView2Cookie sessionCookie = w.CoreWebView2.CookieManager.CreateCookie("JSESSIONID", sessionId, cookieDomain, cookiePath);
                sessionCookie.IsHttpOnly = true;
                sessionCookie.IsSecure = ixUrlBuilder.IsSecure();

                w.CoreWebView2.CookieManager.AddOrUpdateCookie(sessionCookie);
                m_webView.CoreWebView2.DOMContentLoaded += CoreWebView2_DOMContentLoaded;
                m_webView.CoreWebView2.Navigate(webUrl);
            }
            catch (Exception ex)
            {
                // Any failure here leaves the dialog showing an empty view; it is written to debug
                // output and shown to the user.
                Debug.Print("LoadNode error: " + ex.ToString());
                MessageBox.Show(this, ex.Message);
            }



        }

        /// <summary>
        /// The host object raises this after SAVED data has been written into the entry; the
        /// handler closes the hosting form with an OK result.
        /// </summary>
        private void M_hostObject_OnSaved(object sender, EventArgs e)
        {
            this.ParentForm.DialogResult = DialogResult.OK;
            this.ParentForm.Close();
        }

        /// <summary>
        /// The first call starts CoreWebView2 creation and defers the load. The completion handler
        /// then calls back here, and that second call goes to InitWebView.
        /// </summary>
        protected void LoadCore()
        {
            if (!m_isWebView2Loaded)
            {
                m_loadPending = true;
                m_webView.CoreWebView2InitializationCompleted += M_webView_CoreWebView2InitializationCompleted;
                m_webView.EnsureCoreWebView2Async(null, null);
            }
            else
            {
                InitWebView();
            }
        }


        /// <summary>
        /// Loading is posted rather than run inline, so it happens after the visibility change
        /// completes. m_isInitted stops later show and hide cycles from loading the page again.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (Visible)
            {
                if (!m_isInitted)
                {
                    m_isInitted = true;
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        this.LoadCore();
                    }));
                }
            }
        }

        #region Public Method

        /// <summary>
        /// This setter and SetRepositoryNode take effect only if called before the control is first
        /// shown, because InitWebView reads the values at that point.
        /// </summary>
        public void SetTriggerId(string triggerId)
        {
            m_triggerId = triggerId;
        }

        public void SetRepositoryNode(ELORepositoryNode repNode)
        {
            m_repNode = repNode;
        }

        /// <summary>
        /// On OK, runs the embedded Saved script in the page and returns false; any other result
        /// returns true. The dialog's OK close happens later, through M_hostObject_OnSaved, once
        /// the page reports SAVED.
        /// </summary>
        public bool OnDialogClose(ref DialogResult result)
        {
            if (result == DialogResult.OK)
            {
                m_hostObject.ExecuteScript("Saved");
                return false;
            }
            else
                return true;
        }

        #endregion
    }
}
