/*
 * Tests how sheets are parsed from CSV and how the remote configuration service downloads and
 * answers them. The second test serves sheet bodies from a local HttpListener keyed by URL path
 * and points the config's URL pattern at it. It then checks sheet presence, typed DTO filling and
 * default answers against what was served.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Core.Configs;
using Core.Services;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class RemoteConfigCsvTests
    {
        /// <summary>
        /// Properties are filled from the columns named by ConfigField; the row key ends up in Id,
        /// as the Id assertions show.
        /// </summary>
        public class LevelDto : RemoteConfigDto
        {
            [ConfigField("speed")] public float Speed { get; set; }
            [ConfigField("name")] public string Name { get; set; }
        }

        [Fact]
        public void ParsesQuotedCellsByRowKeyAndHeader()
        {
            // Covers a quoted comma, doubled quotes, a row with an empty key, a quoted line break,
            // a row ending in an empty cell, and a short last row with no trailing newline.
            var csv = "key,en,ru\r\nhello,\"Hi, you\",\"Say \"\"hi\"\"\"\r\n,skipped,row\r\nmulti,\"one\r\ntwo\",\nshort,x";

            var data = SheetData.Parse(csv).ParsedData;

            // The row with an empty key is dropped, and the remaining keys keep file order.
            Assert.Equal(new[] { "hello", "multi", "short" }, data.Keys);
            Assert.Equal("Hi, you", data["hello"]["en"]);
            Assert.Equal("Say \"hi\"", data["hello"]["ru"]);
            Assert.Equal("one\r\ntwo", data["multi"]["en"]);
            // The multi row ends with ",\n", so its ru cell is present but empty.
            Assert.Equal("", data["multi"]["ru"]);
            // The short row has no ru cell at all, yet the lookup still gives an empty string
            // rather than failing.
            Assert.Equal("", data["short"]["ru"]);
        }

        [Fact]
        public async Task LoadsEverySheetAndAnswersLookups()
        {
            var sheets = new Dictionary<string, string>
            {
                ["/d/main/0"] = "key,value\r\nslots_count,3\r\nprefix_name,save_\r\n",
                ["/d/levels/7"] = "id,speed,name\r\nfirst,\"1,5\",Easy\r\nsecond,2.25,Hard\r\n",
            };
            // Binding to port 0 lets the OS pick a free port, which is read and then handed to the
            // HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            // Answers each request with the sheet whose path matches, or with 404 and an empty
            // body. Sheet 9 has no entry, so it gets a 404.
            _ = Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var context = await server.GetContextAsync();
                    var found = sheets.TryGetValue(context.Request.Url.AbsolutePath, out var body);
                    context.Response.StatusCode = found ? 200 : 404;
                    var bytes = Encoding.UTF8.GetBytes(body ?? "");
                    await context.Response.OutputStream.WriteAsync(bytes);
                    context.Response.Close();
                }
            });

            var remoteConfig = ScriptableObject.CreateInstance<RemoteConfig>();
            // {0} and {1} take the table Id and the sheet Id. For example, "levels" and 7 give
            // /d/levels/7, the key served above.
            remoteConfig.UrlPattern = $"http://127.0.0.1:{port}/d/{{0}}/{{1}}";
            remoteConfig.GeneralGameTable = new Table
            {
                Id = "main", Name = RemoteConfig.GeneralGameTableName,
                Sheets = { new Sheet { Title = RemoteConfig.GeneralSheetName, Id = 0 } }
            };
            remoteConfig.Tables.Add(new Table
            {
                Id = "levels", Name = "Levels",
                Sheets = { new Sheet { Title = "items", Id = 7 }, new Sheet { Title = "gone", Id = 9 } }
            });
            var coreConfiguration = ScriptableObject.CreateInstance<CoreConfiguration>();
            coreConfiguration.RemoteConfig = remoteConfig;
            var service = new RemoteConfigurationService(coreConfiguration);

            await service.InitializeAsync();

            Assert.True(service.TryGetSheetInTable("Levels", "items", out _));
            // The sheet that got a 404 is not kept, so lookups report it as missing.
            Assert.False(service.TryGetSheetInTable("Levels", "gone", out _));
            var levels = service.GetFilledConfig<LevelDto>("Levels", "items");
            Assert.Equal(new[] { "first", "second" }, levels.ConvertAll(x => x.Id));
            // "1,5" is quoted because it contains a comma and is still read as 1.5, while 2.25
            // uses a point.
            Assert.Equal(new[] { 1.5f, 2.25f }, levels.ConvertAll(x => x.Speed));
            Assert.Equal("Hard", levels[1].Name);
            // Filling a missing sheet gives an empty list rather than throwing.
            Assert.Empty(service.GetFilledConfig<LevelDto>("Levels", "gone"));
            Assert.Equal(3, service.GetConfigRemoteDto<int>("slots_count"));
            Assert.Equal("save_", service.GetConfigRemoteDto<string>("prefix_name"));
            // A key absent from the general sheet answers default(int).
            Assert.Equal(0, service.GetConfigRemoteDto<int>("absent"));
            server.Stop();
        }
    }
}
