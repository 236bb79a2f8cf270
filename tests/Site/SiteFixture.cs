/*
 * Runs one copy of the example site for the whole site collection. The constructor copies the site
 * folder to a fresh temp directory, picks a free loopback port, starts the site's script and polls
 * the login page until it answers; Dispose stops the server and deletes the copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Telerik.Polls.Tests.Site
{
    /// <summary>
    /// Serves a copy of the example site (without its data) with the site's start script, on a free
    /// port of 127.0.0.1, for the tests of the "site" collection.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        private readonly Process server;

        public SiteFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output directory to the folder that holds Polls.slnx and the
            // site folder.
            while (!File.Exists(Path.Combine(root, "Polls.slnx")))
                root = Path.GetDirectoryName(root);
            string source = Path.Combine(root, "site");
            this.SitePath = Path.Combine(Path.GetTempPath(), "polls-site-" + Guid.NewGuid().ToString("N"));
            Copy(source, this.SitePath);

            // Port 0 makes the system pick a free port; the listener is closed at once so the
            // server can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this.BaseUrl = "http://127.0.0.1:" + port + "/";

            // The script comes from the source folder; the copy's path and the port reach it
            // through environment variables.
            var start = new ProcessStartInfo("bash", "\"" + Path.Combine(source, "start.sh") + "\" --no-build") { UseShellExecute = false };
            start.EnvironmentVariables["POLLS_SITE"] = this.SitePath;
            start.EnvironmentVariables["POLLS_PORT"] = port.ToString();
            this.server = Process.Start(start);

            // Retries every 500 ms; the filter lets the exception through once i reaches 120,
            // after 121 failed tries.
            for (int i = 0; ; i++)
            {
                try
                {
                    new WebSession(this).Get("Login.aspx");
                    break;
                }
                catch (Exception) when (i < 120)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public string BaseUrl { get; private set; }

        public string SitePath { get; private set; }

        /// <summary>
        /// Sets a property of the control on the public page, as the page editor keeps it.
        /// </summary>
        public void SetPageProperty(string name, string value)
        {
            // Keeps page.txt as name=value lines: any line for this name is dropped and the new
            // one appended, creating the file if absent.
            string file = Path.Combine(this.SitePath, "App_Data", "page.txt");
            var lines = File.Exists(file) ? new System.Collections.Generic.List<string>(File.ReadAllLines(file)) : new System.Collections.Generic.List<string>();
            lines.RemoveAll(l => l.StartsWith(name + "="));
            lines.Add(name + "=" + value);
            File.WriteAllLines(file, lines);
        }

        public void Dispose()
        {
            // Sends SIGTERM through kill, then waits up to ten seconds for the server to exit
            // before removing its copy.
            Process.Start("kill", "-TERM " + this.server.Id).WaitForExit();
            this.server.WaitForExit(10000);
            Directory.Delete(this.SitePath, true);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
            {
                string name = Path.GetFileName(dir);
                // Leaves out App_Data, TemplateCache and obj at every depth, so the copy starts
                // without stored data.
                if (name != "App_Data" && name != "TemplateCache" && name != "obj")
                    Copy(dir, Path.Combine(to, name));
            }
        }
    }

    /// <summary>
    /// Binds SiteFixture to the site collection, so xUnit shares one instance across its classes
    /// and runs them one at a time.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
