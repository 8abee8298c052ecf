// Stand-in for the WebView2 browser control, whose runtime exists only on Windows. It renders
// nothing and runs no script: the core keeps what it is handed (host objects, cookies, scripts and
// the URL) so that a test or the example can play the page's part.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        public string Source { get; private set; }
        public Dictionary<string, object> HostObjects { get; } = new Dictionary<string, object>();
        public List<string> DocumentCreatedScripts { get; } = new List<string>();
        public List<string> ExecutedScripts { get; } = new List<string>();
        public CoreWebView2CookieManager CookieManager { get; } = new CoreWebView2CookieManager();

        public event EventHandler<CoreWebView2DOMContentLoadedEventArgs> DOMContentLoaded;

        public void Navigate(string uri)
        {
            Source = uri;
            // Unlike WebView2, where Navigate only starts loading and DOMContentLoaded comes
            // later, this stub sets Source and raises the event before Navigate returns.
            DOMContentLoaded?.Invoke(this, new CoreWebView2DOMContentLoadedEventArgs());
        }

        public void AddHostObjectToScript(string name, object rawObject)
        {
            HostObjects[name] = rawObject;
        }

        public Task<string> AddScriptToExecuteOnDocumentCreatedAsync(string javaScript)
        {
            DocumentCreatedScripts.Add(javaScript);
            return Task.FromResult(DocumentCreatedScripts.Count.ToString());
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            ExecutedScripts.Add(javaScript);
            // The stub runs nothing and always answers with the JSON text null, whatever the
            // script would return in WebView2.
            return Task.FromResult("null");
        }
    }

    public class CoreWebView2CookieManager
    {
        public List<CoreWebView2Cookie> Cookies { get; } = new List<CoreWebView2Cookie>();

        public CoreWebView2Cookie CreateCookie(string name, string value, string Domain, string Path)
        {
            return new CoreWebView2Cookie { Name = name, Value = value, Domain = Domain, Path = Path };
        }

        public void AddOrUpdateCookie(CoreWebView2Cookie cookie)
        {
            Cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain && c.Path == cookie.Path);
            Cookies.Add(cookie);
        }
    }

    public class CoreWebView2Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public bool IsHttpOnly { get; set; }
        public bool IsSecure { get; set; }
    }

    public class CoreWebView2Environment
    {
    }

    public class CoreWebView2ControllerOptions
    {
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
    }

    public class CoreWebView2DOMContentLoadedEventArgs : EventArgs
    {
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    using Microsoft.Web.WebView2.Core;

    public class WebView2 : System.Windows.Forms.Control
    {
        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null, CoreWebView2ControllerOptions controllerOptions = null)
        {
            if (CoreWebView2 == null)
                CoreWebView2 = new CoreWebView2();
            // Raised synchronously here, while WebView2 finishes initializing asynchronously and
            // raises this event later.
            CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs());
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.Web.WebView2.Wpf
{
    using Microsoft.Web.WebView2.Core;

    public class WebView2
    {
        public CoreWebView2 CoreWebView2 { get; private set; }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 == null)
                CoreWebView2 = new CoreWebView2();
            return Task.CompletedTask;
        }
    }
}
