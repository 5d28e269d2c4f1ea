/*
 * Client-side facade over a SignalR room hub. It connects lazily, exposes room data as reactive
 * properties and subjects for UI code to observe, and forwards room commands to SignalRClient
 * tagged with the current RoomId. ConnectAsync runs on initialize, and again before create, join,
 * exit, password and room-list calls whenever _isConnected is false; those calls return false or
 * an empty list if still not connected. Hub callbacks write straight into the properties, not
 * necessarily on Unity's main thread, which is why observers use ObserveOnMainThread.
 */
using System;
using System.Collections.Generic;
using Core.LoopSystem;
using Core.Services;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using XNode;

namespace Game.Services
{
    public class AppService : Service, IAppService
    {
        private readonly IInternetCheckService _internetCheckService;

        /// <summary>
        /// Set from the argument on a successful create or join, overwritten by room-state pushes
        /// from the hub, and reset to 0 after a successful exit.
        /// </summary>
        public int RoomId { get; private set; }

        public IReactiveProperty<float> CurrentSpeed { get; } = new ReactiveProperty<float>(1f);
        public IReactiveProperty<bool> IsLocalSoundMuted { get; } = new ReactiveProperty<bool>(false);
        public IReactiveProperty<bool> IsSelectedSounds { get; } = new ReactiveProperty<bool>(true);
        public IReactiveProperty<int> PassesCount { get; } = new ReactiveProperty<int>();
        public IReactiveProperty<double> ElapsedTime { get; } = new ReactiveProperty<double>();
        public IReactiveProperty<int> CurrentColor { get; } = new ReactiveProperty<int>();
        public IReactiveProperty<int> CurrentSoundId { get; } = new ReactiveProperty<int>();
        public IReactiveProperty<float> CurrentVolume { get; } = new ReactiveProperty<float>(1);
        public IReactiveProperty<int> UserCount { get; } = new ReactiveProperty<int>(0);
        public IReactiveProperty<string> Error { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// Subjects carry one-off events, unlike the reactive properties above, which replay their
        /// current value to new subscribers.
        /// </summary>
        public Subject<Unit> OnBounce { get; } = new();
        public Subject<Unit> OnEndTime { get; } = new();
        public Subject<float> OnSyncState { get; } = new();
        
        /// <summary>
        /// Created once with the service; each ConnectAsync on it rebuilds the underlying hub
        /// connection.
        /// </summary>
        private SignalRClient _signalR = new();
        /// <summary>
        /// Set only after SignalRClient.ConnectAsync returns without throwing, and not cleared
        /// anywhere in this class.
        /// </summary>
        private bool _isConnected;

        public AppService(IInternetCheckService internetCheckService)
        {
            _internetCheckService = internetCheckService;
        }

        protected override async UniTask OnInitializeAsync()
        {
            await ConnectAsync();
            await base.OnInitializeAsync();
        }

        public async UniTask<bool> HasPassword(int roomId)
        {
            if (!_isConnected)
            {
                await ConnectAsync();
            }
            if (!_isConnected)
            {
                return false;
            }
            return await _signalR.HasPassword(roomId);
        }
        
        public async UniTask SetTargetDuration(double durationSeconds)
        {
            await _signalR.SetTargetDuration(RoomId, durationSeconds);
        }
        
        private async UniTask ConnectAsync()
        {
            // The internet check runs before the _isConnected check, so a failed check reports the
            // offline message even when already connected.
            if (!await _internetCheckService.IsInternetAvailable())
            {
                Error.Value = "Нет соединения с интернетом";
                return;
            }

            if (_isConnected) return;
            try
            {
                await _signalR.ConnectAsync();
                // Callbacks are assigned rather than added, so repeated connects replace the
                // handlers instead of stacking them.
                SubscribeToHubEvents();
                _isConnected = true;
            }
            catch (Exception ex)
            {
                Error.Value = ex.Message;
            }
        }

        private void SubscribeToHubEvents()
        {
            _signalR.OnBounce = () => OnBounce.OnNext(Unit.Default);
            _signalR.OnEndTime = () => OnEndTime.OnNext(Unit.Default);
            _signalR.OnPassesCountChanged = count => PassesCount.Value = count;
            _signalR.OnTimerChanged = seconds => ElapsedTime.Value = seconds;
            _signalR.OnVolumeChanged = vol => CurrentVolume.Value = vol;
            _signalR.OnColorChanged = color => CurrentColor.Value = color;
            _signalR.OnSoundChanged = sound => CurrentSoundId.Value = sound;

            // Created, joined and exited notifications all overwrite the local room id, colour,
            // sound and volume with the pushed state.
            _signalR.OnRoomCreated = ApplyRoomState;
            _signalR.OnJoinedRoom = ApplyRoomState;
            _signalR.OnExitedRoom = ApplyRoomState;

            _signalR.OnSyncState = position => OnSyncState.OnNext(position);
            _signalR.OnError = msg => Error.Value = msg;
            _signalR.OnUserCountChanged = count => UserCount.Value = count;
        }

        private void ApplyRoomState(RoomState state)
        {
            RoomId = state.Id;
            CurrentColor.Value = state.ColorId;
            CurrentSoundId.Value = state.SoundId;
            CurrentVolume.Value = state.Volume;
        }

        public async UniTask<bool> TryCreateRoom(int roomId, string password = null)
        {
            if (!_isConnected)
            {
                await ConnectAsync();
            }

            if (!_isConnected)
            {
                return false;
            }

            // Only the id and password are filled in; ColorId and SoundId go out as 0 and Volume
            // as 1.
            var state = new RoomState { Id = roomId, Password = password };
            var result = await _signalR.CreateRoom(state);

            if (result)
            {
                // On success the room id comes from the argument, not from the server.
                RoomId = roomId;
            }

            return result;
        }

        public async UniTask<bool> TryJoinRoom(int roomId, string password = null)
        {
            if (!_isConnected)
            {
                await ConnectAsync();
            }

            if (!_isConnected)
            {
                return false;
            }
            var result = await _signalR.JoinRoom(roomId, password);
            if (result)
            {
                RoomId = roomId;
            }
            return result;
        }

        public async UniTask<bool> TryExitRoom(int roomId)
        {
            if (!_isConnected)
            {
                await ConnectAsync();
            }

            if (!_isConnected)
            {
                return false;
            }
            var result = await _signalR.ExitRoom(roomId);
            if (result)
            {
                // After this, commands that use RoomId target room 0 until another room is set.
                RoomId = 0;
            }
            return result;
        }
        
        public async UniTask<List<int>> GetAvailableRoomsAsync()
        {
            if (!_isConnected)
                await ConnectAsync();
            
            if (!_isConnected)
                return new List<int>();

            return await _signalR.GetAvailableRoomsAsync();
        }
        
        /// <summary>
        /// Movement and settings commands skip the connection check and use the current RoomId;
        /// failures come back through the client's OnError callback.
        /// </summary>
        public async UniTask StartMoving(float moveSpeed)
        {
            await _signalR.StartCircleMoving(RoomId, moveSpeed);
        }

        public async UniTask StopMoving()
        {
            await _signalR.StopCircleMoving(RoomId);
        }

        public async UniTask UpdateMoveSpeed(float newSpeed)
        {
            await _signalR.UpdateMoveSpeed(RoomId, newSpeed);
        }

        public async UniTask ResetCounters()
        {
            await _signalR.ResetCounters(RoomId);
        }

        public async UniTask UpdateVolume(float volume)
        {
            await _signalR.UpdateVolume(RoomId, volume);
        }

        public async UniTask UpdateColor(int colorId)
        {
            await _signalR.UpdateColor(RoomId, colorId);
        }

        public async UniTask UpdateSound(int soundId)
        {
            await _signalR.UpdateSound(RoomId, soundId);
        }

        protected override UniTask OnDeinitializeAsync()
        {
            // Disposal blocks until the hub connection has been disposed.
            _signalR?.Dispose();
            return base.OnDeinitializeAsync();
        }
    }

    /// <summary>
    /// Payload exchanged with the hub for room creation and room-state notifications; Volume
    /// defaults to 1, so a new state is at full volume.
    /// </summary>
    public class RoomState
    {
        public int Id { get; set; }
        public int ColorId { get; set; }
        public int SoundId { get; set; }
        public string Password { get; set; }
        public float Volume { get; set; } = 1;
    }
}
