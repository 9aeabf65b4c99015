/*
 * Drives the app's scripts through a Scene built fresh for each test and checks what a user would
 * see and hear. The tests cover pad playback and its voice limit, the sample and preset steppers,
 * reset, recording to WAV files and the purchase handler. The constructor points
 * persistentDataPath at a new temp folder, builds the scene and runs one frame; Dispose deletes
 * that folder, so one test's recordings never reach another. Time moves only through Scene.Tap,
 * Scene.Wait and EngineHost.Frame, so timings count frames of 1/60 s rather than wall time, except
 * in the threaded stop test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scripts and the engine keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs of ../shared/jobs.md, through the scene that the program builds and taps on its buttons.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// A clip's name is one of these plus its sample index, such as Kick0 or Snare1, for pads 0 to
    /// 5.
    /// </summary>
    static readonly string[] Names = { "Kick", "Snare", "Hat", "Clap", "Tom", "Bass" };
    readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly Scene _scene;

    public JobTests()
    {
        // Set before Build, so anything the scripts read from it in Awake or Start already sees
        // the test's folder.
        Application.persistentDataPath = _folder;
        _scene = Scene.Build();
        EngineHost.Frame(Scene.FrameTime);
    }

    public void Dispose()
    {
        if (Directory.Exists(_folder))
            Directory.Delete(_folder, true);
    }

    string Clip(int pad)
    {
        return _scene.Voices[pad, 0].clip.name;
    }

    string Recording()
    {
        // Single throws unless the folder holds exactly one recording, so each test that calls
        // this must record once.
        return Directory.GetFiles(Path.Combine(_folder, "Beat Pads Maker")).Single();
    }

    /// <summary>
    /// Builds a 16-bit PCM file with a 44-byte header: the RIFF size is 36 plus the data bytes, the
    /// fmt chunk is 16 bytes, the byte rate is rate × channels × 2 and the block align is channels
    /// × 2. For example, four samples give a RIFF size of 44 and a data size of 8.
    /// </summary>
    static byte[] Wav(short channels, int rate, short[] samples)
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream, Encoding.ASCII);
        writer.Write("RIFF".ToCharArray());
        writer.Write(36 + samples.Length * 2);
        writer.Write("WAVEfmt ".ToCharArray());
        writer.Write(16);
        writer.Write((short)1);
        writer.Write(channels);
        writer.Write(rate);
        writer.Write(rate * channels * 2);
        writer.Write((short)(channels * 2));
        writer.Write((short)16);
        writer.Write("data".ToCharArray());
        writer.Write(samples.Length * 2);
        foreach (var sample in samples)
            writer.Write(sample);
        return stream.ToArray();
    }

    [Fact]
    public void TappingAPadPlaysItsClipAndShowsEightFxFramesThenHides()
    {
        var image = _scene.Effects[2].GetComponent<Image>();
        double tapped = EngineHost.Now;
        Scene.Tap(_scene.PadButtons[2]);
        Assert.True(_scene.Voices[2, 0].isPlaying);
        Assert.False(_scene.Voices[2, 1].isPlaying);
        var shown = new List<Sprite>();
        // The one-second bound stops the loop if the image never hides.
        while (image.enabled && EngineHost.Now - tapped < 1)
        {
            if (!shown.Contains(image.sprite))
                shown.Add(image.sprite);
            EngineHost.Frame(Scene.FrameTime);
        }
        // Each distinct sprite seen is added once, in order, so this checks that every frame was
        // shown in sequence and nothing else was.
        Assert.Equal(_scene.Effects[2].frames, shown);
        // 0.32 to 0.4 s is about 19 to 24 frames of 1/60 s.
        Assert.InRange(EngineHost.Now - tapped, 0.32, 0.4);
    }

    [Fact]
    public void ASeventhTapWhileSixVoicesSoundRestartsVoiceZero()
    {
        // Six taps one frame apart start every voice of pad 0 while all of them are still
        // sounding.
        for (int i = 0; i < 6; i++)
            Scene.Tap(_scene.PadButtons[0]);
        for (int j = 0; j < 6; j++)
            Assert.True(_scene.Voices[0, j].isPlaying);
        Scene.Tap(_scene.PadButtons[0]);
        // After the seventh tap's frame, restarted voice 0 has played 1/60 s and voice 5 has
        // played 2/60 s; without the restart, voice 0 would be at 7/60 s.
        Assert.True(_scene.Voices[0, 0].time < _scene.Voices[0, 5].time);
    }

    [Fact]
    public void AnOutOfRangePadIsLoggedNotThrown()
    {
        var log = new StringWriter();
        var console = Console.Out;
        // Redirected because Debug.Log writes to standard output here.
        Console.SetOut(log);
        try
        {
            AudioPlayer.PlayPad(6);
            AudioPlayer.SetPadSound(-1, null);
        }
        finally
        {
            Console.SetOut(console);
        }
        // \r is removed so the check holds whether WriteLine ends lines with \r\n or \n.
        Assert.Equal("There are no such padNumber\nThere are no such padNumber\n", log.ToString().Replace("\r", ""));
    }

    [Fact]
    public void SampleStepperLoadsTheNextSampleOntoItsPadOnly()
    {
        Scene.Tap(_scene.SampleSteppers[1, 1]);
        Assert.Equal("Snare1", Clip(1));
        // Checking the last voice as well as the first shows that the new clip reached more than
        // voice 0.
        Assert.Equal("Snare1", _scene.Voices[1, 5].clip.name);
        Assert.Equal("Kick0", Clip(0));
        Assert.Equal("Hat0", Clip(2));
        Assert.True(_scene.SampleSteppers[1, 0].interactable);
    }

    [Fact]
    public void StepperEndsAreFadedAndIgnoreTaps()
    {
        var prev = _scene.SampleSteppers[0, 0];
        var next = _scene.SampleSteppers[0, 1];
        Assert.False(prev.interactable);
        // 70 of 255 is the faded alpha, about 0.27; rounding to an int avoids comparing floats
        // exactly.
        Assert.Equal(70, (int)Math.Round(prev.TargetImage.color.a * 255));
        Scene.Tap(prev);
        Assert.Equal("Kick0", Clip(0));
        Scene.Tap(next);
        Scene.Tap(next);
        // Two Next taps from sample 0 reach sample 2, where Next turns off.
        Assert.False(next.interactable);
        Assert.Equal(70, (int)Math.Round(next.TargetImage.color.a * 255));
        Assert.Equal(1f, prev.TargetImage.color.a);
        Scene.Tap(next);
        // A tap on a button that is not interactable changes nothing, so the clip stays Kick2.
        Assert.Equal("Kick2", Clip(0));
    }

    [Fact]
    public void PresetChangeRenamesReloadsAndResetsEveryStepper()
    {
        Scene.Tap(_scene.PresetButtons[1]);
        // After the first Next Preset, every pad holds its sample 1.
        Assert.Equal("Electronica", _scene.PresetName.text);
        for (int i = 0; i < 6; i++)
            Assert.Equal(Names[i] + "1", Clip(i));
        Assert.True(_scene.PresetButtons[0].interactable);
        Scene.Tap(_scene.SampleSteppers[3, 1]);
        Assert.Equal("Clap2", Clip(3));
        Scene.Tap(_scene.PresetButtons[1]);
        Assert.Equal("Glitch", _scene.PresetName.text);
        // Next Preset is off on the last preset, Glitch, just as Prev Preset is off on the first
        // preset, Beats.
        Assert.False(_scene.PresetButtons[1].interactable);
        Assert.False(_scene.SampleSteppers[0, 1].interactable);
        Scene.Tap(_scene.PresetButtons[0]);
        Scene.Tap(_scene.PresetButtons[0]);
        Assert.Equal("Beats", _scene.PresetName.text);
        Assert.False(_scene.PresetButtons[0].interactable);
    }

    [Fact]
    public void ResetLoadsThePresetSampleBackOntoEveryPad()
    {
        Scene.Tap(_scene.PresetButtons[1]);
        Scene.Tap(_scene.SampleSteppers[0, 1]);
        Scene.Tap(_scene.SampleSteppers[4, 0]);
        // Pad 0 had been stepped to sample 2 and pad 4 to sample 0; reset keeps Electronica and
        // puts sample 1 back on both.
        Scene.Tap(_scene.ResetButton);
        Assert.Equal("Electronica", _scene.PresetName.text);
        for (int i = 0; i < 6; i++)
            Assert.Equal(Names[i] + "1", Clip(i));
        // Next on pad 0 is on again, so the stepper's position went back along with the clip.
        Assert.True(_scene.SampleSteppers[0, 1].interactable);
        Scene.Tap(_scene.SampleSteppers[0, 1]);
        Assert.Equal("Kick2", Clip(0));
    }

    [Fact]
    public void RecordingWritesAWavFileListsItAndShowsTimerAndPath()
    {
        // An earlier recording holds slot 0.
        PlayerPrefs.SetString("SavedSampleName_0", "earlier.wav");
        // Slot 0 is taken and the count is 1, so the new recording should take slot 1 and raise
        // the count to 2.
        PlayerPrefs.SetInt("SavedSampleNum", 1);
        Scene.Tap(_scene.RecordButton);
        Assert.True(_scene.RecordTime.enabled);
        Assert.Equal("00:00", _scene.RecordTime.text);
        Scene.Wait(1);
        Assert.Equal("00:01", _scene.RecordTime.text);
        Scene.Tap(_scene.RecordButton);
        Assert.False(_scene.RecordTime.enabled);

        // The tap's frame and the 60 of the wait were heard, in silence.
        int rate = AudioSettings.outputSampleRate;
        Assert.Matches(@"/Record_\d\d-\d\d-\d\d_\d\d-\d\d-\d\d\.wav$", Recording());
        // At 48000 Hz, 61 frames hold 48800 stereo sample frames, so 97600 zero shorts; 61 * rate
        // / 60 divides exactly here.
        Assert.Equal(Wav(2, rate, new short[61 * rate / 60 * 2]), File.ReadAllBytes(Recording()));
        Assert.Equal(2, PlayerPrefs.GetInt("SavedSampleNum"));
        Assert.True(PlayerPrefs.HasKey("SavedSampleName_1") && PlayerPrefs.HasKey("SavedSamplePath_1"));
        Assert.Equal("Save path:\n" + _folder + "/Beat Pads Maker/", _scene.PathText.text);
        Scene.Wait(2.9);
        // 2.9 s after the stop, the path still shows at full alpha; at 4.1 s it is hidden.
        Assert.True(_scene.PathImage.enabled && _scene.PathText.enabled);
        Assert.Equal(1f, _scene.PathText.color.a);
        Scene.Wait(1.2);
        Assert.False(_scene.PathImage.enabled || _scene.PathText.enabled);
    }

    [Fact]
    public void StoppingWhileTheAudioThreadWritesABlockLeavesAWholeFile()
    {
        // The method is non-public, so it is reached by reflection, as EngineHost reaches it.
        var filterRead = typeof(AudioListenerRecorder).GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.NonPublic);
        var calling = new ManualResetEventSlim();
        Exception thrown = null;
        Scene.Tap(_scene.RecordButton);
        // The engine calls the filter on its audio thread; a long block keeps it inside the write.
        var audioThread = new Thread(() =>
        {
            calling.Set();
            // 1 << 22 floats are 2,097,152 stereo frames, about 43.7 s at 48000 Hz, so the write
            // is still running when the stop arrives.
            try { filterRead.Invoke(_scene.Recorder, new object[] { new float[1 << 22], 2 }); }
            catch (Exception e) { thrown = e; }
        });
        audioThread.Start();
        calling.Wait();
        // calling only shows that the thread has started; the sleep gives it time to get into the
        // write.
        Thread.Sleep(20);
        Scene.Tap(_scene.RecordButton);
        audioThread.Join();
        Assert.Null(thrown);
        var bytes = File.ReadAllBytes(Recording());
        // Bytes 4 and 40 hold the RIFF and data sizes, which must equal the file's length minus 8
        // and minus 44.
        Assert.Equal(bytes.Length - 8, BitConverter.ToInt32(bytes, 4));
        Assert.Equal(bytes.Length - 44, BitConverter.ToInt32(bytes, 40));
    }

    [Fact]
    public void RecordedSamplesAreClampedToNinetyFivePercent()
    {
        // A rooted path takes the clip from the test's folder instead of Resources/.
        var loud = Path.Combine(_folder, "Loud");
        Directory.CreateDirectory(_folder);
        // Two mono samples at full scale and 8000 Hz last 1/4000 s, so both fall in the first
        // frame after the pad tap.
        File.WriteAllBytes(loud + ".wav", Wav(1, 8000, new[] { short.MaxValue, short.MinValue }));
        AudioPlayer.SetPadSound(0, Resources.Load<AudioClip>(loud));
        Scene.Tap(_scene.RecordButton);
        Scene.Tap(_scene.PadButtons[0]);
        Scene.Tap(_scene.RecordButton);
        var bytes = File.ReadAllBytes(Recording());
        var samples = Enumerable.Range(0, (bytes.Length - 44) / 2).Select(i => BitConverter.ToInt16(bytes, 44 + i * 2)).ToArray();
        // 31128 is 0.95 of 32767, which is 31128.65, without its fraction.
        Assert.Equal(31128, samples.Max());
        Assert.Equal(-31128, samples.Min());
    }

    [Fact]
    public void WithAllHundredSlotsTakenNothingIsListedAndNoPathShows()
    {
        // Naming slots 0 to 99 leaves the recorder no free slot.
        for (int i = 0; i < 100; i++)
            PlayerPrefs.SetString("SavedSampleName_" + i, "taken");
        Scene.Tap(_scene.RecordButton);
        Scene.Tap(_scene.RecordButton);
        Assert.False(PlayerPrefs.HasKey("SavedSampleNum"));
        Assert.False(PlayerPrefs.HasKey("SavedSamplePath_0"));
        Assert.False(_scene.PathImage.enabled);
    }

    [Fact]
    public void TwoStatesButtonFlipsItsSpriteOnEachTap()
    {
        // The Image on the Record object is the one whose sprite the two-state button swaps.
        var image = _scene.RecordButton.GetComponent<Image>();
        Scene.Tap(_scene.RecordButton);
        Assert.True(_scene.RecordState.isOn);
        Assert.Same(_scene.RecordState.StateSprites[1], image.sprite);
        Scene.Tap(_scene.RecordButton);
        Assert.False(_scene.RecordState.isOn);
        Assert.Same(_scene.RecordState.StateSprites[0], image.sprite);
    }

    /// <summary>
    /// A fake result that carries the test SKU and records whether FinishPurchase was called.
    /// </summary>
    class PurchaseResult : IInAppPurchaseResult
    {
        public bool Finished;

        public void FinishPurchase()
        {
            Finished = true;
        }

        public string ProductId
        {
            get { return "android.test.purchased"; }
        }
    }

    [Fact]
    public void PurchaseHandlerAcceptsOnlyTheTestSkuAndFinishesThePurchase()
    {
        IInAppPurchaseHandler handler = new GoogleMobileAdsDemoHandler();
        Assert.True(handler.IsValidPurchase("android.test.purchased"));
        Assert.False(handler.IsValidPurchase("android.test.canceled"));
        Assert.Null(handler.AndroidPublicKey);
        var result = new PurchaseResult();
        handler.OnInAppPurchaseFinished(result);
        Assert.True(result.Finished);
        Assert.Equal("Purchase Succeeded! Credit user here.", GoogleMobileAdsDemoScript.OutputMessage);
    }
}
