/*
 * Audio keyed by the Clip enum: single or looping plays with a volume, stopping the last or every
 * instance of a clip, a settable playlist that can start and stop, separate music and SFX volumes,
 * and direct audio mixer parameters.
 */
namespace GameCore.Services
{
    public enum Clip
    {
        Bike, 
        
        Click,
        Cotton, 
        Door, 
        Kiss, 
        Thunder,
        Car, 
        Notify, 
        Signal, 
        Sms, 
        Tick, 
        Cricket, 
    }

    public interface IAudioService
    {
        void StopAllOfType(Clip type);
        void StopLast(Clip type);
        void SetAudioMixerParameter(string parameterName, float value);
        void Play(Clip type, float volume = 1.0f, bool loop = false);
        
        void SetPlaylist(Clip[] playlist);
        void StartPlaylist();
        void StopPlaylist();
        
        void SetMusicVolume(float volume);
        void SetSfxVolume(float volume);
    }
}
