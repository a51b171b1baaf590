// Stand-in for the SimpleFileBrowser file dialog: the load dialog writes its title with the filters'
// extensions and reads one path from standard input. A file that exists is picked; an empty line or a
// path that names no file cancels, as the real dialog lists only existing files.
using System;
using System.IO;
using System.Linq;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        private static Filter[] filters = new Filter[0];

        public enum PickMode
        {
            Files
        }

        public class Filter
        {
            public readonly string extension;

            public Filter(string name, string extension)
            {
                this.extension = extension;
            }
        }

        public static void SetFilters(bool showAllFilesFilter, Filter[] filters)
        {
            FileBrowser.filters = filters;
        }

        public static void ShowLoadDialog(Action<string[]> onSuccess, Action onCancel, PickMode pickMode,
            bool allowMultiSelection, string initialPath, string initialFilename, string title, string loadButtonText)
        {
            Console.WriteLine(title + " (" + string.Join(" ", filters.Select(filter => filter.extension)) + "):");
            var path = Console.ReadLine();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                onCancel();
            }
            else
            {
                onSuccess(new[] { path });
            }
        }
    }
}
