using System;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Vision.Dirctr.DNA.RestSvr.Interfaces;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.Utils.MgrCnfg;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ILogger = IXVEVO.Vision.Utils.Logging.ILogger;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr
{
    /// <summary>
    /// The SignalR hub of the front end: its requests become Reply events of the web host.
    /// </summary>
    public class DirectorHub : Hub
    {
        private readonly WebHoster host;

        /// <summary>
        /// A hub of the web host.
        /// </summary>
        public DirectorHub(WebHoster host)
        {
            this.host = host;
        }

        /// <summary>
        /// Hands a request of the front end to the director, and returns when it is carried out.
        /// </summary>
        public void Request(JsonRequest request)
        {
            host.EventSender.OnReply(new LoggerEventArgs(new LogItem(LogSeverity.LvlNormal, 500000, request.Action, "IXVEVO.Vision.Dirctr.DNA.RestSvr.DirectorHub", request, typeof(JsonRequest), 0)));
        }
    }

    /// <summary>
    /// Web host on the WebHostUrl setting with the SignalR hub at /director: it passes the front
    /// end's requests on and sends the director's events to every client, each under its event's
    /// name with the LogItem as JSON.
    /// </summary>
    public class WebHoster
    {
        private ILogger LogOut = new LoggerEngine("IXVEVO.Vision.Dirctr.DNA.RestSvr.WebHoster");
        private readonly WebApplication webApp;
        private readonly IHubContext<DirectorHub> hubContext;

        /// <summary>
        /// Builds the web host; RunAsync starts it.
        /// </summary>
        public WebHoster(IWebHosterSrv service)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(ConfigManager.GetAppSettings("WebHostUrl"));
            builder.Services.AddSignalR();
            builder.Services.AddSingleton(this);
            // The console host owns Ctrl+C and the end of the process, not the web host.
            builder.Services.AddSingleton<IHostLifetime, ProcessLifetime>();
            webApp = builder.Build();
            webApp.MapHub<DirectorHub>("/director");
            hubContext = webApp.Services.GetRequiredService<IHubContext<DirectorHub>>();
            EventSender = new LoggerEventSvc();
        }

        /// <summary>
        /// Raises Reply with each request of the front end.
        /// </summary>
        public LoggerEventSvc EventSender { get; }

        /// <summary>
        /// Starts the web host without waiting for it; an error that stops it is logged.
        /// </summary>
        public async void RunAsync()
        {
            try
            {
                await webApp.RunAsync();
            }
            catch (Exception e)
            {
                LogOut.Error(900000 + RtnCDnaDir.Code, "The web host stopped: " + e.Message);
            }
        }

        /// <summary>
        /// Sends a Result to the clients.
        /// </summary>
        public void OnDirectorResult(object sender, LoggerEventArgs e)
        {
            Send("Result", e);
        }

        /// <summary>
        /// Sends a Notify to the clients.
        /// </summary>
        public void OnDirectorNotify(object sender, LoggerEventArgs e)
        {
            Send("Notify", e);
        }

        /// <summary>
        /// Sends a Warning to the clients.
        /// </summary>
        public void OnDirectorWarning(object sender, LoggerEventArgs e)
        {
            Send("Warning", e);
        }

        /// <summary>
        /// Sends an Error to the clients.
        /// </summary>
        public void OnDirectorError(object sender, LoggerEventArgs e)
        {
            Send("Error", e);
        }

        /// <summary>
        /// Sends a Critical to the clients.
        /// </summary>
        public void OnDirectorCritical(object sender, LoggerEventArgs e)
        {
            Send("Critical", e);
        }

        /// <summary>
        /// Sends a PercentageUpdate to the clients.
        /// </summary>
        public void OnDirectorPercentageUpdate(object sender, LoggerEventArgs e)
        {
            Send("PercentageUpdate", e);
        }

        /// <summary>
        /// Leaves the process's signals and its end to the program.
        /// </summary>
        private class ProcessLifetime : IHostLifetime
        {
            /// <inheritdoc/>
            public Task WaitForStartAsync(CancellationToken cancellationToken)
            {
                return Task.CompletedTask;
            }

            /// <inheritdoc/>
            public Task StopAsync(CancellationToken cancellationToken)
            {
                return Task.CompletedTask;
            }
        }

        private void Send(string eventName, LoggerEventArgs e)
        {
            hubContext.Clients.All.SendAsync(eventName, JsonConvert.SerializeObject(e.ResultItem));
        }
    }
}
