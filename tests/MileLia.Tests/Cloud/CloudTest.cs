using System.Net;
using System.Net.Sockets;
using HelpDesk;
using MileLia.Model;
using MileLia.Services;
using MileLia.Tests.Jobs;

namespace MileLia.Tests.Cloud
{
    /// <summary>
    /// The help-desk stand-in, started per test on a free loopback port and reached through
    /// MILELIA_CLOUD_URL; `Dir` holds what a test gives it (articles, error codes).
    /// </summary>
    public abstract class CloudTest : IDisposable
    {
        protected const string Password = "Secret1@";
        protected readonly string Dir = Directory.CreateTempSubdirectory("helpdesk").FullName;
        protected ServiceRequest service;
        HelpDeskServer server;

        protected void Start(string articlesDir, string errorCodesFile)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = HelpDeskServer.Start(port, articlesDir, errorCodesFile);
            Environment.SetEnvironmentVariable("MILELIA_CLOUD_URL", server.Url);
            service = new ServiceRequest();
        }

        public void Dispose()
        {
            server.Dispose();
            Environment.SetEnvironmentVariable("MILELIA_CLOUD_URL", null);
            Directory.Delete(Dir, true);
        }

        /// <summary>An account the service already holds, as a real one would: the user and a password.</summary>
        protected async Task<long> Account(string name, string email)
        {
            long id = (await service.SignUp(new UserRegistration.NewUser { name = name, email = email, verified = true })).user.id;
            Assert.True((await service.SetPassword(id, new UserPassword { password = Password })).IsSuccessStatusCode);
            return id;
        }

        /// <summary>The drawer's account header.</summary>
        protected static void OpenAccount(App app)
        {
            app.Menu("home");
            app.Tap("navigation_header_container");
        }

        /// <summary>Signs in on the login screen.</summary>
        protected static void SignIn(App app, string email, string password = Password)
        {
            app.WaitFor("Activity: LoginActivity");
            app.Type("EdtMailID", email);
            app.Type("EdtPassword", password);
            app.Tap("btnLogIn");
        }
    }
}
