/*
 * A user control that only hosts a docked WinForms WebView2 created through WebView2Wrapper. It
 * neither initializes the browser core nor navigates anywhere.
 */
using DevExpress.XtraEditors;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.Windows.Forms;

namespace ECMCommander.UI.WebView.Gen2
{
    public class Gen2WebViewWinControl : DevExpress.XtraEditors.XtraUserControl
    {
        WebView2 m_webView = null;
        public Gen2WebViewWinControl()
        {
            m_webView = WebView2Wrapper.NewWinForms().WinFormsControl;
            m_webView.Dock = DockStyle.Fill;
            this.Controls.Add(m_webView);
        }
    }
}
