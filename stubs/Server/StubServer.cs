// Stands in for the app's backend: builds the server on 127.0.0.1 from its settings (Port, DataFolder, ...) and starts it.
using System.Net;
using System.Text.RegularExpressions;

namespace MelriZo.Server
{
    public static class StubServer
    {
        /// <summary>
        /// Starts the server in this process on the port (0 takes a free one; see app.Urls) with
        /// its data in the folder. Stop it with StopAsync.
        /// </summary>
        public static WebApplication Start(int port, string dataFolder, IDictionary<string, string> settings = null)
        {
            var all = new Dictionary<string, string>(settings ?? new Dictionary<string, string>())
            {
                ["Port"] = port.ToString(),
                ["DataFolder"] = dataFolder
            };
            var app = Build(Array.Empty<string>(), all);
            app.Start();
            return app;
        }

        /// <summary>
        /// Settings come from the command line (--Port 5080 --DataFolder server-data), the
        /// environment and the given ones.
        /// </summary>
        public static WebApplication Build(string[] args, IDictionary<string, string> settings = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Configuration.AddInMemoryCollection(settings ?? new Dictionary<string, string>());
            var configuration = builder.Configuration;
            var port = configuration.GetValue("Port", 5080);
            var folder = Path.GetFullPath(configuration["DataFolder"] ?? Path.Combine(Directory.GetCurrentDirectory(), "server-data"));
            Directory.CreateDirectory(folder);
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));

            var app = builder.Build();
            var data = new Data(folder);
            var signIn = new SignIn(data, configuration["BearTokenAudience"] ?? "melrizo-api", configuration.GetValue("TokenMinutes", 60));
            var gate = new SemaphoreSlim(1);

            // The app asks for users//{id}/register: empty segments are dropped before routing.
            app.Use((context, next) =>
            {
                context.Request.Path = new PathString(Regex.Replace(context.Request.Path.Value ?? "", "//+", "/"));
                return next(context);
            });

            // One request at a time, so that every answer sees the writes before it; every path
            // but the config, the public files, the place photos and the sign-in wants a token.
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    var path = context.Request.Path;
                    var open = path.StartsWithSegments("/api/config") || path.StartsWithSegments("/public") || path.StartsWithSegments("/api/places/photos")
                        || path.StartsWithSegments("/authorize") || path.StartsWithSegments("/oauth");
                    var user = open ? null : signIn.UserOf(context.Request.Headers.Authorization);
                    if (!open && user == null)
                    {
                        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        return;
                    }

                    context.Items[nameof(User)] = user;
                    await next(context);
                }
                finally
                {
                    gate.Release();
                }
            });

            app.UseRouting();
            signIn.Map(app);
            new Api(data, configuration).Map(app);
            return app;
        }
    }
}
