/*
 * Command-line driver that opens the host program's web dialog for a new entry of a mask or for a
 * trigger id, then plays the page's part from standard input. Main parses the arguments, connects,
 * builds the dialog and shows it modally. A background thread queues input lines, and a UI timer,
 * once the view has navigated, prints the URL and cookies, then applies each line as a cancel, an
 * OK press or a message to the host object. After each line it prints the new scripts and whether
 * OK is enabled. When the dialog closes it prints the result and, for a mask, the entry's name and
 * aspect values.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ECMCommander.UI.WebView.Gen2;
using ECMCommander.UI.WebView.Gen2.WebView;
using EloixClient.IndexServer;
using Microsoft.Web.WebView2.Core;
using Sysworx.Forms;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Example
{
    /// <summary>
    /// Does the host program's part: signs in, opens the dialog for a new entry of a mask or for a
    /// trigger id, and plays the page from standard input, one line at a time.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // Each flag takes the next argument as its value; any other argument replaces the URL,
            // so the last such argument wins.
            string url = "http://localhost:8080/ix-Archive/ix", mask = null, trigger = null, title = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--mask" && i + 1 < args.Length) mask = args[++i];
                else if (args[i] == "--trigger" && i + 1 < args.Length) trigger = args[++i];
                else if (args[i] == "--title" && i + 1 < args.Length) title = args[++i];
                else url = args[i];
            }
            // Exactly one of --mask and --trigger must be given; none or both ends with exit code
            // 2.
            if ((mask == null) == (trigger == null))
            {
                Console.Error.WriteLine("usage: Example.exe [index server URL] (--mask ID | --trigger ID) [--title TITLE]");
                return 2;
            }

            ELOIXWrapper ixWrapper = new ELOIXWrapper(url);
            // The host engine's connection is set before the dialog is built, as the tests also do
            // before opening a trigger dialog, which is handed no entry.
            ECMCommander.Interfaces.AppEngine.IXWrapper = ixWrapper;
            ELORepositoryNode repNode = null;
            if (mask != null)
            {
                // For a mask the new entry's Sord is wrapped in a node, and the same Sord is read
                // back through the node after the dialog closes, so values the page saved show up
                // there.
                EditInfo editInfo = ixWrapper.IndexServer.createDoc(null, mask, null, EditInfoC.mbSord);
                repNode = new ELORepositoryNode(editInfo.sord, SordC.mbLean, ixWrapper);
            }

            // repNode stays null for a trigger, and title may be null.
            ModalDialog dlg = Gen2WebView.GetWindow(repNode, trigger, title);
            // The web view is taken as the first child of the dialog's main control; any other
            // layout makes this cast throw.
            var webView = (Microsoft.Web.WebView2.WinForms.WebView2)dlg.MainControl.Controls[0];
            Button okButton = (Button)dlg.AcceptButton;

            // Lines are read on their own thread and handled on the UI thread by a timer; null marks
            // the end of input.
            var lines = new BlockingCollection<string>();
            // The reader is background so a ReadLine still blocked when Main returns does not keep
            // the process alive.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                // The null sentinel is handled like CANCEL, so end of input closes the dialog.
                lines.Add(null);
            }) { IsBackground = true };

            // Timer state: navigated makes the URL and cookie print and the reader start happen
            // once, since a second Thread.Start would throw; scriptsSeen counts the scripts
            // already printed.
            bool navigated = false;
            int scriptsSeen = 0;
            // A WinForms timer ticks on the UI thread, so the buttons and the host object are
            // touched on the thread that owns them.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                CoreWebView2 core = webView.CoreWebView2;
                // The core is null until initialized and Source is null until navigation; the tick
                // returns and tries again 50 ms later.
                if (core?.Source == null)
                    return;
                if (!navigated)
                {
                    navigated = true;
                    Console.WriteLine("navigated: " + core.Source);
                    foreach (CoreWebView2Cookie cookie in core.CookieManager.Cookies)
                        Console.WriteLine($"cookie: {cookie.Name}={cookie.Value}; domain={cookie.Domain}; path={cookie.Path}; secure={cookie.IsSecure}; httponly={cookie.IsHttpOnly}");
                    // Reading starts only now, so the navigation and cookie lines are always
                    // printed before any input is handled.
                    reader.Start();
                }
                // All queued lines are drained in one tick, but the loop stops once the dialog is
                // hidden, leaving later lines unread.
                while (dlg.Visible && lines.TryTake(out string line))
                {
                    try
                    {
                        // Buttons are clicked rather than the form closed, so OK and Cancel go
                        // through the dialog's own close handling; any other text goes to the
                        // "external" host object as a page message.
                        if (line == null || line == "CANCEL")
                            ((Button)dlg.CancelButton).PerformClick();
                        else if (line == "OK")
                            okButton.PerformClick();
                        else
                            ((Gen2FormHostObject)core.HostObjects["external"]).onMessageReceived(line);
                    }
                    catch (Exception ex)
                    {
                        // A failing message is reported and the loop goes on, so one bad line does
                        // not end the run.
                        Console.WriteLine("page script error: " + ex.Message);
                    }
                    // Only scripts added by this line are printed: with 2 seen and 3 now, the
                    // third is printed and scriptsSeen becomes 3.
                    foreach (string script in core.ExecutedScripts.Skip(scriptsSeen))
                        Console.WriteLine("script: " + script);
                    scriptsSeen = core.ExecutedScripts.Count;
                    Console.WriteLine("OK enabled: " + okButton.Enabled);
                }
            };
            // Ticks start once the form is shown and run inside ShowDialog's modal loop.
            dlg.Shown += (s, e) => timer.Start();

            DialogResult result = dlg.ShowDialog();
            timer.Stop();
            Console.WriteLine("dialog result: " + result);
            if (repNode != null)
            {
                // The explicit conversion gives the node's Sord; each aspect prints every field of
                // every line, numbered from 0.
                Sord sord = (Sord)repNode;
                Console.WriteLine("entry name: " + sord.name);
                foreach (var aspect in sord.aspects)
                    for (int line = 0; line < aspect.Value.Count; line++)
                        foreach (var field in aspect.Value[line])
                            Console.WriteLine($"aspect {aspect.Key} line {line}: {field.Key} = {field.Value.stringValue}");
            }
            // The dialog result does not change the exit code; only a usage error returns 2.
            return 0;
        }
    }
}
