/*
 * Runs the scene from the console: it builds a scene, advances one frame and prints the screen,
 * then reads lines until end of input or a line reading quit. Each line's first word is the
 * command and its second the argument, and Run turns them into a tap on one of the scene's
 * buttons, a wait of whole frames or a purchase check. The screen is printed again after every
 * line that has a word. All state changes go through Scene.Tap and Scene.Wait, and so through
 * EngineHost.Frame.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds the scene, runs its frames, and turns typed commands into taps.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var scene = Scene.Build();
        // AddComponent ran only Awake; this frame runs each component's Start, so the first screen
        // shows what Start sets up.
        EngineHost.Frame(Scene.FrameTime);
        Show(scene);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // RemoveEmptyEntries drops repeated spaces, so a blank line gives no words and is
            // skipped; words after the second are ignored.
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            Run(scene, words[0], words.Length > 1 ? words[1] : "");
            Show(scene);
        }
    }

    /// <summary>
    /// Commands are tried in order. A wait whose argument is not an invariant-culture number, such
    /// as "wait 1,5" or a bare "wait", falls through to Unknown command.
    /// </summary>
    static void Run(Scene scene, string command, string argument)
    {
        int pad;
        // pad is used as an index only when this holds, which keeps it inside the arrays of
        // PADS_COUNT entries.
        bool isPad = int.TryParse(argument, out pad) && pad >= 0 && pad < PadsController.PADS_COUNT;
        double seconds;
        if ((command == "pad" || command == "prev" || command == "next") && !isPad)
            Console.WriteLine("There is no pad " + argument + "; pads are 0 to 5.");
        else if (command == "pad")
            Scene.Tap(scene.PadButtons[pad]);
        else if (command == "prev" || command == "next")
            Scene.Tap(scene.SampleSteppers[pad, command == "prev" ? 0 : 1]);
        else if (command == "preset-prev" || command == "preset-next")
            Scene.Tap(scene.PresetButtons[command == "preset-prev" ? 0 : 1]);
        else if (command == "reset")
            Scene.Tap(scene.ResetButton);
        else if (command == "record")
            Scene.Tap(scene.RecordButton);
        else if (command == "wait" && double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            Scene.Wait(seconds);
        else if (command == "sku")
            Console.WriteLine("IsValidPurchase(\"" + argument + "\"): " + new GoogleMobileAdsDemoHandler().IsValidPurchase(argument));
        else
            Console.WriteLine("Unknown command: " + command + " " + argument);
    }

    /// <summary>Prints what the screen would show.</summary>
    static void Show(Scene scene)
    {
        Console.WriteLine("Preset: " + scene.PresetName.text + "  [preset-prev " + State(scene.PresetButtons[0]) + "] [preset-next " + State(scene.PresetButtons[1]) + "]");
        for (int i = 0; i < PadsController.PADS_COUNT; i++)
        {
            int sounding = 0;
            // GetLength(1) is the number of voices per pad.
            for (int j = 0; j < scene.Voices.GetLength(1); j++)
                if (scene.Voices[i, j].isPlaying)
                    sounding++;
            // The first voice's clip is printed as the pad's clip.
            var clip = scene.Voices[i, 0].clip;
            Console.WriteLine("  pad " + i + ": " + (clip == null ? "no clip" : clip.name) + ", voices sounding " + sounding
                + (scene.Effects[i].GetComponent<UnityEngine.UI.Image>().enabled ? ", FX shows" : "")
                + "  [prev " + State(scene.SampleSteppers[i, 0]) + "] [next " + State(scene.SampleSteppers[i, 1]) + "]");
        }
        Console.WriteLine("Record: " + (scene.RecordState.isOn ? "on" : "off") + (scene.RecordTime.enabled ? "  " + scene.RecordTime.text : ""));
        if (scene.PathText.enabled)
            Console.WriteLine(scene.PathText.text + " (alpha " + scene.PathText.color.a.ToString("0.00", CultureInfo.InvariantCulture) + ")");
    }

    static string State(ClickedDownButton button)
    {
        return button.interactable ? "on" : "off";
    }
}
