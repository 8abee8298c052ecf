using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ECMCommander.UI.WebView.Gen2;
using ECMCommander.UI.WebView.Gen2.Communication;
using ECMCommander.UI.WebView.Gen2.WebView;
using EloixClient.IndexServer;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;
using Sysworx.Forms;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test opens the dialog as the host program does and plays the page's part through the
    /// browser stand-in and the host object registered as "external".
    /// </summary>
    public class DialogTests
    {
        /// <summary>
        /// An https URL with a port: the tests expect host ix.test, path /ix-Archive and a secure
        /// cookie from it.
        /// </summary>
        const string IxUrl = "https://ix.test:8443/ix-Archive/ix";

        /// <summary>
        /// The name is set so the dialog title and the INIT message's sord name can be checked.
        /// </summary>
        static ELORepositoryNode NewEntry(ELOIXWrapper ix)
        {
            Sord sord = ix.IndexServer.createDoc(null, "12", null, EditInfoC.mbSord).sord;
            sord.name = "Invoice";
            return new ELORepositoryNode(sord, SordC.mbLean, ix);
        }

        static CoreWebView2 Core(ModalDialog dlg) =>
            ((Microsoft.Web.WebView2.WinForms.WebView2)dlg.MainControl.Controls[0]).CoreWebView2;

        static Button Ok(ModalDialog dlg) => (Button)dlg.AcceptButton;

        /// <summary>
        /// Shows the dialog and pumps messages until the view has navigated.
        /// </summary>
        static ModalDialog Open(ModalDialog dlg)
        {
            // Show rather than ShowDialog keeps control in the test; DoEvents lets queued window
            // messages run between checks, and after 5000 ms the assert below fails.
            dlg.Show();
            Stopwatch watch = Stopwatch.StartNew();
            while (Core(dlg)?.Source == null && watch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.NotNull(Core(dlg)?.Source);
            return dlg;
        }

        /// <summary>
        /// The host object is called directly and synchronously, so any answer is already in
        /// ExecutedScripts when Send returns.
        /// </summary>
        static void Send(ModalDialog dlg, string json) =>
            ((Gen2FormHostObject)Core(dlg).HostObjects["external"]).onMessageReceived(json);

        [Fact]
        public void EntryDialogOpensCreateFormWithSessionCookie()
        {
            ELOIXWrapper ix = new ELOIXWrapper(IxUrl);
            using (ModalDialog dlg = Open(Gen2WebView.GetWindow(NewEntry(ix))))
            {
                CoreWebView2 core = Core(dlg);
                Assert.Equal("Invoice", dlg.Text);
                // The form URL carries the mask id, saveFromClient=true and a final tic value that
                // may be negative.
                Assert.StartsWith("https://ix.test:8443/ix-Archive/plugin/de.elo.ix.plugin.proxy/wf/apps/app/com.elo.forms.Form/?", core.Source);
                Assert.Matches("&maskId=12&saveFromClient=true&tic=-?[0-9]+$", core.Source);
                CoreWebView2Cookie cookie = Assert.Single(core.CookieManager.Cookies);
                // The session cookie takes its domain and path from the index server URL, and is
                // secure because the URL is https.
                Assert.Equal(("JSESSIONID", ix.Connection.getHttpSession(), "ix.test", "/ix-Archive", true, true),
                    (cookie.Name, cookie.Value, cookie.Domain, cookie.Path, cookie.IsHttpOnly, cookie.IsSecure));
                Assert.IsType<Gen2FormHostObject>(core.HostObjects["external"]);
                Assert.Contains(Gen2JavaScript.JS_START_HANDSHAKE, core.DocumentCreatedScripts);
                // OK stays disabled until the page reports itself valid.
                Assert.False(Ok(dlg).Enabled);
            }
        }

        [Fact]
        public void TriggerDialogOpensFlowsActivity()
        {
            // The trigger dialog gets no entry, so its connection is this one; its plain http URL
            // makes the cookie not secure.
            ECMCommander.Interfaces.AppEngine.IXWrapper = new ELOIXWrapper("http://localhost:8080/ix-Archive/ix");
            using (ModalDialog dlg = Open(Gen2WebView.GetWindow(triggerId: "T7")))
            {
                // Everything from &tic= on is cut off before comparing, since that value varies.
                Assert.Equal("http://localhost:8080/ix-Archive/plugin/de.elo.ix.plugin.proxy/wf/apps/app/com.elo.flows.ActivityUi/?ticket=de.elo.ix.client.ticket_from_cookie&trigger=T7&lang=en-US",
                    Core(dlg).Source.Substring(0, Core(dlg).Source.IndexOf("&tic=")));
                Assert.False(Core(dlg).CookieManager.Cookies.Single().IsSecure);
            }
        }

        [Fact]
        public void IsValidSwitchesOk()
        {
            using (ModalDialog dlg = Open(Gen2WebView.GetWindow(NewEntry(new ELOIXWrapper(IxUrl)))))
            {
                Send(dlg, "{\"msg\":{\"type\":\"MESSAGE\",\"name\":\"ISVALID\",\"data\":{\"value\":true}}}");
                Assert.True(Ok(dlg).Enabled);
                // A data object without value disables OK again, so a missing value counts as not
                // valid.
                Send(dlg, "{\"msg\":{\"type\":\"MESSAGE\",\"name\":\"ISVALID\",\"data\":{}}}");
                Assert.False(Ok(dlg).Enabled);
            }
        }

        [Fact]
        public void NewEntryIsAnsweredWithInit()
        {
            ELORepositoryNode entry = NewEntry(new ELOIXWrapper(IxUrl));
            // A prefilled field, expected in INIT under the key aspects.G1.amount.
            entry.SetMetaData("G1.amount", "42", null, null, true);
            using (ModalDialog dlg = Open(Gen2WebView.GetWindow(entry)))
            {
                // This message has no type, only a name, and is still answered.
                Send(dlg, "{\"msg\":{\"name\":\"newEntry\"}}");
                string script = Core(dlg).ExecutedScripts.Single();
                const string prefix = "window.elo.communication.PostMessageHandler.handleMessage({data: ";
                Assert.StartsWith(prefix, script);
                // The JSON is what lies between the prefix and the last two characters that close
                // the call.
                JObject sent = JObject.Parse(script.Substring(prefix.Length, script.Length - prefix.Length - 2));
                Assert.Equal("DMS_DESKTOP", (string)sent["referenceId"]);
                Assert.Equal("INIT", (string)sent["msg"]["name"]);
                Assert.Equal(ApplicationObject.GetJavaClientInfo().Name, (string)sent["msg"]["meta"]["appInfo"]["application"]["name"]);
                Assert.Equal("Invoice", (string)sent["msg"]["data"]["sord"]["name"]);
                Assert.Equal("42", (string)sent["msg"]["data"]["value"]["aspects.G1.amount"]);
            }

            // A trigger dialog has no entry: newEntry creates one.
            ECMCommander.Interfaces.AppEngine.IXWrapper = new ELOIXWrapper(IxUrl);
            using (ModalDialog dlg = Open(Gen2WebView.GetWindow(triggerId: "T7")))
            {
                Send(dlg, "{\"msg\":{\"name\":\"newEntry\"}}");
                Assert.Contains("\"name\": \"INIT\"", Core(dlg).ExecutedScripts.Single());
            }
        }

        [Fact]
        public void SavedWritesFormDataAndClosesWithOk()
        {
            ELORepositoryNode entry = NewEntry(new ELOIXWrapper(IxUrl));
            ModalDialog dlg = Open(Gen2WebView.GetWindow(entry));
            // name sets the entry name; a plain string and a {value} object both give text; an
            // array gives one aspect line per element, in order; the key other gets no aspect.
            Send(dlg, "{\"msg\":{\"type\":\"MESSAGE\",\"name\":\"SAVED\",\"data\":{\"value\":{\"formData\":{" +
                "\"name\":\"Invoice 7\",\"aspects.G1.plain\":\"a\",\"aspects.G1.wrapped\":{\"value\":\"b\"}," +
                "\"aspects.G2\":[{\"aspects.G2.pos\":\"x\"},{\"aspects.G2.pos\":\"y\"}],\"other\":\"z\"}}}}}");

            Sord sord = (Sord)entry;
            Assert.Equal("Invoice 7", sord.name);
            Assert.Equal("a", sord.aspects["G1"][0]["plain"].stringValue);
            Assert.Equal("b", sord.aspects["G1"][0]["wrapped"].stringValue);
            Assert.Equal(new[] { "x", "y" }, sord.aspects["G2"].Select(line => line["pos"].stringValue));
            Assert.Equal(new[] { "G1", "G2" }, sord.aspects.Keys);
            // SAVED alone closes the dialog with OK, without the button being pressed.
            Assert.Equal(DialogResult.OK, dlg.DialogResult);
            Assert.False(dlg.Visible);
        }

        [Fact]
        public void OkAsksThePageToSave()
        {
            using (ModalDialog dlg = Open(Gen2WebView.GetWindow(NewEntry(new ELOIXWrapper(IxUrl)))))
            {
                Send(dlg, "{\"msg\":{\"type\":\"MESSAGE\",\"name\":\"ISVALID\",\"data\":{\"value\":true}}}");
                // With the page valid, OK does not close the dialog but runs the embedded
                // JSFormSaved script, which asks the page for SAVED.
                Ok(dlg).PerformClick();
                string script = Core(dlg).ExecutedScripts.Single();
                using (var stream = typeof(Gen2WebView).Assembly.GetManifestResourceStream("ECMCommander.UI.WebView.Gen2.WebView.JavaScript.JSFormSaved.js"))
                    Assert.Equal(new System.IO.StreamReader(stream).ReadToEnd(), script);
                Assert.Contains("name: 'SAVED'", script);
                Assert.True(dlg.Visible);
            }
        }

        [Fact]
        public void CancelClosesAtOnce()
        {
            // Cancel needs no answer from the page and closes with Cancel at once.
            ModalDialog dlg = Open(Gen2WebView.GetWindow(NewEntry(new ELOIXWrapper(IxUrl))));
            ((Button)dlg.CancelButton).PerformClick();
            Assert.Equal(DialogResult.Cancel, dlg.DialogResult);
            Assert.False(dlg.Visible);
        }
    }
}
