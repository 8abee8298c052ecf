/*
 * Unit tests of the helper rules behind the dialog: how the index server URL is split, the trigger
 * URL, how a Sord becomes the page's form values and how page JSON binds to a message. They build
 * the objects directly, with no dialog or browser.
 */
using System.Collections.Generic;
using ECMCommander.UI.WebView.Gen2.Communication;
using ECMCommander.UI.WebView.Gen2.HelperObjects;
using EloixClient.IndexServer;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        [Fact]
        public void IXURLBuilderStripsTrailingIx()
        {
            // Only a final segment exactly "ix" is dropped; "/ixa" stays. The host comes without
            // port, and https counts as secure.
            IXURLBuilder withIx = new IXURLBuilder("https://ix.test/ix-Archive/ix");
            Assert.Equal("https://ix.test/ix-Archive", withIx.GetIXWebAppUrl());
            Assert.Equal("ix.test", withIx.GetIXWebHost());
            Assert.True(withIx.IsSecure());

            IXURLBuilder withoutIx = new IXURLBuilder("http://ix.test:8080/ix-Archive/ixa");
            Assert.Equal("http://ix.test:8080/ix-Archive/ixa", withoutIx.GetIXWebAppUrl());
            Assert.Equal("/ix-Archive/ixa", withoutIx.GetIXWebAppUri());
            Assert.False(withoutIx.IsSecure());
        }

        [Fact]
        public void BuildUrlTriggerLeavesOutEmptyTrigger()
        {
            // A null trigger leaves the trigger parameter out, while ticket and lang remain.
            string url = new ECMCommander.UI.WebView.Gen2.WFUrlBuilder.WFUrlBuilder("http://ix.test/app").BuildUrlTrigger(null);
            Assert.Equal("http://ix.test/app/plugin/de.elo.ix.plugin.proxy/wf/apps/app/com.elo.flows.ActivityUi/?ticket=de.elo.ix.client.ticket_from_cookie&lang=en-US", url);
        }

        [Fact]
        public void PutSordCarriesTextOnlyForTextTypes()
        {
            Sord sord = new Sord();
            Dictionary<string, IndexValue> line = new Dictionary<string, IndexValue>();
            // Types 6, 8 and 3 keep their text, and 1 and 0 give null; each key is
            // "aspects.{guid}.{field}".
            foreach (int type in new[] { 6, 8, 3, 1, 0 })
                line["f" + type] = new IndexValue { type = type, stringValue = "v" + type };
            sord.aspects["G"] = new List<Dictionary<string, IndexValue>> { line };

            Message message = new Message();
            message.PutSord(sord);

            // The Sord itself, not a copy, goes into the message data.
            Assert.Same(sord, message.Data["sord"]);
            Dictionary<string, object> value = (Dictionary<string, object>)message.Data["value"];
            Assert.Equal("v6", value["aspects.G.f6"]);
            Assert.Equal("v8", value["aspects.G.f8"]);
            Assert.Equal("v3", value["aspects.G.f3"]);
            Assert.Null(value["aspects.G.f1"]);
            Assert.Null(value["aspects.G.f0"]);
        }

        [Fact]
        public void FromJsonBindsCamelCaseWithCaseInsensitiveData()
        {
            // camelCase JSON keys bind to PascalCase properties, and data keys are looked up
            // case-insensitively, so "Value" is read as "value".
            MessageContainer container = MessageContainer.FromJson(
                "{\"referenceId\":\"PAGE\",\"type\":\"message\",\"msg\":{\"type\":\"MESSAGE\",\"name\":\"ISVALID\",\"data\":{\"Value\":false}}}");
            Assert.Equal("PAGE", container.ReferenceId);
            Assert.Equal("ISVALID", container.Msg.Name);
            Assert.Equal(false, container.Msg.Data["value"]);
        }
    }
}
