/*
 * Shared-room app state and commands. Creating, joining, exiting, checking for a password and
 * listing rooms each report success asynchronously. Shared counters and settings are exposed as
 * reactive properties. Subjects push bounce, end-of-time and sync events, and the remaining async
 * methods change timing, motion, volume, color and sound.
 */
using System.Collections.Generic;
using Core.StatsSystem;
using Cysharp.Threading.Tasks;
using UniRx;

namespace Game.Services
{
    public interface IAppService
    {
        int RoomId { get; }
        IReactiveProperty<bool> IsLocalSoundMuted { get; }

        IReactiveProperty<int> PassesCount { get; }
        IReactiveProperty<double> ElapsedTime { get; }
        IReactiveProperty<int> CurrentColor { get; }
        IReactiveProperty<int> CurrentSoundId { get; }
        IReactiveProperty<float> CurrentVolume { get; }
        IReactiveProperty<int> UserCount { get; }
        IReactiveProperty<string> Error { get; }
        IReactiveProperty<bool> IsSelectedSounds { get; }

        /// <summary>
        /// Subjects only emit events and keep no current value, unlike the reactive properties
        /// above, which hold the last value set.
        /// </summary>
        public Subject<Unit> OnBounce { get; }
        public Subject<Unit> OnEndTime { get; }
        public Subject<float> OnSyncState { get; }

        UniTask<bool> TryCreateRoom(int roomId, string password = null);
        UniTask<bool> TryJoinRoom(int roomId, string password = null);
        UniTask<bool> TryExitRoom(int roomId);
        UniTask<bool> HasPassword(int roomId);
        UniTask<List<int>> GetAvailableRoomsAsync();
        
        UniTask SetTargetDuration(double durationSeconds);
        UniTask StartMoving(float moveSpeed);
        UniTask StopMoving();
        UniTask ResetCounters();
        UniTask UpdateVolume(float volume);
        UniTask UpdateMoveSpeed(float newSpeed);
        UniTask UpdateColor(int colorId);
        UniTask UpdateSound(int soundId);
    }
}
