/*
 * Builds a fresh copy of the app's scene in code and returns the parts a driver taps and reads.
 * Build clears the engine host, creates the objects in a fixed order and sets the controllers'
 * fields to point at them. Each AddComponent runs Awake at once, but Start waits for the first
 * EngineHost.Frame, so the program and the tests run one frame after Build. Tap and Wait move time
 * forward: a tap is a pointer down plus one frame, and a wait is a whole number of FrameTime
 * frames.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the objects that the app's scene holds and joins them as the scripts expect; the
/// program and the tests both start here.
/// </summary>
public class Scene
{
    /// <summary>
    /// Sixty frames a second: Wait(1) runs 60 frames, and each Tap runs one more.
    /// </summary>
    public const float FrameTime = 1f / 60;

    public PadsController Pads;
    public AudioListenerRecorder Recorder;
    public ClickedDownButton[] PadButtons = new ClickedDownButton[PadsController.PADS_COUNT];
    public FXAnimation[] Effects = new FXAnimation[PadsController.PADS_COUNT];
    public AudioSource[,] Voices = new AudioSource[PadsController.PADS_COUNT, 6];
    /// <summary>
    /// Second index 0 is the pad's Prev button and 1 its Next, as Program's prev and next commands
    /// use them.
    /// </summary>
    public ClickedDownButton[,] SampleSteppers = new ClickedDownButton[PadsController.PADS_COUNT, 2];
    public ClickedDownButton[] PresetButtons = new ClickedDownButton[2];
    public Text PresetName;
    public ClickedDownButton ResetButton;
    public ClickedDownButton RecordButton;
    public TwoStatesButton RecordState;
    public Text RecordTime;
    public Image PathImage;
    public Text PathText;

    /// <summary>A fresh run with every object built, before the first frame.</summary>
    public static Scene Build()
    {
        // Clearing the host first keeps the objects, pending calls and PlayerPrefs of an earlier
        // Build out of this one. Find below returns the first object with a matching name, which
        // could otherwise be an old one.
        EngineHost.Restart();
        var scene = new Scene();
        // The AudioSource objects found below must exist once this AudioPlayer is added; otherwise
        // Find returns null and GetComponent on it throws.
        new GameObject("AudioPlayer", typeof(AudioPlayer));
        for (int i = 0; i < PadsController.PADS_COUNT; i++)
            for (int j = 0; j < 6; j++)
                scene.Voices[i, j] = GameObject.Find("AudioSource " + i + ", " + j).GetComponent<AudioSource>();

        var pads = new GameObject("Pads");
        var steppers = new GameObject("Change Sample");
        for (int i = 0; i < PadsController.PADS_COUNT; i++)
        {
            // Pad i becomes child i of Pads, and Change Sample i becomes child i of Change Sample,
            // with Prev added before Next under it.
            var pad = Add("Pad " + i, pads, typeof(Image), typeof(ClickedDownButton));
            scene.PadButtons[i] = pad.GetComponent<ClickedDownButton>();
            var fx = Add("FX " + i, pad, typeof(Image), typeof(FXAnimation));
            // The effect starts hidden; the tests expect FXAnimation to show it on a tap and hide
            // it after its last frame.
            fx.GetComponent<Image>().enabled = false;
            scene.Effects[i] = fx.GetComponent<FXAnimation>();
            Sprites(scene.Effects[i].frames);
            var stepper = Add("Change Sample " + i, steppers);
            for (int n = 0; n < 2; n++)
                scene.SampleSteppers[i, n] = Add((n == 0 ? "Prev " : "Next ") + i, stepper, typeof(Image), typeof(ClickedDownButton)).GetComponent<ClickedDownButton>();
        }

        var presets = new GameObject("Change Preset");
        for (int n = 0; n < 2; n++)
            scene.PresetButtons[n] = Add(n == 0 ? "Prev Preset" : "Next Preset", presets, typeof(Image), typeof(ClickedDownButton)).GetComponent<ClickedDownButton>();
        // Prev Preset starts off, because the scene opens on the first preset.
        scene.PresetButtons[0].interactable = false;
        scene.PresetName = Add("Preset Name", presets, typeof(Text)).GetComponent<Text>();
        scene.ResetButton = Add("Reset", null, typeof(Image), typeof(ClickedDownButton)).GetComponent<ClickedDownButton>();

        // Its Awake runs here, before the fields below are set; its Start runs on the first frame,
        // after them.
        scene.Pads = Add("PadsController", null, typeof(PadsController)).GetComponent<PadsController>();
        scene.Pads.PadsPanelTransform = pads.transform;
        scene.Pads.ChangeSampleObjectsParent = steppers.transform;
        scene.Pads.ChangePresetButtonsParent = presets.transform;
        scene.Pads.Reset = scene.ResetButton;

        // One object holds both button scripts, so the record button and its two-state sprite
        // share one Image.
        var record = Add("Record", null, typeof(Image), typeof(ClickedDownButton), typeof(TwoStatesButton));
        scene.RecordButton = record.GetComponent<ClickedDownButton>();
        scene.RecordState = record.GetComponent<TwoStatesButton>();
        Sprites(scene.RecordState.StateSprites);
        Add("Record Icon", record, typeof(Image));
        scene.RecordTime = Add("Record Time", record, typeof(Text)).GetComponent<Text>();
        scene.RecordTime.enabled = false;
        scene.PathImage = Add("Show Path", null, typeof(Image)).GetComponent<Image>();
        scene.PathText = Add("Path", scene.PathImage.gameObject, typeof(Text)).GetComponent<Text>();
        scene.PathImage.enabled = scene.PathText.enabled = false;
        scene.Recorder = Add("AudioListener", null, typeof(AudioListenerRecorder)).GetComponent<AudioListenerRecorder>();
        scene.Recorder.RecordButton = scene.RecordButton;
        scene.Recorder.ShowPathImage = scene.PathImage;
        return scene;
    }

    static GameObject Add(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>Blank placeholders where the art would be.</summary>
    static void Sprites(Sprite[] sprites)
    {
        for (int i = 0; i < sprites.Length; i++)
            sprites[i] = new Sprite { name = "sprite " + i };
    }

    /// <summary>A pointer down on the button, then one frame.</summary>
    public static void Tap(ClickedDownButton button)
    {
        // GetComponent returns the first component, in the order added, that implements
        // IPointerDownHandler, so only that component receives the press.
        button.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData());
        EngineHost.Frame(FrameTime);
    }

    public static void Wait(double seconds)
    {
        // Rounds to whole frames: Wait(2.9) runs 174 frames and Wait(0.005) runs none.
        for (int frames = (int)Math.Round(seconds / FrameTime); frames > 0; frames--)
            EngineHost.Frame(FrameTime);
    }
}
