// Stand-in for the WWUtils WAV helper: parses a WAV file into float samples by channel.
using UnityEngine;

namespace WWUtils.Audio
{
    public class WAV
    {
        public float[] LeftChannel { get; private set; } = new float[0];
        public float[] RightChannel { get; private set; }
        public int ChannelCount { get; private set; }
        public int SampleCount { get; private set; }
        public int Frequency { get; private set; }

        public WAV(byte[] wav)
        {
            AudioClip clip = wav == null ? null : AudioClip.FromWav(wav);
            if (clip == null) return;
            ChannelCount = clip.channels;
            SampleCount = clip.samples;
            Frequency = clip.frequency;
            LeftChannel = new float[SampleCount];
            if (ChannelCount == 2) RightChannel = new float[SampleCount];
            for (int i = 0; i < SampleCount; i++)
            {
                LeftChannel[i] = clip.data[i * ChannelCount];
                if (ChannelCount == 2) RightChannel[i] = clip.data[i * 2 + 1];
            }
        }
    }
}
