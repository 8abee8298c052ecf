/*
 * Wraps a Message with a reference id and a type. FromJson parses what the page sends, and ToJson
 * writes camel-cased, indented JSON such as {"msg": ..., "referenceId": ..., "type": ...}.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace ECMCommander.UI.WebView.Gen2.Communication
{
    public class MessageContainer
    {
        public Message Msg { get; set; }
        /// <summary>
        /// This is the default reference id; onMessageReceived overwrites it with DMS_DESKTOP
        /// before replying.
        /// </summary>
        public string ReferenceId { get; set; } = "JAVACLIENT";
        public string Type { get; set; } = "message";

        public static MessageContainer FromJson(string json)
        {
            // With default settings Newtonsoft.Json still matches camel-cased names such as msg to
            // Msg, because it matches property names case-insensitively.
            return JsonConvert.DeserializeObject<MessageContainer>(json);
        }

        public string ToJson()
        {

            DefaultContractResolver contractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            };

            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ContractResolver = contractResolver,
                Formatting = Formatting.Indented
            };

            return JsonConvert.SerializeObject(this, settings);
        }
    }

}
