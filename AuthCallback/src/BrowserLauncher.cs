/*
 * Builds an authorization URL from a base address and a query dictionary and tries to open it with
 * the system's default handler. If that start throws, it falls back to a platform-specific
 * launcher command. Whatever process gets started is kept and returned by GetBrowserProcess.
 */
using BrireBex.Core.Utils;
using System.Diagnostics;

namespace AuthCallback
{
    public class BrowserLauncher : IBrowserOpener
    {
        private Process? process;
        public Process? GetBrowserProcess()
        {
            return process;
        }
        public BrowserLauncher()
        {
            process = null;
        }
        public void OpenBrowserOnUrl(string authorizeRequestUrl,Dictionary<string,string>query)
        {
            query??=new Dictionary<string, string>(); 
            // Values are URL-encoded but keys are not. An empty or null query still appends
            // Constants.Url.QueryStart, with nothing after it.
            string url = authorizeRequestUrl+Constants.Url.QueryStart+String.Join(Constants.Url.QuerySeperator,query.Select(x=>String.Format(Constants.Url.QueryFormat,x.Key,System.Web.HttpUtility.UrlEncode(x.Value))));
            try
            {
                process=Process.Start(url);
            }
            catch
            {
                // Any exception from the first start attempt leads here. The OS checks pick the
                // fallback launcher, and an unrecognized OS throws instead.
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
    {
                    // Every Constants.Url.QuerySeperator in the URL is replaced with
                    // Constants.Url.Caret before the URL is appended to Constants.Url.Args as a
                    // command-line argument.
                    url=url.Replace(Constants.Url.QuerySeperator,Constants.Url.Caret);
                    process = new Process();
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.FileName = Constants.Url.Browser;
                    process.StartInfo.Arguments =Constants.Url.Args+url;
                    process.StartInfo.CreateNoWindow=true;
                    process.Start();
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
                {
                    process=Process.Start(Constants.Urls.LinuxBrowser,url);
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
                {
                    process=Process.Start(Constants.Urls.OsxBrowser,url);                    
                }
                else{
                    throw new Exception(Constants.Url.OsError);
                }
            }
        }
    }
}
