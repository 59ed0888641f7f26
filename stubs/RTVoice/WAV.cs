// Stand-in for the WWUtils WAV helper: parses a WAV file into the float samples of its left (first) channel.
using UnityEngine;

namespace WWUtils.Audio
{
    public class WAV
    {
        public float[] LeftChannel { get; private set; } = new float[0];
        public int Frequency { get; private set; }

        public WAV(byte[] wav)
        {
            AudioClip clip = wav == null ? null : AudioClip.FromWav(wav);
            if (clip == null) return;
            Frequency = clip.frequency;
            LeftChannel = new float[clip.samples];
            for (int i = 0; i < clip.samples; i++)
                LeftChannel[i] = clip.data[i * clip.channels];
        }
    }
}
