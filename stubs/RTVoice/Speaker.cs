// Stand-in for the RT-Voice asset (Crosstales.RTVoice), which can't be had here: the voices are
// espeak-ng's (`espeak-ng --voices`), and Speak makes real speech with `espeak-ng --stdout` into an
// AudioClip on the given AudioSource. Only the members that the project calls are here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Crosstales.RTVoice.Model;
using Crosstales.RTVoice.Model.Enum;
using UnityEngine;

namespace Crosstales.RTVoice.Model.Enum
{
    public enum Gender { UNKNOWN, MALE, FEMALE }
}

namespace Crosstales.RTVoice.Model
{
    public class Voice
    {
        public string Name;
        public string Culture;
        public Gender Gender;
        public string Age;
        /// <summary>The espeak-ng voice to ask for with -v.</summary>
        public string Identifier;
    }

    public class Wrapper
    {
        public string Uid;
        public Voice Voice;
    }
}

namespace Crosstales.RTVoice
{
    public static class Speaker
    {
        static List<Voice> voices;
        static readonly List<AudioSource> speaking = new List<AudioSource>();
        static Action voicesReady;
        static int count;

        public static event Action<Wrapper> OnSpeakAudioGenerationStart;
        public static event Action<Wrapper> OnSpeakAudioGenerationComplete;
        /// <summary>Raised once the voices are listed: to a new handler at once when they already are.</summary>
        public static event Action OnVoicesReady
        {
            add { voicesReady += value; if (Voices != null) value(); }
            remove { voicesReady -= value; }
        }

        /// <summary>espeak-ng's voices in its order of priority, read once, each also with its
        /// female variant (+f3); none where espeak-ng is missing.</summary>
        public static List<Voice> Voices
        {
            get
            {
                if (voices != null) return voices;
                var listed = new List<KeyValuePair<int, Voice>>();
                foreach (string line in Run("--voices", out byte[] _).Split('\n').Skip(1))
                {
                    string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (w.Length < 4) continue;
                    string[] ag = w[2].Split('/');
                    listed.Add(new KeyValuePair<int, Voice>(int.Parse(w[0]), new Voice
                    {
                        Identifier = w[1],
                        Name = w[3],
                        Culture = CultureOf(w[1]),
                        Age = ag[0] == "--" ? "" : ag[0],
                        Gender = ag.Length > 1 && ag[1] == "F" ? Gender.FEMALE : ag.Length > 1 && ag[1] == "M" ? Gender.MALE : Gender.UNKNOWN,
                    }));
                }
                voices = listed.OrderBy(p => p.Key).Select(p => p.Value).ToList();
                voices.AddRange(voices.Select(v => new Voice { Identifier = v.Identifier + "+f3", Name = v.Name + "_female", Culture = v.Culture, Age = v.Age, Gender = Gender.FEMALE }).ToList());
                return voices;
            }
        }

        static string CultureOf(string code)
        {
            string[] p = code.Split('-');
            if (p.Length > 1) return p[0] + "-" + p[1].ToUpperInvariant();
            try { return CultureInfo.CreateSpecificCulture(code).Name; }
            catch (Exception) { return code; }
        }

        /// <summary>Speaks the text into a new clip on source (played at once when speakImmediately);
        /// rate, pitch and volume are 1 for the voice's own. Returns the uid of the events it raises.</summary>
        public static string Speak(string text, AudioSource source, Voice voice, bool speakImmediately, float rate, float pitch, float volume, string outputFile, bool forceSSML)
        {
            var wrapper = new Wrapper { Uid = "rtv" + (++count), Voice = voice };
            OnSpeakAudioGenerationStart?.Invoke(wrapper);
            string args = "--stdout -s " + (int)(175 * rate) + " -p " + Mathf.Clamp((int)(50 * pitch), 0, 99) + " -a " + Mathf.Clamp((int)(100 * volume), 0, 200);
            if (voice != null) args += " -v " + voice.Identifier;
            Run(args + " \"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"", out byte[] wav);
            AudioClip clip = AudioClip.FromWav(wav);
            if (source != null && clip != null)
            {
                clip.name = wrapper.Uid;
                source.clip = clip;
                if (speakImmediately) { source.Play(); speaking.Add(source); }
            }
            OnSpeakAudioGenerationComplete?.Invoke(wrapper);
            return wrapper.Uid;
        }

        /// <summary>Stops every voice that Speak started.</summary>
        public static void Silence()
        {
            foreach (AudioSource s in speaking) if (s != null) s.Stop();
            speaking.Clear();
        }

        static string Run(string args, out byte[] output)
        {
            output = new byte[0];
            try
            {
                var psi = new ProcessStartInfo("espeak-ng", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                using (Process p = Process.Start(psi))
                using (var m = new System.IO.MemoryStream())
                {
                    p.StandardOutput.BaseStream.CopyTo(m);
                    p.WaitForExit();
                    output = m.ToArray();
                    return System.Text.Encoding.UTF8.GetString(output);
                }
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                UnityEngine.Debug.Log("espeak-ng: " + e.Message);
                return "";
            }
        }
    }
}

namespace Crosstales.RTVoice.Util
{
    public static class WavMaster
    {
        /// <summary>The clip as a 16-bit PCM WAV file.</summary>
        public static byte[] FromAudioClip(AudioClip clip)
        {
            var samples = new float[clip.samples * clip.channels];
            clip.GetData(samples, 0);
            var m = new System.IO.MemoryStream();
            var w = new System.IO.BinaryWriter(m);
            w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples.Length * 2);
            w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt ")); w.Write(16); w.Write((short)1); w.Write((short)clip.channels);
            w.Write(clip.frequency); w.Write(clip.frequency * clip.channels * 2); w.Write((short)(clip.channels * 2)); w.Write((short)16);
            w.Write(System.Text.Encoding.ASCII.GetBytes("data")); w.Write(samples.Length * 2);
            foreach (float s in samples) w.Write((short)(Mathf.Clamp(s, -1f, 1f) * 32767));
            w.Flush();
            return m.ToArray();
        }
    }
}
