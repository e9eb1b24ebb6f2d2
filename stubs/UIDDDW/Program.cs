// Stand-in for UIDDDW.exe, the desktop front end of VALNOREN: a console SignalR client. It connects
// to VALNOREN's web host (the URL given as its argument, else the WebHostUrl setting of
// ../VALNOREN.dll.config), sends each line it reads as a request, "action" or
// "action|instance ID", prints each message it receives, and ends at the end of its input.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.SignalR.Client;

namespace UIDDDW
{
    /// <summary>
    /// The front end's console.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Sends each line of the input as a request and prints what comes back.
        /// </summary>
        public static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : ReadHostUrl();
            HubConnection connection = new HubConnectionBuilder().WithUrl(url.TrimEnd('/') + "/director").Build();
            foreach (string eventName in new[] { "Result", "Notify", "Warning", "Error", "Critical", "PercentageUpdate" })
            {
                string name = eventName;
                connection.On<string>(name, item => Console.WriteLine("UI {0}: {1}", name, item));
            }
            // VALNOREN may still be starting its web host.
            for (int attempt = 1; connection.State != HubConnectionState.Connected; attempt++)
            {
                try
                {
                    connection.StartAsync().Wait();
                }
                catch (AggregateException) when (attempt < 50)
                {
                    System.Threading.Thread.Sleep(200);
                }
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string[] parts = line.Split('|');
                var request = new { Action = parts[0].Trim(), InstanceID = parts.Length > 1 ? parts[1].Trim() : string.Empty };
                try
                {
                    connection.InvokeAsync("Request", request).Wait();
                }
                catch (AggregateException e)
                {
                    Console.WriteLine("UI request failed: " + e.InnerException.Message);
                }
            }

            connection.DisposeAsync().AsTask().Wait();
            return 0;
        }

        private static string ReadHostUrl()
        {
            string config = Path.Combine(AppContext.BaseDirectory, "..", "VALNOREN.dll.config");
            return XDocument.Load(config).Descendants("add")
                .First(setting => (string)setting.Attribute("key") == "WebHostUrl")
                .Attribute("value").Value;
        }
    }
}
