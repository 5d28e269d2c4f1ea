// Stand-in for the game's room server: the /RoomHub methods and events, named as the client's SignalRClient calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;

namespace RoomServer
{
    public class RoomHub : Hub
    {
        private readonly Rooms _rooms;

        public RoomHub(Rooms rooms)
        {
            _rooms = rooms;
        }

        public async Task CreateRoom(RoomState state)
        {
            Room room;
            lock (_rooms.Gate)
            {
                if (_rooms.All.ContainsKey(state.Id))
                {
                    throw new HubException($"Комната {state.Id} уже существует");
                }
                room = new Room { Id = state.Id, Password = string.IsNullOrEmpty(state.Password) ? null : state.Password, ColorId = state.ColorId, SoundId = state.SoundId, Volume = state.Volume };
                _rooms.All[room.Id] = room;
            }
            await Enter(room, "RoomCreated");
        }

        public async Task<bool> JoinRoom(int roomId, string password)
        {
            Room room;
            string error = null;
            lock (_rooms.Gate)
            {
                if (!_rooms.All.TryGetValue(roomId, out room))
                {
                    error = $"Комната {roomId} не найдена";
                }
                else if (room.Password != null && room.Password != password)
                {
                    error = "Неверный пароль";
                }
            }
            if (error != null)
            {
                await Clients.Caller.SendAsync("Error", error);
                return false;
            }
            await Enter(room, "JoinedRoom");
            return true;
        }

        public async Task ExitRoom(int roomId)
        {
            var room = Find(roomId);
            await Leave(room);
            await Clients.Caller.SendAsync("ExitedRoom", room.State());
        }

        public bool HasPassword(int roomId)
        {
            lock (_rooms.Gate)
            {
                return _rooms.All.TryGetValue(roomId, out var room) && room.Password != null;
            }
        }

        public List<int> GetRooms()
        {
            lock (_rooms.Gate)
            {
                return _rooms.All.Keys.OrderBy(id => id).ToList();
            }
        }

        public void SetTargetDuration(int roomId, double durationSeconds) => Change(roomId, r => r.TargetDuration = durationSeconds);

        public void StartCircleMoving(int roomId, float moveSpeed) => Change(roomId, r =>
        {
            // A room that ran to its end starts a new run from zero.
            if (r.TargetDuration > 0 && r.Elapsed >= r.TargetDuration)
            {
                r.Elapsed = 0;
            }
            r.Speed = moveSpeed;
            r.Moving = true;
        });

        public void StopCircleMoving(int roomId) => Change(roomId, r => r.Moving = false);

        public void UpdateMoveSpeed(int roomId, float newSpeed) => Change(roomId, r => r.Speed = newSpeed);

        public async Task ResetRoom(int roomId)
        {
            await Send(roomId, r => r.Passes = 0, "OnPassesCountChanged", 0);
            await Send(roomId, r => r.Elapsed = 0, "OnTimerChanged", 0.0);
        }

        public Task UpdateVolume(int roomId, float volume) => Send(roomId, r => r.Volume = volume, "OnVolumeChanged", volume);

        public Task UpdateColor(int roomId, int colorId) => Send(roomId, r => r.ColorId = colorId, "OnColorChanged", colorId);

        public Task UpdateSound(int roomId, int soundId) => Send(roomId, r => r.SoundId = soundId, "OnSoundChanged", soundId);

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            List<Room> rooms;
            lock (_rooms.Gate)
            {
                rooms = _rooms.All.Values.Where(r => r.Members.Contains(Context.ConnectionId)).ToList();
            }
            foreach (var room in rooms)
            {
                await Leave(room);
            }
            await base.OnDisconnectedAsync(exception);
        }

        private static string Group(int roomId) => roomId.ToString();

        private Room Find(int roomId)
        {
            lock (_rooms.Gate)
            {
                return _rooms.All.TryGetValue(roomId, out var room) ? room : throw new HubException($"Комната {roomId} не найдена");
            }
        }

        private void Change(int roomId, Action<Room> change)
        {
            lock (_rooms.Gate)
            {
                change(Find(roomId));
            }
        }

        private Task Send(int roomId, Action<Room> change, string method, object value)
        {
            Change(roomId, change);
            return Clients.Group(Group(roomId)).SendAsync(method, value);
        }

        private async Task Enter(Room room, string reply)
        {
            int count, passes;
            double elapsed;
            lock (_rooms.Gate)
            {
                room.Members.Add(Context.ConnectionId);
                count = room.Members.Count;
                passes = room.Passes;
                elapsed = room.Elapsed;
            }
            await Groups.AddToGroupAsync(Context.ConnectionId, Group(room.Id));
            await Clients.Caller.SendAsync(reply, room.State());
            // The state carries no counters, so the caller is told the room's own passes and time.
            await Clients.Caller.SendAsync("OnPassesCountChanged", passes);
            await Clients.Caller.SendAsync("OnTimerChanged", elapsed);
            await Clients.Group(Group(room.Id)).SendAsync("OnUserCountChanged", count);
        }

        /// <summary>
        /// Takes the caller out of the room; the room goes when nobody is left.
        /// </summary>
        private async Task Leave(Room room)
        {
            int count;
            lock (_rooms.Gate)
            {
                room.Members.Remove(Context.ConnectionId);
                count = room.Members.Count;
                if (count == 0 && _rooms.All.TryGetValue(room.Id, out var current) && current == room)
                {
                    _rooms.All.Remove(room.Id);
                }
            }
            await Groups.RemoveFromGroupAsync(Context.ConnectionId, Group(room.Id));
            await Clients.Group(Group(room.Id)).SendAsync("OnUserCountChanged", count);
        }
    }
}
