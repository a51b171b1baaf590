/*
 * Builds the objects a loaded scene would hold: a slot prefab, the sample editor and the manager,
 * each a plain object whose fields are set by hand. It then calls Awake on the editor and Awake
 * and Start on the manager by name, and returns the manager ready for use.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part when the scene loads: builds the scene's objects, then sends Awake and Start.
/// </summary>
public static class Scene
{
    public static SampleUIManager Load()
    {
        // The slot prefab.
        var slotObject = new GameObject();
        slotObject.AddComponent<AudioSource>();
        var slot = slotObject.AddComponent<SampleUI>();
        slot.filenameText = slotObject.AddComponent<TextMeshProUGUI>();
        slot.waveImage = slotObject.AddComponent<RawImage>();

        var editorObject = new GameObject();
        editorObject.AddComponent<AudioSource>();
        var editor = editorObject.AddComponent<SampleEditorUI>();
        // The CanvasGroup goes on the button's own object, where the tests read its alpha through
        // GetComponent.
        editor.doneButton = new GameObject().AddComponent<Button>();
        editor.doneButton.gameObject.AddComponent<CanvasGroup>();
        editor.sliderFrom = new GameObject().AddComponent<Scrollbar>();
        editor.sliderTo = new GameObject().AddComponent<Scrollbar>();
        editor.waveImage = editorObject.AddComponent<RawImage>();
        editor.statusText = editorObject.AddComponent<TextMeshProUGUI>();

        var managerObject = new GameObject();
        var manager = managerObject.AddComponent<SampleUIManager>();
        manager.uploadingDialog = new GameObject();
        manager.uploadingDialog.SetActive(false);
        manager.content = new GameObject().transform;
        manager.sampleEditorUI = editor;
        manager.sampleUIPrefab = slot;

        // The slot prefab gets no Awake or Start here; only the editor and the manager do.
        editorObject.SendMessage("Awake");
        managerObject.SendMessage("Awake");
        managerObject.SendMessage("Start");
        return manager;
    }
}
