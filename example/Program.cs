using System;
using System.Globalization;
using UnityEngine;

// Loads the scene, then passes on the user's clicks from standard input, one a line: play N, open N
// (the file dialog reads the path from the next line), from X, to X, preview, done and cancel.
var manager = Scene.Load();
var editor = manager.sampleEditorUI;
Print();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ');
    // The editor's controls take clicks only while it is shown.
    var editing = editor.gameObject.activeSelf;
    switch (words[0])
    {
        case "play":
            manager.sampleUIs[int.Parse(words[1])].PlaySound();
            break;
        case "open":
            manager.sampleUIs[int.Parse(words[1])].OpenPicker();
            break;
        case "from" when editing:
            editor.sliderFrom.value = float.Parse(words[1], CultureInfo.InvariantCulture);
            break;
        case "to" when editing:
            editor.sliderTo.value = float.Parse(words[1], CultureInfo.InvariantCulture);
            break;
        case "preview" when editing:
            editor.PlaySound();
            break;
        // A disabled button takes no click.
        case "done" when editing && editor.doneButton.enabled:
            editor.Done();
            break;
        case "cancel" when editing:
            editor.Cancel();
            break;
    }

    Print();
}

// The editor's status while it is open, otherwise the slot list.
void Print()
{
    if (editor.gameObject.activeSelf)
    {
        Console.WriteLine(editor.statusText.text);
        return;
    }

    for (var i = 0; i < manager.sampleUIs.Count; i++)
    {
        var text = manager.sampleUIs[i].filenameText;
        Console.WriteLine(i + " " + text.text + " " + (text.color == Color.green ? "green" : "yellow"));
    }
}
