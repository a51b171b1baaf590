/*
 * Owns the list of sample slots and the shared editor panel, and exposes itself through the static
 * instance so slots can open the editor. At Start it creates 33 slots from the prefab in this
 * order: kick, snare, special and hihat 1 to 3, then sfx1 to 11, then instrument1 to 10. Each slot
 * loads its file at once. OpenSampleEditor shows the editor and picks the slot's sample limit from
 * its file name.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SampleUIManager : MonoBehaviour
{
    //dialog that gets turned on and off while the user is uploading files
    public GameObject uploadingDialog;
    public SampleEditorUI sampleEditorUI;
    public List<SampleUI> sampleUIs = new List<SampleUI>();
    public TMP_InputField[] textMeshInputField;
    public SampleUI sampleUIPrefab;
    public Transform content;
    /// <summary>
    /// Set in Awake. Slots reach it from CutFile, which runs only after a user pick, so Awake has
    /// run by then.
    /// </summary>
    public static SampleUIManager instance;

    private void Awake()
    {
        // The editor starts hidden until a slot opens it.
        sampleEditorUI.gameObject.SetActive(false);
        instance = this;
    }

    public void OpenUploadingDialog()
    {
        uploadingDialog.SetActive(true);
    }

    public void CloseUploadingDialog()
    {
        uploadingDialog.SetActive(false);
    }

    /// <summary>
    /// The index follows creation order in Start: 0-11 are drums, kick, snare, special and hihat
    /// for each number; 12-22 are sfx; 23-32 are instruments.
    /// </summary>
    public void SetSampleStatus(int index, bool status)
    {
        sampleUIs[index].SetStatus(status);
    }

    public void SetAllSamplesStatusFalse()
    {
        foreach (var sampleUI in sampleUIs)
        {
            sampleUI.SetStatus(false);
        }
    }

    public void OpenSampleEditor(string filename, byte[] rawFile, SampleUI sampleUI)
    {
        sampleEditorUI.gameObject.SetActive(true);
        Debug.Log("OpenSampleEditor" + filename);
        // Names containing "instrument" get 44100 samples, one second at the 44100 Hz rate used
        // throughout. All other names get 16000, which the editor labels a short slot.
        sampleEditorUI.Setup(filename, rawFile, (filename.Contains("instrument")) ? 44100 : 16000, sampleUI);
    }


    private void Start()
    {
        SampleUI sample = null;

        for (var i = 1; i < 4; i++)
        {
            sample = Instantiate(sampleUIPrefab, transform);
            sample.Setup($"kick{i}.raw");
            // With worldPositionStays set to false, the prefab keeps its local layout under
            // content.
            sample.transform.SetParent(content, false);
            sampleUIs.Add(sample);
            sample = Instantiate(sampleUIPrefab, transform);
            sample.Setup($"snare{i}.raw");
            sample.transform.SetParent(content, false);
            sampleUIs.Add(sample);
            sample = Instantiate(sampleUIPrefab, transform);
            sample.Setup($"special{i}.raw");
            sample.transform.SetParent(content, false);
            sampleUIs.Add(sample);
            sample = Instantiate(sampleUIPrefab, transform);
            sample.Setup($"hihat{i}.raw");
            sample.transform.SetParent(content, false);
            sampleUIs.Add(sample);
        }

        for (var i = 1; i < 12; i++)
        {
            sample = Instantiate(sampleUIPrefab, transform);
            sample.Setup("sfx" + i + ".raw");
            sample.transform.SetParent(content, false);
            sampleUIs.Add(sample);
        }

        for (var i = 1; i < 11; i++)
        {
            sample = Instantiate(sampleUIPrefab, transform);
            sample.Setup("instrument" + i + ".raw");
            sample.transform.SetParent(content, false);
            sampleUIs.Add(sample);
        }
    }
}
