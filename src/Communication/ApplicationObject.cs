/*
 * Describes an application by name and version. GetJavaClientInfo returns a new instance with
 * fixed values, which Gen2FormHostObject places into INIT message metadata.
 */
using System;

namespace ECMCommander.UI.WebView.Gen2.Communication
{
    public class ApplicationObject
    {
        public string Name { get; set; }
        public string Version { get; set; }

        public static ApplicationObject GetJavaClientInfo()
        {
            ApplicationObject obj = new ApplicationObject();
            obj.Name = "ELO Java Client";
            obj.Version = "23.06.000";
            return obj;
        }
    }

}
