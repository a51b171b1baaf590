using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tests change the working directory, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs each job through the scene that the example loads, in a temporary folder with its own Samples.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// Slot names in slot order; the first test checks that the manager lists exactly these, so
    /// index 0 is kick1, 1 is snare1 and 23 is instrument1.
    /// </summary>
    private const string Names = "kick1 snare1 special1 hihat1 kick2 snare2 special2 hihat2 kick3 snare3 special3 " +
                                 "hihat3 sfx1 sfx2 sfx3 sfx4 sfx5 sfx6 sfx7 sfx8 sfx9 sfx10 sfx11 instrument1 " +
                                 "instrument2 instrument3 instrument4 instrument5 instrument6 instrument7 " +
                                 "instrument8 instrument9 instrument10";
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    // Two seconds at 44100 Hz, negative samples included.
    private readonly short[] tone = Enumerable.Range(0, 88200).Select(i => (short)(i * 7)).ToArray();
    private readonly SampleUIManager manager;
    private readonly SampleEditorUI editor;

    static JobTests()
    {
        // ffmpeg.exe lies beside the tests, but the test host is the dotnet program, so PATH must name it.
        Environment.SetEnvironmentVariable("PATH",
            AppContext.BaseDirectory + ":" + Environment.GetEnvironmentVariable("PATH"));
    }

    public JobTests()
    {
        // Silent slots, but snare1 holds -1 and 0.5 (bytes 00 80 and 00 40).
        Directory.CreateDirectory(folder + "/Samples");
        foreach (var name in Names.Split(' '))
        {
            // Four zero bytes give two silent 16-bit samples for each slot.
            File.WriteAllBytes(folder + "/Samples/" + name + ".raw", new byte[4]);
        }

        File.WriteAllBytes(folder + "/Samples/snare1.raw", new byte[] { 0x00, 0x80, 0x00, 0x40 });
        // With the work folder current, ../Samples and ../tone.wav land in the temporary folder's
        // root.
        Directory.SetCurrentDirectory(Directory.CreateDirectory(folder + "/work").FullName);
        manager = Scene.Load();
        editor = manager.sampleEditorUI;
    }

    public void Dispose()
    {
        // The folder stops being the current directory before it is deleted.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(folder, true);
    }

    // Picks the tone, written as a 16-bit mono 44100 Hz .wav, in slot index's file dialog.
    private void Pick(int index)
    {
        using (var writer = new BinaryWriter(File.Create("../tone.wav")))
        {
            writer.Write("RIFF"u8);
            // RIFF size counts the 36 header bytes after this field plus 2 bytes per sample: 36 +
            // 176400 = 176436.
            writer.Write(36 + tone.Length * 2);
            writer.Write("WAVEfmt "u8);
            // fmt: 16 bytes, PCM, mono, 44100 Hz, 88200 bytes a second, 2-byte frames of 16 bits.
            writer.Write(new[] { 16, 0x10001, 44100, 88200, 0x100002 }.SelectMany(BitConverter.GetBytes).ToArray());
            writer.Write("data"u8);
            writer.Write(tone.Length * 2);
            writer.Write(tone.SelectMany(BitConverter.GetBytes).ToArray());
        }

        Console.SetIn(new StringReader("../tone.wav\n"));
        manager.sampleUIs[index].OpenPicker();
    }

    // Picks the tone for kick1, selects samples 44100 to 52920 and presses the editor's play button.
    private void PreviewKick1Selection()
    {
        Pick(0);
        // As fractions of the tone's 88200 samples, 0.5 gives 44100 and 0.6 gives 52920.
        editor.sliderFrom.value = 0.5f;
        editor.sliderTo.value = 0.6f;
        editor.PlaySound();
    }

    private static Color Pixel(RawImage image, int x, int y)
    {
        return ((Texture2D)image.texture).GetPixel(x, y);
    }

    [Fact]
    public void StartListsTheSlotsEachWithItsOwnWaveformAndClip()
    {
        Assert.Equal(Names.Split(' '), manager.sampleUIs.Select(slot => slot.filenameText.text));
        Assert.All(manager.sampleUIs, slot => Assert.Equal(Color.yellow, slot.filenameText.color));
        Assert.False(editor.gameObject.activeSelf);
        // snare1's bytes load as -32768/32768 = -1 and 16384/32768 = 0.5.
        var data = new float[2];
        manager.sampleUIs[1].GetComponent<AudioSource>().clip.GetData(data, 0);
        Assert.Equal(new[] { -1f, 0.5f }, data);
        // A full-scale sample reaches 127 rows above the centre row 128; the silent slot stays black.
        Assert.Equal(Color.white, Pixel(manager.sampleUIs[1].waveImage, 0, 255));
        Assert.Equal(Color.black, Pixel(manager.sampleUIs[0].waveImage, 0, 129));
    }

    [Fact]
    public void PlayPlaysTheSlotsOwnClip()
    {
        var clip = AudioClip.Create("clip", 10, 1, 44100, false);
        // CreateAudioClip puts the given clip on the slot's own AudioSource, the one that
        // PlaySound starts; slot 0's source stays idle.
        manager.sampleUIs[1].CreateAudioClip(clip);
        manager.sampleUIs[1].PlaySound();
        var source = manager.sampleUIs[1].GetComponent<AudioSource>();
        Assert.Same(clip, source.clip);
        Assert.True(source.isPlaying);
        Assert.False(manager.sampleUIs[0].GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void PickIsConvertedAndOpensUnderTheSlotLimit()
    {
        // An empty line cancels the dialog, so the editor stays hidden.
        Console.SetIn(new StringReader("\n"));
        manager.sampleUIs[0].OpenPicker();
        Assert.False(editor.gameObject.activeSelf);

        Pick(0);
        Assert.True(editor.gameObject.activeSelf);
        // The editor holds the picked tone as floats, each sample divided by 32768.
        Assert.Equal(tone.Select(sample => sample / 32768f), editor.fullSamples);
        // kick1, a short slot, caps the selection at 16000 samples, and the To slider opens at
        // that cap: 16000 / 88200 ≈ 0.181.
        Assert.Equal(16000, editor.maxSamples);
        Assert.Equal(16000f / 88200, editor.sliderTo.value);

        // A new edit starts from 0 whatever the last one selected.
        editor.sliderFrom.value = 0.3f;
        Pick(23);
        // instrument1 is a long slot capped at 44100, so To opens at 44100 / 88200 = 0.5.
        Assert.Equal(44100, editor.maxSamples);
        Assert.Equal(0.5f, editor.sliderTo.value);
        Assert.StartsWith("<color=green>From: 0\nTo: 44100\n", editor.statusText.text);
        Assert.EndsWith("instrument1.raw : Long Sample Slot (Instrument)", editor.statusText.text);
    }

    [Fact]
    public void DraggingTheSlidersRedrawsAndGatesDone()
    {
        Pick(0);
        // Selecting 0 to 44100 passes kick1's 16000 cap, so the status turns red and Done is
        // disabled and faded to half alpha.
        editor.sliderTo.value = 0.5f;
        Assert.StartsWith("<color=red>From: 0\nTo: 44100\nSamples: 44100\nMax: 16000</color>\n",
            editor.statusText.text);
        Assert.EndsWith("kick1.raw : Short Sample Slot (Drum / SFX)", editor.statusText.text);
        Assert.False(editor.doneButton.enabled);
        Assert.Equal(0.5f, editor.doneButton.GetComponent<CanvasGroup>().alpha);

        // Crossed sliders select from the smaller value.
        editor.sliderFrom.value = 0.6f;
        // From 0.6 and To 0.5 select 44100 to 52920, 8820 samples, under the cap, so Done is
        // enabled again at full alpha.
        Assert.StartsWith("<color=green>From: 44100\nTo: 52920\nSamples: 8820\n", editor.statusText.text);
        Assert.True(editor.doneButton.enabled);
        Assert.Equal(1f, editor.doneButton.GetComponent<CanvasGroup>().alpha);
        // Column 300 falls inside the selection and shows its tint, blue at a fifth; column 200
        // falls before it and stays black.
        Assert.Equal(Color.blue * .2f, Pixel(editor.waveImage, 300, 0));
        Assert.Equal(Color.black, Pixel(editor.waveImage, 200, 0));

        // An empty selection has nothing to save.
        editor.sliderTo.value = 0.6f;
        Assert.False(editor.doneButton.enabled);
    }

    [Fact]
    public void PreviewBuildsTheSelectionAndToggles()
    {
        PreviewKick1Selection();
        var source = editor.GetComponent<AudioSource>();
        // The preview clip holds only the selected 8820 samples, and a second PlaySound stops it.
        var data = new float[source.clip.samples];
        source.clip.GetData(data, 0);
        Assert.Equal(editor.fullSamples[44100..52920], data);
        Assert.True(source.isPlaying);
        editor.PlaySound();
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void DoneSavesTheSelectionAndReloadsTheSlot()
    {
        // The selection is saved as it stands, though it changed after the preview.
        PreviewKick1Selection();
        // To moves to 0.55, that is 48510, so 48510 - 44100 = 4410 samples from 44100 are saved.
        editor.sliderTo.value = 0.55f;
        editor.Done();
        // The file gets the selected samples in BitConverter's byte order; the slot then reloads
        // its clip and its waveform, which now shows at row 129.
        Assert.Equal(tone[44100..48510].SelectMany(BitConverter.GetBytes), File.ReadAllBytes("../Samples/kick1.raw"));
        Assert.Equal(4410, manager.sampleUIs[0].GetComponent<AudioSource>().clip.samples);
        Assert.Equal(Color.white, Pixel(manager.sampleUIs[0].waveImage, 0, 129));
        Assert.False(editor.gameObject.activeSelf);
    }

    [Fact]
    public void CancelStopsAndLeavesTheSlotFile()
    {
        Pick(0);
        editor.PlaySound();
        // Cancelling while the preview plays stops it and hides the editor; kick1.raw keeps its
        // four zero bytes.
        editor.Cancel();
        Assert.False(editor.GetComponent<AudioSource>().isPlaying);
        Assert.False(editor.gameObject.activeSelf);
        Assert.Equal(new byte[4], File.ReadAllBytes("../Samples/kick1.raw"));
    }

    [Fact]
    public void UploaderCallsShowDialogAndSlotStatus()
    {
        manager.OpenUploadingDialog();
        Assert.True(manager.uploadingDialog.activeSelf);
        manager.CloseUploadingDialog();
        Assert.False(manager.uploadingDialog.activeSelf);

        // SetSampleStatus colours only the slot given, green for true and yellow for false;
        // SetAllSamplesStatusFalse turns every slot yellow again.
        manager.SetSampleStatus(5, true);
        Assert.Equal(Color.green, manager.sampleUIs[5].filenameText.color);
        Assert.Equal(Color.yellow, manager.sampleUIs[4].filenameText.color);
        manager.SetSampleStatus(5, false);
        Assert.Equal(Color.yellow, manager.sampleUIs[5].filenameText.color);
        manager.SetSampleStatus(7, true);
        // Index 32, instrument10, is the last slot.
        manager.SetSampleStatus(32, true);
        manager.SetAllSamplesStatusFalse();
        Assert.All(manager.sampleUIs, slot => Assert.Equal(Color.yellow, slot.filenameText.color));
    }
}
