/*
 * Gives each pad a pool of six AudioSources, each on its own new GameObject, so one pad can sound
 * up to six overlapping times. Awake builds this table into a static array. SetPadSound assigns a
 * clip to every source of a pad, and PlayPad starts one of them. Both static methods catch a pad
 * number outside the table and log it instead of throwing.
 */
using System;
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
    private static readonly int SOURCES_PER_PAD = 6;
    /// <summary>
    /// Static, so the pool built by the most recent Awake serves all callers.
    /// </summary>
    static AudioSource[,] _padsAudioSources;

    private void Awake()
    {
        _padsAudioSources = new AudioSource[PadsController.PADS_COUNT, SOURCES_PER_PAD];
        for (int i = 0; i < PadsController.PADS_COUNT; i++)
        {
            for (int j = 0; j < SOURCES_PER_PAD; j++)
            {
                _padsAudioSources[i, j] = CreateAudioSource("AudioSource " + i + ", " + j);
            }
        }
    }

    AudioSource CreateAudioSource(string name)
    {
        var go = new GameObject(name, typeof(AudioSource));
        return go.GetComponent<AudioSource>();
    }

    public static void SetPadSound(int padNum, AudioClip clip)
    {
        try
        {
            for (int i = 0; i < SOURCES_PER_PAD; i++)
            {
                _padsAudioSources[padNum, i].clip = clip;
            }
        }
        catch (IndexOutOfRangeException)
        {
            Debug.Log("There are no such padNumber");
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    public static void PlayPad(int padNum)
    {
        try
        {
            bool allIsPlaying = true;
            for (int i = 0; i < SOURCES_PER_PAD; i++)
            {
                if (!_padsAudioSources[padNum, i].isPlaying)
                {
                    _padsAudioSources[padNum, i].Play();
                    allIsPlaying = false;
                    break;
                }
            }
            // With all six busy, source 0 is restarted, cutting off the instance it was playing.
            if (allIsPlaying)
            {
                _padsAudioSources[padNum, 0].Play();
            }
        }
        catch (IndexOutOfRangeException)
        {
            Debug.Log("There are no such padNumber");
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

}
