// Stand-in for the game's room server: the loop that moves every running room's circle about 20 times a second.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Hosting;

namespace RoomServer
{
    public class CircleLoop : BackgroundService
    {
        private readonly Rooms _rooms;
        private readonly IHubContext<RoomHub> _hub;

        public CircleLoop(Rooms rooms, IHubContext<RoomHub> hub)
        {
            _rooms = rooms;
            _hub = hub;
        }

        protected override async Task ExecuteAsync(CancellationToken token)
        {
            var clock = Stopwatch.StartNew();
            var last = clock.Elapsed.TotalSeconds;
            using var timer = new PeriodicTimer(System.TimeSpan.FromMilliseconds(50));
            while (await timer.WaitForNextTickAsync(token))
            {
                // Real elapsed time, so uneven ticks still move the circle at its speed.
                var now = clock.Elapsed.TotalSeconds;
                var dt = now - last;
                last = now;
                var sends = new List<(int Room, List<(string Method, object[] Args)> Messages)>();
                lock (_rooms.Gate)
                {
                    foreach (var room in _rooms.All.Values.Where(r => r.Moving))
                    {
                        var messages = new List<(string Method, object[] Args)>();
                        room.Advance(dt, messages);
                        sends.Add((room.Id, messages));
                    }
                }
                foreach (var (id, messages) in sends)
                {
                    foreach (var (method, args) in messages)
                    {
                        await _hub.Clients.Group(id.ToString()).SendCoreAsync(method, args, token);
                    }
                }
            }
        }
    }
}
