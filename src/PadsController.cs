/*
 * Drives a six-pad sampler screen in which Start finds sample, pad and preset buttons by their
 * child position in the UI and wires their mouse-down events. Presets and per-pad samples are
 * indices from 0 to 2. Each pad's clip is loaded from Resources by joining the prefix, the pad's
 * sample name and the index. SetPreset loads one clip per pad and resets every pad's sample index.
 * The step methods move an index by one and disable the arrow that would leave the range. Clips
 * are handed to AudioPlayer, which plays a pad when its button goes down.
 */
using UnityEngine;
using UnityEngine.UI;
public class PadsController : MonoBehaviour
{
	public Transform ChangePresetButtonsParent;
	public Transform ChangeSampleObjectsParent;
	public Transform PadsPanelTransform;
	public ClickedDownButton Reset;

	private ClickedDownButton[] _padButtons;
	private FXAnimation[] _padAnimations;
	/// <summary>
	/// Must match the child counts under PadsPanelTransform and ChangeSampleObjectsParent, and the
	/// length of SAMPLES_NAMES.
	/// </summary>
	static public readonly int PADS_COUNT = 6;

	private ClickedDownButton[,] _changeSampleButtons;
	private ClickedDownButton[] _changePresetButtons;
	private Text _presetNameText;

	private int _currentPreset;
	/// <summary>
	/// Sample index per pad; SetPreset resets all of them to the preset index, and the sample
	/// arrows then move each one separately.
	/// </summary>
	private int[] _samplesOnPads;

	private readonly string[] SAMPLES_NAMES = new string[] { "Kick", "Snare", "Hat", "Clap", "Tom", "Bass" };
	private readonly string[] PRESET_NAMES = new string[] { "Beats", "Electronica", "Glitch" };
	private readonly string SAMPLES_LOAD_PREPATH = "Sound/";

	private void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		_currentPreset = 0;
		_samplesOnPads = new int[PADS_COUNT];
		_padButtons = new ClickedDownButton[PADS_COUNT];
		_padAnimations = new FXAnimation[PADS_COUNT];
		// Column 0 holds each pad's previous-sample button, column 1 its next-sample button.
		_changeSampleButtons = new ClickedDownButton[PADS_COUNT, 2];
		_changePresetButtons = new ClickedDownButton[2];
		// The preset label is the third child, after the previous and next preset buttons.
		_presetNameText = ChangePresetButtonsParent.GetChild(2).GetComponent<Text>();
		for (int i = 0; i < PADS_COUNT; ++i)
			for (int n = 0; n < 2; ++n)
			{
				// Copy the loop variable so each lambda captures its own pad index rather than the
				// shared counter.
				int curPad = i;
				_changeSampleButtons[i, n] = ChangeSampleObjectsParent.GetChild(i).GetChild(n).GetComponent<ClickedDownButton>();
				if (n % 2 == 0)
					_changeSampleButtons[i, n].MouseDownEvent += () => LoadPrevSample(curPad);
				else
					_changeSampleButtons[i, n].MouseDownEvent += () => LoadNextSample(curPad);
			}
		for (int i = 0; i < PADS_COUNT; ++i)
		{
			var padNum = i;
			_padButtons[i] = PadsPanelTransform.GetChild(i).GetComponent<ClickedDownButton>();
			_padAnimations[i] = PadsPanelTransform.GetChild(i).GetChild(0).GetComponent<FXAnimation>();
			_padButtons[i].MouseDownEvent += () => { AudioPlayer.PlayPad(padNum); _padAnimations[padNum].Play(); };
		}
		for (int i = 0; i < _changePresetButtons.Length; ++i)
		{
			_changePresetButtons[i] = ChangePresetButtonsParent.GetChild(i).GetComponent<ClickedDownButton>();
			if (i % 2 == 0)
				_changePresetButtons[i].MouseDownEvent += () => LoadPrevPreset();
			else
				_changePresetButtons[i].MouseDownEvent += () => LoadNextPreset();
		}
		SetPreset(0);
		Reset.MouseDownEvent += () => SetPreset(_currentPreset);
	}

	private void SetPreset(int presetNum)
	{
		_presetNameText.text = PRESET_NAMES[presetNum];
		for (int i = 0; i < PADS_COUNT; ++i)
		{
			// For pad 1 and preset 2 the path is Sound/Snare2.
			var newClip = Resources.Load<AudioClip>(SAMPLES_LOAD_PREPATH + SAMPLES_NAMES[i] + _currentPreset);
			AudioPlayer.SetPadSound(i, newClip);
			_samplesOnPads[i] = presetNum;
		}

		if (_currentPreset == 0)
		{
			for (int i = 0; i < SAMPLES_NAMES.Length; ++i)
			{
				_changeSampleButtons[i, 0].interactable = false;
				_changeSampleButtons[i, 1].interactable = true;
			}
		}
		else if (_currentPreset == PRESET_NAMES.Length - 1)
		{
			for (int i = 0; i < SAMPLES_NAMES.Length; ++i)
			{
				_changeSampleButtons[i, 0].interactable = true;
				_changeSampleButtons[i, 1].interactable = false;
			}
		}
		else
		{
			foreach (var button in _changeSampleButtons)
				button.interactable = true;
		}
	}

	private void SetSample(int sampleNum, int padNum)
	{
		var newClip = Resources.Load<AudioClip>(SAMPLES_LOAD_PREPATH + SAMPLES_NAMES[padNum] + sampleNum);
		AudioPlayer.SetPadSound(padNum, newClip);
	}

	private void LoadNextPreset()
	{
		// Increment before the call, because SetPreset reads _currentPreset when building clip
		// paths.
		SetPreset(++_currentPreset);

		if (_currentPreset == PRESET_NAMES.Length - 1)
		{
			_changePresetButtons[1].interactable = false;
		}
		_changePresetButtons[0].interactable = true;
	}

	private void LoadPrevPreset()
	{
		SetPreset(--_currentPreset);
		if (_currentPreset == 0)
		{
			_changePresetButtons[0].interactable = false;
		}
		_changePresetButtons[1].interactable = true;
	}

	private void LoadNextSample(int padNum)
	{
		SetSample(++_samplesOnPads[padNum], padNum);
		// Sample indices share the preset range, so the last index is PRESET_NAMES.Length - 1,
		// which is 2.
		if (_samplesOnPads[padNum] == PRESET_NAMES.Length - 1)
		{
			_changeSampleButtons[padNum, 1].interactable = false;
		}
		_changeSampleButtons[padNum, 0].interactable = true;
	}

	private void LoadPrevSample(int padNum)
	{
		SetSample(--_samplesOnPads[padNum], padNum);
		if (_samplesOnPads[padNum] == 0)
		{
			_changeSampleButtons[padNum, 0].interactable = false;
		}
		_changeSampleButtons[padNum, 1].interactable = true;
	}
}
