// Stand-in for Accord.DirectSound's AudioDeviceCollection: the sound devices of a category. There
// is no DirectSound (and no sound device) here, so it lists none, and screen recording goes
// without sound.
using System.Collections;
using System.Collections.Generic;

namespace Accord.DirectSound
{
    public enum AudioDeviceCategory
    {
        Output
    }

    public class AudioDeviceInfo
    {
        private readonly string description;

        internal AudioDeviceInfo(string description)
        {
            this.description = description;
        }

        public override string ToString()
        {
            return description;
        }
    }

    public class AudioDeviceCollection : IEnumerable<AudioDeviceInfo>
    {
        private readonly List<AudioDeviceInfo> devices = new List<AudioDeviceInfo>();

        public AudioDeviceCollection(AudioDeviceCategory category)
        {
        }

        public IEnumerator<AudioDeviceInfo> GetEnumerator()
        {
            return devices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
