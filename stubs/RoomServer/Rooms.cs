// Stand-in for the game's room server: the rooms, their settings, members and the moving circle.
using System;
using System.Collections.Generic;

namespace RoomServer
{
    /// <summary>
    /// The wire form of a room, as the client's RoomState; replies never carry the password.
    /// </summary>
    public class RoomState
    {
        public int Id { get; set; }
        public int ColorId { get; set; }
        public int SoundId { get; set; }
        public string Password { get; set; }
        public float Volume { get; set; } = 1;
    }

    public class Room
    {
        public int Id;
        public string Password;
        public int ColorId;
        public int SoundId;
        public float Volume = 1;
        public float Speed = 1;
        public double TargetDuration;
        public readonly HashSet<string> Members = new HashSet<string>();
        public bool Moving;
        public double Position;
        public int Direction = 1;
        public int Passes;
        public double Elapsed;

        public RoomState State() => new RoomState { Id = Id, ColorId = ColorId, SoundId = SoundId, Volume = Volume };

        /// <summary>
        /// Moves the circle by dt seconds, bouncing between 0 and 1, and adds the messages for the room to send.
        /// </summary>
        public void Advance(double dt, List<(string Method, object[] Args)> sends)
        {
            var end = false;
            Elapsed += dt;
            if (TargetDuration > 0 && Elapsed >= TargetDuration)
            {
                dt -= Elapsed - TargetDuration;
                Elapsed = TargetDuration;
                end = true;
            }
            Position += Direction * Speed * dt;
            while (Position > 1 || Position < 0)
            {
                Position = Position > 1 ? 2 - Position : -Position;
                Direction = -Direction;
                Passes++;
                sends.Add(("OnBounce", Array.Empty<object>()));
                sends.Add(("OnPassesCountChanged", new object[] { Passes }));
            }
            sends.Add(("OnSyncState", new object[] { (float)Position }));
            sends.Add(("OnTimerChanged", new object[] { Elapsed }));
            if (end)
            {
                Moving = false;
                sends.Add(("OnEndTime", Array.Empty<object>()));
            }
        }
    }

    /// <summary>
    /// Every room by number; all access holds Gate.
    /// </summary>
    public class Rooms
    {
        public readonly object Gate = new object();
        public readonly Dictionary<int, Room> All = new Dictionary<int, Room>();
    }
}
