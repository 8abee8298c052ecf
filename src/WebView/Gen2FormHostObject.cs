/*
 * Serves as the object that page script calls into, linking form messages to the repository entry.
 * onMessageReceived answers a newEntry request by creating the entry if needed and sending it back
 * as an INIT message. It turns ISVALID into the dialog's OK state, and on SAVED it writes the form
 * data into the entry through ProcessDataObjects before raising OnSaved. ExecuteScript runs
 * embedded scripts in the page, which Gen2WebView does when OK is pressed.
 */
using EloixClient.IndexServer;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Sysworx.Forms;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.UI.WebView.Gen2.Communication;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace ECMCommander.UI.WebView.Gen2.WebView
{
    /// <summary>
    /// COM visibility with a dual class interface lets WebView2 expose the public methods to page
    /// script as chrome.webview.hostObjects.external. InitWebView maps that object to
    /// window.external and window.javaclient.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class Gen2FormHostObject
    {

        WebView2Wrapper m_webView = null;
        ELOIXWrapper m_ixWrapper = null;

        Gen2WebView m_ctl = null;
        /// <summary>
        /// The entry being edited. It is null for trigger pages until a newEntry request creates
        /// one.
        /// </summary>
        EloixClient.IndexServer.Sord m_sord = null;

        /// <summary>
        /// Raised after SAVED form data has been applied; Gen2WebView closes its dialog in
        /// response.
        /// </summary>
        public event EventHandler OnSaved;
        public Gen2FormHostObject(WebView2Wrapper webView, ELOIXWrapper ixWrapper, Gen2WebView ctl, EloixClient.IndexServer.Sord sord = null)
        {
            m_webView = webView;
            m_ixWrapper = ixWrapper;
            m_ctl = ctl;
            m_sord = sord;
        }

        /// <summary>
        /// Loads the embedded resource "&lt;namespace&gt;.JavaScript.JSForm&lt;name&gt;.js" from
        /// this assembly, so "Saved" reads …JavaScript.JSFormSaved.js. The script runs without
        /// waiting for its result. If no resource has that name, the script stays null.
        /// </summary>
        public void ExecuteScript(string name)
        {
            string scriptToExecute = null;

            if (string.IsNullOrEmpty(scriptToExecute))
            {
                using (Stream stream = this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".JavaScript.JSForm" + name + ".js"))
                {

                    if (stream != null)
                    {
                        using (var reader = new System.IO.StreamReader(stream))
                        {
                            scriptToExecute = reader.ReadToEnd();
                        }
                    }
                }
            }
            m_webView.CoreWebView2.ExecuteScriptAsync(scriptToExecute);
        }

        /// <summary>
        /// Writes form fields back into the node, removing the "aspects." prefix that
        /// Message.PutSord added. For example, {"aspects.g1.AMOUNT": {"value": 5}} sets "g1.AMOUNT"
        /// to 5. An array recurses into each object element with its position as lineIndex, so
        /// fields in the second row get lineIndex 1; the array key itself sets nothing.
        /// </summary>
        protected void ProcessDataObjects(JObject formsDataObject, ELORepositoryNode repNode, int? lineIndex = null)
        {

            foreach (var item in formsDataObject)
            {
                string key = item.Key;
                object value = item.Value;


                if (key.StartsWith(MessageConstants.PREFIX_ASPECTS))
                {
                    object sordValue = null;

                    string sordKey = key.Substring(MessageConstants.PREFIX_ASPECTS.Length);
                    if (value is JObject valObj)
                    {
                        if (valObj.ContainsKey("value"))
                        {
                            sordValue = valObj["value"];

                        }
                    }
                    else if (value is JArray sordValueArray)
                    {
                        for (int i = 0; i < sordValueArray.Count; i++)
                        {
                            if (sordValueArray[i] is JObject childObj)
                            {
                                ProcessDataObjects(childObj, repNode, i);
                            }
                        }

                    }
                    else
                    {
                        // A plain value is written in its string form, so the number 5 becomes
                        // "5".
                        sordValue = value.ToString();
                    }

                    if (sordValue != null)
                    {
                        repNode.SetMetaData(sordKey, sordValue, null, lineIndex, true);
                    }
                }
                else if (key == "name")
                {
                    // A "name" field renames the entry object itself instead of going through
                    // SetMetaData. This also happens for "name" fields inside array elements.
                    if (item.Value != null)
                        m_sord.name = item.Value.ToString();
                    else
                        m_sord.name = "Empty value";
                }
            }
        }

        public bool HasSord()
        {
            return m_sord != null;
        }

        public void onParentHandshake(string json)
        {

        }

        /// <summary>
        /// Page script calls this with raw JSON. Text containing "newEntry" anywhere is answered
        /// with an INIT message that carries the entry and its flattened aspects. Any other text is
        /// parsed as a MessageContainer and handled by message name; unknown names are ignored.
        /// </summary>
        public void onMessageReceived(string json)
        {
            if (json.Contains("newEntry"))
            {
                MessageContainer parentCommand = new MessageContainer();
                parentCommand.ReferenceId = "DMS_DESKTOP";
                parentCommand.Type = "message";

                parentCommand.Msg = new Message();
                parentCommand.Msg.Type = Message.TYPE_MESSAGE;
                parentCommand.Msg.Name = Message.NAME_INIT;
                parentCommand.Msg.Meta = new MetaObject();
                parentCommand.Msg.Meta.AppInfo.Application = ApplicationObject.GetJavaClientInfo();

                if (m_sord==null)
                {
                    // new entry so need to create document in repo; with no entry there is no mask
                    // to ask for, so the index server's default mask is used
                    EditInfo ed = m_ixWrapper.IndexServer.createDoc(null, null, null, EditInfoC.mbSord);

                    // Later SAVED messages write into this entry, and repeated newEntry requests
                    // reuse it instead of creating another.
                    m_sord = ed.sord; 

                }

                parentCommand.Msg.PutSord(m_sord);

                string jsonPayload = parentCommand.ToJson();
                // The payload is inlined as an object literal, so the page receives data as an
                // object rather than as a JSON string.
                string script = $"window.elo.communication.PostMessageHandler.handleMessage({{data: {jsonPayload}}})";

                m_webView.CoreWebView2.ExecuteScriptAsync(script);

                Console.WriteLine(json);
            }
            else
            {

                // Data values that were JSON objects arrive as JObject instances, and the SAVED
                // branch relies on that when it casts them.
                MessageContainer container = MessageContainer.FromJson(json);
                if (container.Msg != null)
                {
                    if (container.Msg.Name == Message.NAME_ISVALID)
                    {
                        bool isValid = false;
                        // A missing "value" leaves OK disabled. Convert.ToBoolean also accepts
                        // strings such as "True".
                        if (container.Msg.Data.ContainsKey("value"))
                        {
                            isValid = Convert.ToBoolean(container.Msg.Data["value"]);
                        }

                        m_ctl.OkEnabled = isValid;
                        Console.WriteLine(isValid);

                    }
                    else if (container.Msg.Name == Message.NAME_DIRTY)
                    {
                        Console.WriteLine("Dirty message");
                    }
                    else if (container.Msg.Name == Message.NAME_SAVED)
                    {
                        if (container.Msg.Data.ContainsKey("value"))
                        {

                            // Wraps the current entry so that SetMetaData can write the fields.
                            // The message must hold an object at value.formData.
                            ELORepositoryNode repNode = new ELORepositoryNode(m_sord, SordC.mbLean, m_ixWrapper);

                            JObject valueObj = (JObject)container.Msg.Data["value"];
                            JObject formDataObj = (JObject)valueObj["formData"];

                            // Without an entry nothing is written and OnSaved is not raised, so
                            // the dialog stays open.
                            if (m_sord != null)
                            {
                                ProcessDataObjects(formDataObj, repNode);
                                OnSaved?.Invoke(this, new EventArgs());
                                System.Diagnostics.Debug.WriteLine("SORD [SAVED]");
                            }
                        }
                        System.Diagnostics.Debug.WriteLine("Saved message");
                    }
                    else if (container.Msg.Name == Message.NAME_DONE)
                    {
                        System.Diagnostics.Debug.WriteLine("Done Message");
                    }
                }
            }
        }

    }
}
