/*
 * Drives the narrator's speech through one-line commands and whole scripts on a fresh scene from
 * Scene.Build, and reads the results back through RTVoice's audio-generation event, the
 * AudioSource on the object named TTSRtvoice, the subtitle text, the lip-sync value and the
 * script's line number. Each test builds its own scene before issuing any command.
 */
using System;
using System.Collections.Generic;
using Crosstales.RTVoice;
using Crosstales.RTVoice.Model;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpeechTests
{
    const string Long = "This sentence is long enough to keep the narrator talking for a while";

    /// <summary>
    /// GameObject.Find returns the first active object with this name, so a renamed source no
    /// longer matches; with no match, GetComponent throws instead of returning null.
    /// </summary>
    static AudioSource Voice() { return GameObject.Find("TTSRtvoice").GetComponent<AudioSource>(); }

    [Fact]
    public void SetvoiceChoosesTheBestScoringVoice()
    {
        ZTvmlengine teg = Scene.Build();
        var used = new List<Voice>();
        // One voice is recorded per generated clip, so used[i] belongs to the i-th talk below; the
        // finally removes the handler so later tests do not append to this list.
        Action<Wrapper> record = w => used.Add(w.Voice);
        Speaker.OnSpeakAudioGenerationStart += record;
        try
        {
            // A language code, a quoted culture with a gender, a voice name, a gender alone and a
            // language word, checked in the same order at used[0] to used[4].
            foreach (string type in new[] { "ja", "\"en-us, female\"", "English_(Great_Britain)", "female", "english" })
            {
                teg.playOnelinetvml("narration:setvoice(name=narrator,voicetype=" + type + ",speed=1.5)");
                teg.playOnelinetvml("narration:talk(name=narrator,text=hello,speed=-1,wait=no)");
            }
        }
        finally { Speaker.OnSpeakAudioGenerationStart -= record; }
        Assert.Equal("ja-JP", used[0].Culture);
        Assert.Equal("en-US", used[1].Culture);
        Assert.Equal(Crosstales.RTVoice.Model.Enum.Gender.FEMALE, used[1].Gender);
        Assert.Equal("English_(Great_Britain)", used[2].Name);
        // Assert.Same expects the first female entry in Speaker.Voices, and below the first en-US
        // entry, so ties go to list order.
        Assert.Same(Speaker.Voices.Find(v => v.Gender == Crosstales.RTVoice.Model.Enum.Gender.FEMALE), used[3]);
        Assert.Same(Speaker.Voices.Find(v => v.Culture == "en-US"), used[4]);
    }

    [Fact]
    public void TalkSpeaksAtTheVoiceRateTimesTheAdjustment()
    {
        ZTvmlengine teg = Scene.Build();
        // The source is renamed after its clip is read so that the next Voice call finds the
        // source of the next line.
        Func<string, float> length = line => { teg.playOnelinetvml(line); AudioSource v = Voice(); v.name = "spoken"; return v.clip.length; };
        teg.playOnelinetvml("narration:setvoice(name=narrator,voicetype=en,speed=2)");
        float fast = length("narration:talk(name=narrator,text=" + Long + ",speed=2)");
        float slow = length("narration:talk(name=narrator,text=" + Long + ",speed=0.5)");
        // With no speed given, talk takes the voice's speed of 2 and matches the fast clip to two
        // decimal places.
        Assert.Equal(fast, length("narration:talk(name=narrator,text=" + Long + ")"), 2);
        teg.adjustTtsSpeed(4);
        // The adjustment multiplies the line's speed: 0.5 times 4 gives 2, the same as the fast
        // clip.
        Assert.Equal(fast, length("narration:talk(name=narrator,text=" + Long + ",speed=0.5)"), 2);
        // Speed 0.5 is a quarter of 2, so its clip should run more than twice as long.
        Assert.True(slow > 2 * fast, slow + " s against " + fast + " s");
    }

    [Fact]
    public void TalkSpeaksShowsTheCaptionAndHoldsTheScript()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript("narration:talk(name=narrator,text=Hello there and good evening,caption=Hi,speed=1,wait=yes)\nwait(time=1)");
        Engine.RunFrame();
        AudioSource voice = Voice();
        float length = voice.clip.length;
        Assert.True(length > 0.5f, "speech of " + length + " s");
        Assert.True(voice.isPlaying);
        TtsRTVoice tts = GameObject.Find("narrator").GetComponent<TtsRTVoice>();
        float lipsync = 0;
        // Stepping stops 0.1 s short of the clip's end, so every checked frame still falls inside
        // the speech.
        for (float t = 0; t < length - 0.1f; t += Time.deltaTime)
        {
            Engine.RunFrame();
            lipsync = Math.Max(lipsync, tts.GetLipsync());
            Assert.Equal(1, teg.getLinenumber());
            Assert.Equal("Hi", Scene.Subtitle(teg));
        }
        Assert.True(lipsync > 0.05f, "lip sync " + lipsync);
        // This runs past the end of the clip, after which the script moves on, the caption goes
        // and lip sync drops to 0.
        Engine.Run(0.3f);
        Assert.Equal(2, teg.getLinenumber());
        Assert.Null(Scene.Subtitle(teg));
        Assert.Equal(0, tts.GetLipsync());
    }

    [Fact]
    public void SetcaptionStylesAndTimesLaterCaptions()
    {
        ZTvmlengine teg = Scene.Build();
        // Percentages are of a 1920x1080 screen: fontsize 10% gives 108, x 10% gives 192, y 20%
        // gives 216 (plus half the text height), width 50% gives 960 and height 30% gives 324;
        // transparency 0% gives alpha 1.
        teg.playOnelinetvml("setcaption(displaytime=1,color=#ff0000,fontsize=10%,x=10%,y=20%,width=50%,height=30%,textboxcolor=#0000ff,textboxtransparency=0%)");
        teg.playOnelinetvml("narration:talk(name=narrator,text=" + Long + ",caption=Styled,speed=1,wait=no)");
        Text text = teg.GetComponent<ZDrawing>().textplane;
        Assert.Equal("Styled", Scene.Subtitle(teg));
        Assert.Equal(Color.red, text.color);
        Assert.Equal(108, text.fontSize);
        Assert.Equal(new Vector2(192, 216 + text.preferredHeight / 2), text.rectTransform.anchoredPosition);
        Assert.Equal(new Vector2(960, 324), text.rectTransform.sizeDelta);
        Assert.Equal(new Color(0, 0, 1, 1), text.transform.parent.GetComponentInChildren<Image>().color);
        // displaytime=1 hides the caption after 1 s, while the long speech is still playing.
        Engine.Run(1.2f);
        Assert.True(Voice().isPlaying);
        Assert.Null(Scene.Subtitle(teg));

        // displaytime=-1 keeps the caption up until captionout.
        teg.playOnelinetvml("setcaption(displaytime=-1)");
        teg.playOnelinetvml("narration:talk(name=narrator,text=Kept,speed=1,wait=no)");
        Engine.Run(3);
        Assert.Equal("Kept", Scene.Subtitle(teg));
        teg.playOnelinetvml("captionout()");
        Assert.Null(Scene.Subtitle(teg));

        // switch=off suppresses talk captions, but super:subtitle still writes to the same text.
        teg.playOnelinetvml("setcaption(switch=off,displaytime=-1)");
        teg.playOnelinetvml("narration:talk(name=narrator,text=Unseen,speed=1,wait=no)");
        Assert.Null(Scene.Subtitle(teg));
        teg.playOnelinetvml("super:subtitle(text=Still shown)");
        Assert.Equal("Still shown", Scene.Subtitle(teg));
    }

    [Fact]
    public void StopAndStepCutSpeechShort()
    {
        ZTvmlengine teg = Scene.Build();
        string script = "narration:talk(name=narrator,text=" + Long + ",speed=1,wait=yes)\nwait(time=5)";
        teg.playScript(script);
        Engine.Run(0.5f);
        AudioSource voice = Voice();
        Assert.True(voice.isPlaying);
        // Stop silences the voice, ends the narrator's talk and resets the line number to 0.
        teg.stop();
        Engine.RunFrame();
        Assert.False(voice.isPlaying);
        Assert.False(GameObject.Find("narrator").GetComponent<ZNarrator>().IsTalk());
        Assert.Equal(0, teg.getLinenumber());

        teg.playScript(script);
        Engine.Run(0.5f);
        Assert.Equal(1, teg.getLinenumber());
        teg.stepForwardLine();
        Engine.Run(3 / 60f);
        Assert.Equal(2, teg.getLinenumber());
    }
}
