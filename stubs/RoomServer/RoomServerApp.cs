// Stand-in for the game's room server and the spreadsheet export: builds the web app (hub, internet check, CSV sheets).
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace RoomServer
{
    public static class RoomServerApp
    {
        private static readonly Regex SafeName = new Regex("^[A-Za-z0-9_-]+$");

        /// <summary>
        /// Binds what --urls says; --sheets (key "Sheets") names the folder of &lt;id&gt;/&lt;gid&gt;.csv files.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.AddSignalR();
            builder.Services.AddSingleton<Rooms>();
            builder.Services.AddHostedService<CircleLoop>();
            var sheets = builder.Configuration["Sheets"] ?? FindSheets();

            var app = builder.Build();
            app.MapHub<RoomHub>("/RoomHub");
            app.MapGet("/", () => "ok");
            app.MapGet("/d/{id}/export", (string id, string format, string gid) =>
            {
                if (format != "csv" || id == null || gid == null || !SafeName.IsMatch(id) || !SafeName.IsMatch(gid))
                {
                    return Results.NotFound();
                }
                var file = Path.Combine(sheets, id, gid + ".csv");
                return File.Exists(file) ? Results.Text(File.ReadAllText(file), "text/csv", Encoding.UTF8) : Results.NotFound();
            });
            return app;
        }

        /// <summary>
        /// src/Sheets under the working directory or any folder above it or above the program.
        /// </summary>
        private static string FindSheets()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var path = Path.Combine(dir.FullName, "src", "Sheets");
                    if (Directory.Exists(path))
                    {
                        return path;
                    }
                }
            }
            return Path.Combine("src", "Sheets");
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            RoomServerApp.Build(args).Run();
        }
    }
}
