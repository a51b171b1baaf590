/*
 * Lets the user pick a sub-range of a decoded 16-bit mono clip with two scrollbars, preview it,
 * and write it back as raw little-endian 16-bit samples. Setup must run first: it decodes the
 * bytes into fullSamples, loads the first AudioSource, limits the starting selection to maxSamples
 * and draws the waveform. A change to either scrollbar redraws the texture and checks the
 * selection against maxSamples again, enabling or greying out the Done button. PlaySound toggles a
 * preview of the selection. Done encodes the selection to ../Samples/<filename> and tells the
 * owning SampleUI to reload, while Cancel only stops playback and hides the panel.
 */
using System;
using System.IO;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SampleEditorUI : MonoBehaviour
{
    /// <summary>
    /// Slot file name, used for the status label and as the target name under ../Samples when
    /// saving.
    /// </summary>
    private string filename;
    /// <summary>
    /// Upper limit on selected samples. Setup overwrites it for each slot, and the status text
    /// treats exactly 16000 as a short slot.
    /// </summary>
    public int maxSamples = 44100;
    public Button doneButton;
    public Scrollbar sliderFrom;
    public Scrollbar sliderTo;
    public RawImage waveImage;
    public Texture2D waveTexture;
    public TextMeshProUGUI statusText;
    /// <summary>
    /// Whole decoded file as floats in [-1, 1); slider positions 0..1 are scaled by its length to
    /// get sample indices.
    /// </summary>
    public float[] fullSamples;
    /// <summary>
    /// Records whether the last PlaySound started playback, so the next call stops it instead.
    /// </summary>
    private bool playing;
    /// <summary>
    /// Slot that opened the editor; Done calls its Setup so it reloads the saved file.
    /// </summary>
    private SampleUI sampleUI;

    public void Awake()
    {
        // Fixed 512x128 canvas; the loops in RedrawWaveImage assume these sizes.
        waveTexture = new Texture2D(512, 128);
        waveImage.texture = waveTexture;

        // Both handlers ignore the passed value and read both scrollbars, so the sliders may be in
        // either order.
        sliderFrom.onValueChanged.AddListener(OnSliderFromChanged);
        sliderTo.onValueChanged.AddListener(OnSliderToChanged);
    }

    private void OnSliderToChanged(float value)
    {
        var fromPos = sliderFrom.value;
        var toPos = sliderTo.value;
        // The sliders can cross, and the swap makes from the smaller position: from 0.8 and to 0.3
        // redraw the range 0.3..0.8.
        if (fromPos >= toPos)
        {
            var temp = fromPos;
            fromPos = toPos;
            toPos = temp;
        }

        RedrawWaveImage(fromPos, toPos);
    }

    private void OnSliderFromChanged(float value)
    {
        var fromPos = sliderFrom.value;
        var toPos = sliderTo.value;
        if (fromPos >= toPos)
        {
            var temp = fromPos;
            fromPos = toPos;
            toPos = temp;
        }

        RedrawWaveImage(fromPos, toPos);
    }

    /// <summary>
    /// Clears to black, shades the selection, and draws a mirrored peak bar per column around row
    /// 64. It then updates the status text and the Done button. Takes positions normalised to 0..1.
    /// </summary>
    private void RedrawWaveImage(float from, float to)
    {
        for (var y = 0; y < 128; y++)
        {
            for (var x = 0; x < 512; x++)
            {
                waveTexture.SetPixel(x, y, Color.black);
            }
        }

        //draw selection rectangle from 0 to 1 based on sliderFrom and sliderTo
        for (var x = (int)(from * 512); x < (int)(to * 512); x++)
        {
            for (var y = 0; y < 128; y++)
            {
                waveTexture.SetPixel(x, y, Color.blue * .2f);
            }
        }

        // Without a clip there is no waveform, so only the cleared and shaded texture is shown.
        if (GetComponents<AudioSource>()[0].clip == null)
        {
            waveTexture.Apply();
            return;
        }

        var totalSamples = fullSamples.Length;
        Debug.Log(totalSamples);
        for (var i = 0; i < 511; i++)
        {
            // Each column covers totalSamples/512 samples by integer division: with 44100 samples
            // that is 86, so column 3 spans samples 258 to 343.
            var start = (totalSamples / 512) * i;
            var end = (totalSamples / 512) * (i + 1);
            var max = 0;
            for (var j = start; j < end; j++)
            {
                // Scaling by 64 turns amplitude into a half-height in pixels of at most 63 for
                // decoded data, so the mirrored bars stay within rows 1..127.
                var sample = (int)Mathf.Abs(fullSamples[j] * 64);
                if (sample > max)
                {
                    max = sample;
                }
            }

            for (var j = 0; j < max; j++)
            {
                waveTexture.SetPixel(i, 64 + j, Color.cyan);
                waveTexture.SetPixel(i, 64 - j, Color.cyan);
            }
        }

        // Same scaling that Done uses, so the count shown is the count Done saves.
        var fromSample = (int)(from * fullSamples.Length);
        var toSample = (int)(to * fullSamples.Length);

        var info = "From: " + fromSample + "\nTo: " + toSample + "\nSamples: " + (toSample - fromSample) + "\nMax: " +
                   maxSamples;
        // The Done button is only enabled while the selection holds at least one sample and fits the
        // slot limit.
        if (toSample - fromSample > maxSamples || toSample == fromSample)
        {
            doneButton.enabled = false;
            doneButton.GetComponent<CanvasGroup>().alpha = 0.5f;
            info = "<color=red>" + info + "</color>";
        }
        else
        {
            doneButton.enabled = true;
            doneButton.GetComponent<CanvasGroup>().alpha = 1f;
            info = "<color=green>" + info + "</color>";
        }

        // The manager passes 16000 to every slot whose name lacks "instrument", and the label
        // follows that choice.
        if (maxSamples == 16000)
        {
            info += "\n" + filename + " : Short Sample Slot (Drum / SFX)";
        }
        else
        {
            info += "\n" + filename + " : Long Sample Slot (Instrument)";
        }

        statusText.text = info;


        // SetPixel changes reach the GPU only through Apply.
        waveTexture.Apply();
    }


    /// <summary>
    /// Toggles a preview of the current selection. It builds a mono 44100 Hz clip from the
    /// selection and plays it, or stops it if a preview is still running.
    /// </summary>
    public void PlaySound()
    {
        var fromPos = sliderFrom.value;
        var toPos = sliderTo.value;
        if (fromPos >= toPos)
        {
            var temp = fromPos;
            fromPos = toPos;
            toPos = temp;
        }


        var fromSample = (int)(fromPos * fullSamples.Length);
        var toSample = (int)(toPos * fullSamples.Length);
        // An empty selection gives one silent sample, because AudioClip.Create needs a length of at
        // least 1.
        var selectedSamples = new float[Math.Max(1, toSample - fromSample)];

        Debug.Log(fromSample + " " + toSample + " " + selectedSamples.Length);
        // Copies toSample - fromSample samples. That is zero for an empty selection, which leaves
        // the single silent sample.
        Array.Copy(fullSamples, fromSample, selectedSamples, 0, toSample - fromSample);
        var audioSources = GetComponents<AudioSource>();

        // A preview that ended by itself leaves nothing to stop.
        playing = playing && audioSources[0].isPlaying;
        // The clip is rebuilt from the current selection on every call.
        audioSources[0].clip = AudioClip.Create("clip", selectedSamples.Length, 1, 44100, false);
        audioSources[0].clip.SetData(selectedSamples, 0);

        if (playing)
        {
            playing = false;
            audioSources[0].Stop();
        }
        else
        {
            playing = true;
            audioSources[0].Play();
        }
    }

    /// <summary>
    /// Saves the selection as raw 16-bit little-endian PCM, hands the file back to the slot and
    /// hides the editor.
    /// </summary>
    public void Done()
    {
        playing = false;
        var audioSources = GetComponents<AudioSource>();
        audioSources[0].Stop();
        // Saves the current selection, the one the Done button was checked against.
        var fromSample = (int)(Math.Min(sliderFrom.value, sliderTo.value) * fullSamples.Length);
        var toSample = (int)(Math.Max(sliderFrom.value, sliderTo.value) * fullSamples.Length);
        var selectedSamples = new float[toSample - fromSample];
        Array.Copy(fullSamples, fromSample, selectedSamples, 0, selectedSamples.Length);
        var shortArray = new short[selectedSamples.Length];

        for (var i = 0; i < selectedSamples.Length; i++)
        {
            // Data decoded in Setup lies in [-1, 32767/32768], and dividing and multiplying by
            // 32768 is exact in float, so an unedited sample returns to its original short.
            shortArray[i] = (short)(selectedSamples[i] * 32768);
        }

        var fileData = new byte[shortArray.Length * 2];
        //convert to little-endian 16-bit bytes
        for (var i = 0; i < shortArray.Length; i++)
        {
            // Low byte first: -2 (0xFFFE) becomes the bytes 0xFE, 0xFF.
            fileData[i * 2] = (byte)(shortArray[i] & 0xFF);
            fileData[i * 2 + 1] = (byte)((shortArray[i] >> 8) & 0xFF);
        }

        // The path is relative to the working directory, the same one SampleUI.InitAudio reads
        // from.
        File.WriteAllBytes("../Samples/" + filename, fileData);
        // Must come after the write, because the slot reads the file again to redraw and reload
        // its clip.
        sampleUI.Setup(filename);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Discards the selection without writing anything.
    /// </summary>
    public void Cancel()
    {
        var audioSources = GetComponents<AudioSource>();
        audioSources[0].Stop();


        gameObject.SetActive(false);
        playing = false;
    }

    /// <summary>
    /// Decodes the raw bytes and resets the sliders to the whole file. If the file is longer than
    /// maxSamples, it pulls the end back to that limit. A trailing odd byte is dropped.
    /// </summary>
    public void Setup(string filename, byte[] fileData, int maxSamples, SampleUI sampleUI)
    {
        this.sampleUI = sampleUI;
        this.maxSamples = maxSamples;
        sliderFrom.value = 0;
        sliderTo.value = 1;
        this.filename = filename;
        //2 bytes per sample in fileData
        fullSamples = new float[fileData.Length / 2];
        for (var i = 0; i < fullSamples.Length; i++)
        {
            // The two bytes form 0..65535, and the short cast reads that as signed: 0x00, 0x80
            // gives -32768 and then -1.0.
            fullSamples[i] = (short)Mathf.Abs(fileData[i * 2] | (fileData[i * 2 + 1] << 8)) / 32768f;
        }

        var audioSources = GetComponents<AudioSource>();
        audioSources[0].clip = AudioClip.Create("clip", fullSamples.Length, 1, 44100, false);
        audioSources[0].clip.SetData(fullSamples, 0);
        if (fullSamples.Length > maxSamples)
        {
            // Example: 48000 samples with a 16000 limit give an end position of 0.333, which
            // selects the first third.
            sliderTo.value = (float)maxSamples / fullSamples.Length;
        }

        RedrawWaveImage(0, sliderTo.value);
    }
}
