// Stand-in for the index server client and its desktop wrappers: an in-memory connection that
// makes new entries and lets their aspect fields be written, with only the members this library
// calls.
using System;
using System.Collections.Generic;
using EloixClient.IndexServer;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS;

namespace EloixClient.IndexServer
{
    public class Sord
    {
        public string name;
        public string maskName;
        public int mask;

        /// <summary>
        /// Aspect guid -> lines; each line maps a field name to its value.
        /// </summary>
        public Dictionary<string, List<Dictionary<string, IndexValue>>> aspects = new Dictionary<string, List<Dictionary<string, IndexValue>>>();
    }

    public class IndexValue
    {
        public int type;
        public string stringValue;
    }

    public class EditInfo
    {
        public Sord sord;
    }

    public static class EditInfoC
    {
        public const long mbSord = 1;
    }

    public static class SordC
    {
        public const long mbLean = 1;
    }
}

namespace Sysworx.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOIXWrapper
    {
        public ELOIXWrapper(string indexServerUrl)
        {
            Config = new ELOIXConfig { IndexServerURL = indexServerUrl };
            Connection = new ELOIXConnection(Guid.NewGuid().ToString("N"));
        }

        public ELOIXConfig Config { get; }
        public ELOIXConnection Connection { get; }
        public ELOIXIndexServer IndexServer { get; } = new ELOIXIndexServer();
    }

    public class ELOIXConfig
    {
        public string IndexServerURL { get; set; }
    }

    public class ELOIXConnection
    {
        private readonly string m_sessionId;

        public ELOIXConnection(string sessionId)
        {
            m_sessionId = sessionId;
        }

        public string getHttpSession()
        {
            return m_sessionId;
        }
    }

    public class ELOIXIndexServer
    {
        /// <summary>
        /// Makes a new entry of the given mask, with no aspect values yet.
        /// </summary>
        public EditInfo createDoc(string parentId, string maskId, Sord docTemplate, long editInfoZ)
        {
            Sord sord = new Sord { maskName = maskId };
            int.TryParse(maskId, out sord.mask);
            return new EditInfo { sord = sord };
        }
    }
}

namespace Sysworx.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELORepositoryNode
    {
        private readonly Sord m_sord;

        public ELORepositoryNode(Sord sord, long sordZ, ELOIXWrapper ixWrapper)
        {
            m_sord = sord;
            IXWrapper = ixWrapper;
        }

        public ELOIXWrapper IXWrapper { get; }
        public string ShortName => m_sord.name;
        public int MaskID => m_sord.mask;

        public static explicit operator Sord(ELORepositoryNode node)
        {
            return node.m_sord;
        }

        /// <summary>
        /// key is "{aspect guid}.{field}"; the field's text is set on line lineIndex (0 when null).
        /// The aspect, line and field are made where missing, as the library always asks
        /// (createMissing true); a new field is of type 6, text.
        /// </summary>
        public void SetMetaData(string key, object value, object options, int? lineIndex, bool createMissing)
        {
            int dot = key.LastIndexOf('.');
            string guid = key.Substring(0, dot);
            string field = key.Substring(dot + 1);
            int line = lineIndex ?? 0;

            if (!m_sord.aspects.TryGetValue(guid, out var lines))
                m_sord.aspects[guid] = lines = new List<Dictionary<string, IndexValue>>();
            while (lines.Count <= line)
                lines.Add(new Dictionary<string, IndexValue>());

            if (!lines[line].TryGetValue(field, out var indexValue))
                lines[line][field] = indexValue = new IndexValue { type = 6 };
            indexValue.stringValue = value.ToString();
        }
    }
}

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// The host program's engine: its main index server connection, set when it signs in.
    /// </summary>
    public static class AppEngine
    {
        public static ELOIXWrapper IXWrapper { get; set; }
    }
}
