/*
 * Thin wrapper over an ASP.NET Core SignalR HubConnection. ConnectAsync builds a connection to the
 * configured hub URL, maps named server messages onto the public Action fields and starts it. Each
 * command method invokes a hub method by name and catches any exception, reporting its message
 * through OnError and returning a neutral result: false, an empty list or nothing. The handlers
 * read the Action fields at call time, so fields reassigned after connecting take effect for later
 * messages.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Game.Configs;
using Microsoft.AspNetCore.SignalR.Client;
using UnityEngine;

namespace Game.Services
{
    public class SignalRClient : IDisposable
    {
        /// <summary>
        /// Replaced on every ConnectAsync, after the previous connection is stopped.
        /// </summary>
        private HubConnection _connection;

        /// <summary>
        /// Callback fields are set by the owner and may be null; the hub handlers use ?.Invoke, so
        /// unset ones are skipped.
        /// </summary>
        public Action<float> OnSyncState;
        public Action OnBounce;
        public Action<int> OnPassesCountChanged;
        public Action<double> OnTimerChanged;
        public Action<float> OnVolumeChanged;
        public Action<int> OnColorChanged;
        public Action<int> OnSoundChanged;
        public Action<RoomState> OnRoomCreated;
        public Action<RoomState> OnJoinedRoom;
        public Action<RoomState> OnExitedRoom;
        public Action<string> OnError;
        public Action<int> OnUserCountChanged;
        public Action OnEndTime;

        public async UniTask ConnectAsync()
        {
            if (_connection != null)
            {
                await _connection.StopAsync();
            }

            _connection = new HubConnectionBuilder()
                .WithUrl(GameConfigUtil.GameConfiguration.RoomHubUrl)
                .Build();

            // Registering before StartAsync means messages sent as soon as the connection opens
            // already have a handler.
            RegisterHubEvents();

            try
            {

                await _connection.StartAsync();
                Debug.Log("[SignalRClient] Connected.");
            }
            catch (Exception ex)
            {
                // A failed start is reported through OnError instead of being rethrown, so the
                // caller's await completes normally.
                OnError?.Invoke(ex.Message);
            }
        }

        private void RegisterHubEvents()
        {
            // Hub method names are string keys that must match the server's; the room-state and
            // error messages use names without the On prefix.
            _connection.On("OnBounce", () => OnBounce?.Invoke());
            _connection.On("OnEndTime", () => OnEndTime?.Invoke());
            _connection.On<int>("OnPassesCountChanged", count => OnPassesCountChanged?.Invoke(count));
            _connection.On<double>("OnTimerChanged", seconds => OnTimerChanged?.Invoke(seconds));
            _connection.On<float>("OnVolumeChanged", vol => OnVolumeChanged?.Invoke(vol));
            _connection.On<int>("OnColorChanged", color => OnColorChanged?.Invoke(color));
            _connection.On<int>("OnSoundChanged", sound => OnSoundChanged?.Invoke(sound));

            // The SignalR protocol deserializes RoomState from the message payload.
            _connection.On<RoomState>("RoomCreated", room => OnRoomCreated?.Invoke(room));
            _connection.On<RoomState>("JoinedRoom", room => OnJoinedRoom?.Invoke(room));
            _connection.On<RoomState>("ExitedRoom", room => OnExitedRoom?.Invoke(room));

            _connection.On<string>("Error", error => OnError?.Invoke(error));
            _connection.On<int>("OnUserCountChanged", count => OnUserCountChanged?.Invoke(count));

            _connection.On<float>("OnSyncState", position => OnSyncState?.Invoke(position));
        }

        public async UniTask<bool> HasPassword(int roomId)
        {
            try
            {
                // Any failure, including a missing connection, is returned as false, the same
                // value as "no password".
                return await _connection.InvokeAsync<bool>("HasPassword", roomId);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
                return false;
            }
        }
        
        public async UniTask SetTargetDuration(int roomId, double durationSeconds)
        {
            try
            {
                await _connection.InvokeAsync(
                    "SetTargetDuration",
                    roomId,
                    durationSeconds
                );
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
            }
        }

        public async UniTask<bool> CreateRoom(RoomState room)
        {
            try
            {
                // The hub returns nothing here, so true means only that the invocation didn't
                // throw.
                await _connection.InvokeAsync("CreateRoom", room);
                return true;
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
                return false;
            }
        }

        public async UniTask<bool> JoinRoom(int roomId, string password = null)
        {
            try
            {
                // The server's bool is passed through; a thrown error also gives false.
                return await _connection.InvokeAsync<bool>("JoinRoom", roomId, password);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
                return false;
            }
        }

        public async UniTask<bool> ExitRoom(int roomId)
        {
            try
            {
                // As with CreateRoom, success means only that the invocation completed without an
                // exception.
                await _connection.InvokeAsync("ExitRoom", roomId);
                return true;
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
                return false;
            }
        }

        public async UniTask StartCircleMoving(int roomId, float moveSpeed)
        {
            try
            {
                await _connection.InvokeAsync("StartCircleMoving", roomId, moveSpeed);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
            }
        }

        public async UniTask StopCircleMoving(int roomId)
        {
            try
            {
                await _connection.InvokeAsync("StopCircleMoving", roomId);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
            }
        }

        public async UniTask ResetCounters(int roomId)
        {
            try
            {
                // The local name ResetCounters maps to the hub method ResetRoom.
                await _connection.InvokeAsync("ResetRoom", roomId);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
            }
        }

        public async UniTask UpdateVolume(int roomId, float volume)
        {
            try
            {
                await _connection.InvokeAsync("UpdateVolume", roomId, volume);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
            }
        }

        public async UniTask UpdateColor(int roomId, int colorId)
        {
            try
            {
                await _connection.InvokeAsync("UpdateColor", roomId, colorId);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
            }
        }

        public async UniTask UpdateSound(int roomId, int soundId)
        {
            try
            {
                await _connection.InvokeAsync("UpdateSound", roomId, soundId);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
            }
        }

        public async UniTask UpdateMoveSpeed(int roomId, float newSpeed)
        {
            try
            {
                await _connection.InvokeAsync("UpdateMoveSpeed", roomId, newSpeed);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
            }
        }

        public async UniTask<List<int>> GetAvailableRoomsAsync()
        {
            try
            {
                // The hub must reply with a list of integer room ids; on failure an empty list is
                // returned instead.
                return await _connection.InvokeAsync<List<int>>("GetRooms");
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
                return new List<int>();
            }
        }

        public void Dispose()
        {
            // DisposeAsync is waited on synchronously, which blocks the calling thread until the
            // connection shuts down.
            _connection?.DisposeAsync().AsTask().Wait();
        }
    }
}
