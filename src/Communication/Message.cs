/*
 * Carries one message for the web form: a name, a type, metadata and a Data map. PutSord fills
 * Data with the entry object under "sord" and with a flat field map under "value". ToJson turns
 * the whole message into camel-cased, indented JSON, which Gen2FormHostObject inlines into page
 * script.
 */
using EloixClient.IndexServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace ECMCommander.UI.WebView.Gen2.Communication
{
    public class Message
    {
        /// <summary>
        /// Keys compare case-insensitively under the current culture, so "Value" and "value" reach
        /// the same entry. The ISVALID and SAVED handling reads the "value" key.
        /// </summary>
        public Dictionary<string, object> Data { get; set; } = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

        public const string TYPE_MESSAGE = "MESSAGE";
        public const string TYPE_RESPONSE = "RESPONSE";

        public const string NAME_INIT = "INIT";
        public const string NAME_SAVED = "SAVED";
        public const string NAME_ISVALID = "ISVALID";
        public const string NAME_DONE = "DONE";
        public const string NAME_DIRTY = "DIRTY";

        public string Name { get; set; }
        public string Type { get; set; }

        public MetaObject Meta { get; set; }

        /// <summary>
        /// Keeps the entry under "sord" and flattens its aspects. Each aspect guid maps to a list
        /// of field dictionaries, and every field becomes one entry: guid "g1" with field "AMOUNT"
        /// gives the key "aspects.g1.AMOUNT". A null aspects map leaves "value" as an empty map.
        /// </summary>
        public void PutSord(EloixClient.IndexServer.Sord sord)
        {
            Data["sord"] = sord;

            Dictionary<string, object> value = new Dictionary<string, object>();

            if (sord.aspects != null)
            {
                foreach (var item in sord.aspects)
                {
                    string guid = item.Key;

                    foreach (IDictionary<string, IndexValue> dict in item.Value)
                    {

                        foreach (var dictItem in dict)
                        {
                            string key = MessageConstants.PREFIX_ASPECTS + guid + "." + dictItem.Key;

                            string val = null;


                            IndexValue indValue = dictItem.Value;

                            // Only index values of type 6, 8 or 3 contribute their string value. A
                            // field of any other type is still added, with a null value.
                            switch (indValue.type)
                            {
                                case 6:
                                    val = indValue.stringValue;
                                    break;
                                case 8:
                                    val = indValue.stringValue;
                                    break;
                                case 3:
                                    val = indValue.stringValue;
                                    break;


                            }

                            // Add throws ArgumentException if a key repeats, for example when two
                            // dictionaries under one aspect share a field name.
                            value.Add(key, val);
                        }
                    }

                }
            }

            Data["value"] = value;
        }
        /// <summary>
        /// Property names are camel-cased, so Name becomes name and Meta becomes meta. Dictionary
        /// keys such as the "aspects." entries keep their case, because CamelCaseNamingStrategy
        /// does not process dictionary keys by default.
        /// </summary>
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
