using WindowsApi;

// Stand-in for Windows Core Audio as the NAudio package wraps it: the default render endpoint's
// volume and mute are $STUB_STATE/volume (0-100) and $STUB_STATE/mute (0/1), and a change of either
// raises OnVolumeNotification on a thread of its own, as Core Audio does.
namespace NAudio.CoreAudioApi
{
    public enum DataFlow { Render }

    public enum Role { Multimedia }

    public delegate void AudioEndpointVolumeNotificationDelegate(AudioVolumeNotificationData data);

    public class AudioVolumeNotificationData
    {
        public float MasterVolume { get; private set; }
        public bool Muted { get; private set; }

        internal AudioVolumeNotificationData(float masterVolume, bool muted)
        {
            MasterVolume = masterVolume;
            Muted = muted;
        }
    }

    public class MMDeviceEnumerator
    {
        public MMDevice GetDefaultAudioEndpoint(DataFlow dataFlow, Role role)
        {
            return new MMDevice();
        }
    }

    public class MMDevice
    {
        public AudioEndpointVolume AudioEndpointVolume { get; } = new AudioEndpointVolume();
    }

    public class AudioEndpointVolume
    {
        public event AudioEndpointVolumeNotificationDelegate OnVolumeNotification;

        internal AudioEndpointVolume()
        {
            State.Watch(new[] { "volume", "mute" }, () => OnVolumeNotification?.Invoke(new AudioVolumeNotificationData(MasterVolumeLevelScalar, Mute)));
        }

        public float MasterVolumeLevelScalar
        {
            get { return State.ReadInt("volume", 0) / 100f; }
        }

        public bool Mute
        {
            get { return State.ReadInt("mute", 0) == 1; }
        }
    }
}
