/*
 * Records what the scene's audio listener hears into a 16-bit PCM WAV file, and each press of
 * RecordButton toggles it on or off. StartRecording picks a folder, opens the file and reserves
 * the header bytes. While recOutput is set, OnAudioFilterRead on Unity's audio thread converts
 * each buffer and appends it under fileLock. StopRecording clears the flag under the same lock.
 * WriteHeader then seeks back and fills in the header from the final length, and SaveRecord lists
 * the file in PlayerPrefs and shows its folder on screen for a few seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class AudioListenerRecorder : MonoBehaviour
{
    public ClickedDownButton RecordButton;
    public Image ShowPathImage;
    private Text _pathText;
    private Text _recTimeText;

    private bool recOutput;
    private FileStream fileStream;
    private string filename;
    private string filepath;
    /// <summary>
    /// Bytes reserved at the start of the file for the WAV header; WriteHeader writes exactly 44
    /// bytes and subtracts this value from the length to get the data size.
    /// </summary>
    private int headerSize = 44;
    private short[] intData = new short[4096];
    private byte[] bytesData = new byte[4096];
    /// <summary>
    /// Full scale for signed 16-bit samples; each float sample is multiplied by it.
    /// </summary>
    private int rescaleFactor = 0x7FFF;
    private byte[] byteArr = new byte[2];
    private int _recordTime;
    /// <summary>
    /// Shared by the audio thread and the main thread; it guards recOutput and every write to
    /// fileStream.
    /// </summary>
    private readonly object fileLock = new object();

    private void Start()
    {
        // Expects the path label as the first child of ShowPathImage and the timer label as the
        // second child of the button.
        _pathText = ShowPathImage.transform.GetChild(0).GetComponent<Text>();
        _recTimeText = RecordButton.transform.GetChild(1).GetComponent<Text>();
        // A press while recording stops; otherwise it starts with the timer reset to zero. The
        // timer label is shown only while recording.
        RecordButton.MouseDownEvent += () =>
        {
            if (recOutput)
                StopRecording();
            else
            {
                StartRecording();
                _recordTime = 0;
                UpdateRecordTime();
            }
            _recTimeText.enabled = recOutput;
        };
    }

    void UpdateRecordTime()
    {
        // Minutes use the value before the increment, and the post-increment formats the seconds
        // before advancing, so the first call shows 00:00; at 75 it shows 01:15 and leaves 76.
        _recTimeText.text = string.Format("{0:00}:{1:00}", _recordTime / 60, _recordTime++ % 60);
        // Reschedules itself one second later while recording; StopRecording cancels the pending
        // call.
        if (recOutput)
            Invoke("UpdateRecordTime", 1f);
    }

    public void StartRecording()
    {
        // HH is the 24-hour clock, so a morning and an evening take of one day never share a name.
        filename = "Record" + DateTime.Now.ToString("_MM-dd-yy_HH-mm-ss") + ".wav";
        // Starts from the app's persistent data folder; each later check that finds its folder
        // replaces the choice, so /sdcard/ wins when present.
        filepath = Application.persistentDataPath + "/";
        if (Directory.Exists("/storage/extSdCard/"))
            filepath = "/storage/extSdCard/";
        if (Directory.Exists("/storage/sdcard0/"))
            filepath = "/storage/sdcard0/";
        if (Directory.Exists("/sdcard/"))
            filepath = "/sdcard/";
        filepath += "Beat Pads Maker/";
        if (!Directory.Exists(filepath))
            Directory.CreateDirectory(filepath);

        StartWriting(Path.Combine(filepath, filename));
        recOutput = true;
    }

    private void StartWriting(string name)
    {
        // FileMode.Create truncates an existing file of the same name.
        fileStream = new FileStream(name, FileMode.Create);

        // Placeholder bytes so audio data starts at offset 44; WriteHeader overwrites them once
        // the length is known.
        for (int i = 0; i < headerSize; i++) //preparing the header
        {
            fileStream.WriteByte(0);
        }
    }

    public void StopRecording()
    {
        if (recOutput)
        {
            // Cleared under the lock, which waits for a block that OnAudioFilterRead is writing, so
            // no sample lands in the header or in a closed stream.
            lock (fileLock)
                recOutput = false;
            CancelInvoke("UpdateRecordTime");

            // Runs only after the flag is cleared, so no block can be appended after the lengths
            // are read.
            WriteHeader();
            SaveRecord();
            fileStream.Dispose();
            fileStream = null;
            Resources.UnloadUnusedAssets();
            Debug.Log(GC.GetTotalMemory(true) + "ALROut");
        }
    }

    private void SaveRecord()
    {
        if (File.Exists(filepath + "temp.wav"))
        {
            File.Delete(filepath + "temp.wav");
        }
        // Uses the first of 100 numbered PlayerPrefs slots with no name; if all 100 are taken, the
        // recording stays on disk but is not listed and no path is shown.
        for (int i = 0; i < 100; i++)
        {
            if (!PlayerPrefs.HasKey("SavedSampleName_" + i.ToString()))
            {
                PlayerPrefs.SetInt("SavedSampleNum", PlayerPrefs.GetInt("SavedSampleNum") + 1);
                string path = Path.Combine(filepath, filename);
                Debug.Log(path + ": ");
                _pathText.text = "Save path:\n" + filepath;
                StartCoroutine(ShowFilepath(3f));
                PlayerPrefs.SetString("SavedSampleName_" + i.ToString(), filename);
                PlayerPrefs.SetString("SavedSamplePath_" + i.ToString(), path);
                break;
            }
        }
    }

    IEnumerator ShowFilepath(float showTime)
    {
        var timer = 0f;
        ShowPathImage.enabled = _pathText.enabled = true;
        ShowPathImage.color = new Color32(0, 0, 0, 128);
        _pathText.color = new Color32(255, 255, 255, 255);
        // Keeps the panel fully visible for showTime seconds before fading.
        while ((timer += Time.deltaTime) < showTime)
            yield return null;
        // The background starts near half alpha (128) and loses half the frame time per frame,
        // while the text starts at full alpha and loses the whole frame time. Both reach zero
        // after about one second, and the loop ends on the background's alpha.
        while (ShowPathImage.color.a > 0f)
        {
            yield return null;
            ShowPathImage.color = new Color(ShowPathImage.color.r, ShowPathImage.color.g, ShowPathImage.color.b, ShowPathImage.color.a - Time.deltaTime / 2);
            _pathText.color = new Color(_pathText.color.r, _pathText.color.g, _pathText.color.b, _pathText.color.a - Time.deltaTime);
        }
        ShowPathImage.enabled = _pathText.enabled = false;
    }

    private void OnAudioFilterRead(float[] data, int channels)
    {
        // Unity calls this on the audio thread with interleaved samples for every channel.
        lock (fileLock)
            if (recOutput)
            {
                ConvertAndWrite(data);
            }
    }

    private void ConvertAndWrite(float[] dataSource)
    {
        // Buffers are sized from each incoming block, so a block of any length is written whole.
        intData = new short[dataSource.Length * 2];

        bytesData = new byte[dataSource.Length * 2];

        for (int i = 0; i < dataSource.Length; i++)
        {
            // Clamping to ±0.95 keeps the product inside short range; 0.95 × 32767 is 31128.65,
            // which the cast truncates to 31128.
            intData[i] = (short)(Mathf.Clamp(dataSource[i], -0.95f, 0.95f) * rescaleFactor);
            byteArr = BitConverter.GetBytes(intData[i]);
            byteArr.CopyTo(bytesData, i * 2);
        }

        fileStream.Write(bytesData, 0, bytesData.Length);
    }

    private void WriteHeader()
    {
        fileStream.Seek(0, SeekOrigin.Begin);

        byte[] riff = Encoding.UTF8.GetBytes("RIFF");
        fileStream.Write(riff, 0, 4);

        // The RIFF size is the whole file minus the 8 bytes of the RIFF id and this field; only
        // the first 4 bytes of the 8-byte long are written.
        byte[] chunkSize = BitConverter.GetBytes(fileStream.Length - 8);
        fileStream.Write(chunkSize, 0, 4);

        byte[] wave = Encoding.UTF8.GetBytes("WAVE");
        fileStream.Write(wave, 0, 4);

        byte[] fmt = Encoding.UTF8.GetBytes("fmt ");
        fileStream.Write(fmt, 0, 4);

        // 16 is the size of the PCM fmt block that follows; an audio format of 1 means
        // uncompressed PCM.
        byte[] subChunk1 = BitConverter.GetBytes(16);
        fileStream.Write(subChunk1, 0, 4);

        UInt16 two = 2;
        UInt16 one = 1;

        byte[] audioFormat = BitConverter.GetBytes(one);
        fileStream.Write(audioFormat, 0, 2);

        // Channel count, block align and byte rate are fixed for stereo 16-bit: 2 channels × 2
        // bytes make 4 bytes per frame, so at 48000 Hz the byte rate is 192000.
        byte[] numChannels = BitConverter.GetBytes(two);
        fileStream.Write(numChannels, 0, 2);

        byte[] sampleRate = BitConverter.GetBytes(AudioSettings.outputSampleRate);
        fileStream.Write(sampleRate, 0, 4);

        byte[] byteRate = BitConverter.GetBytes(AudioSettings.outputSampleRate * 4);
        fileStream.Write(byteRate, 0, 4);

        UInt16 blockAlign = 4;
        byte[] block = BitConverter.GetBytes(blockAlign);
        fileStream.Write(block, 0, 2);

        UInt16 bitsPerSample = 16;
        byte[] bPS = BitConverter.GetBytes(bitsPerSample);
        fileStream.Write(bPS, 0, 2);

        byte[] datastring = Encoding.UTF8.GetBytes("data");
        fileStream.Write(datastring, 0, 4);

        // The data size is everything after the 44-byte header.
        byte[] subChunk2 = BitConverter.GetBytes(fileStream.Length - headerSize);
        fileStream.Write(subChunk2, 0, 4);

        // Closes the stream here; StopRecording disposes it afterward.
        fileStream.Close();
    }

}
