/*
 * Represents one sample slot. It loads the slot's raw 16-bit mono file from ../Samples, plays it
 * through the first AudioSource and draws a 512x256 waveform thumbnail. To replace the sample,
 * OpenPicker opens a file dialog whose OnSuccess callback converts the chosen file with ffmpeg
 * into output.raw. CutFile then passes those bytes to the shared SampleUIManager, which opens the
 * editor. The editor saves the trimmed result and calls Setup again, which reloads and redraws the
 * slot.
 */
using System.Diagnostics;
using System.IO;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SampleUI : MonoBehaviour
{
    public TextMeshProUGUI filenameText;
    public RawImage waveImage;
    private float[] clipData;
    /// <summary>
    /// Decoded signed 16-bit values kept as ints for the thumbnail; clipData holds the same values
    /// as floats for playback.
    /// </summary>
    private int[] samples;
    private string filename;
    private Texture2D texture;

    /// <summary>
    /// Sets the label colour to yellow before loading. The file ../Samples/&lt;filename&gt; must
    /// exist, because InitAudio reads it at once.
    /// </summary>
    public void Setup(string filename)
    {
        SetStatus(false);
        this.filename = filename;
        var filenameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
        filenameText.text = filenameWithoutExtension;
        InitAudio();
    }

    private void InitAudio()
    {
        var soundFile = File.ReadAllBytes("../Samples/" + filename);
        //convert from 16-bit samples to floats
        samples = new int[soundFile.Length / 2];
        clipData = new float[samples.Length];
        for (var i = 0; i < samples.Length; i++)
        {
            // Same little-endian decoding as the editor: the short cast turns 0..65535 into
            // -32768..32767.
            samples[i] = (short)Mathf.Abs(soundFile[i * 2] | (soundFile[i * 2 + 1] << 8));
            clipData[i] = samples[i] / 32768f;
        }

        var audioSources = GetComponents<AudioSource>();
        audioSources[0].clip = AudioClip.Create("clip", samples.Length, 1, 44100, false);
        audioSources[0].clip.SetData(clipData, 0);
        DrawTexture();
    }


    public void DrawTexture()
    {
        //create a 512x256 texture once, then redraw it to represent samples, -32768 to 32768
        if (texture == null)
            texture = new Texture2D(512, 256);
        //clear the texture
        for (var y = 0; y < 256; y++)
        {
            for (var x = 0; x < 512; x++)
            {
                texture.SetPixel(x, y, Color.black);
            }
        }

        var totalSamples = samples.Length;
        //y is 0 at the center of the texture, drawn mirrored up and down
        for (var x = 0; x < 512; x++)
        {
            var peak = 0;
            // Each column takes its peak from its own totalSamples/512 samples and the next one, so
            // a file shorter than 512 samples still gives every column a sample.
            for (var i = 0; i <= totalSamples / 512; i++)
            {
                // Integer maths maps a sample to 0..128 pixels: -16384 * 128 / 32768 = -64, giving
                // 64. The modulo wraps reads past the end back to the start.
                var sample = Mathf.Abs(samples[(x * totalSamples / 512 + i) % totalSamples] * 128 / 32768);

                if (sample > peak)
                {
                    peak = sample;
                }
            }

            // Mirrored around row 128, so a peak of 128 reaches rows 0 and 255.
            for (var i = 0; i < peak; i++)
            {
                texture.SetPixel(x, 128 + i, Color.white);
                texture.SetPixel(x, 128 - i, Color.white);
            }
        }

        texture.Apply();

        waveImage.texture = texture;
    }

    public void CreateAudioClip(AudioClip clip)
    {
        GetComponent<AudioSource>().clip = clip;
    }


    /// <summary>
    /// Opens a single-file load dialog with wav and mp3 filters; OnSuccess or OnCancel runs when
    /// the user finishes.
    /// </summary>
    public void OpenPicker()
    {
        var filters = new FileBrowser.Filter[2];
        filters[0] = new FileBrowser.Filter("Wav Files", ".wav");
        filters[1] = new FileBrowser.Filter("Mp3 Files", ".mp3");
        FileBrowser.SetFilters(false, filters);
        FileBrowser.ShowLoadDialog(OnSuccess, OnCancel, FileBrowser.PickMode.Files, false, null, "*.wav",
            "Open Sample", "Open");
    }

    /// <summary>
    /// Hands the newly converted bytes to the editor, with this slot as the one to update.
    /// </summary>
    public void CutFile()
    {
        var fileData = File.ReadAllBytes("output.raw");
        SampleUIManager.instance.OpenSampleEditor(filename, fileData, this);
    }

    /// <summary>
    /// Works on fixed copy.wav and output.raw files in the working directory, so the picked path
    /// reaches only File.Copy and never ffmpeg.
    /// </summary>
    public void OnSuccess(string[] paths)
    {
        if (paths.Length > 0)
        {
            var isWav = Path.GetFileName(paths[0]).Contains(".wav");
            if (!isWav)
            {
                UnityEngine.Debug.LogError("File is not a .wav file");
            }
            if (File.Exists("output.raw"))
                File.Delete("output.raw");


            File.Copy(paths[0], "copy.wav", true);





            //convert file into 16bit mono 44100 raw samples
            using var process = new Process
            {
                StartInfo =
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = "ffmpeg.exe",
                    Arguments = "-y -i copy.wav -acodec pcm_s16le -f s16le -ac 1 -ar 44100 output.raw"
                }
            };


            // ffmpeg must be reachable as ffmpeg.exe. Its options produce raw signed 16-bit
            // little-endian audio, one channel at 44100 Hz, which is the format every decoder here
            // expects.
            process.Start();
            // Blocks the calling frame until conversion ends, so output.raw is complete before
            // CutFile reads it.
            process.WaitForExit();
            if (process.ExitCode == 0)
                CutFile();
            else
                UnityEngine.Debug.LogError("ffmpeg could not convert " + paths[0]);
        }
    }

    public void OnCancel()
    {
    }

    public void OnOpenFile(string path)
    {
    }

    public void PlaySound()
    {
        var audioSources = GetComponents<AudioSource>();
        audioSources[0].Play();
    }

    /// <summary>
    /// Green for true, yellow for false.
    /// </summary>
    public void SetStatus(bool status)
    {
        if (status)
            filenameText.color = Color.green;
        else
            filenameText.color = Color.yellow;
    }
}
