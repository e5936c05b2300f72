// Stand-in for the SFB file dialog: asks for a path on the console instead of opening a window.
using System;
using System.Linq;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string name, params string[] extensions)
        {
            Name = name;
            Extensions = extensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>
        /// Prints the title and the filters, then reads one line: its trimmed text is the chosen path.
        /// An empty line or the end of input chooses nothing.
        /// </summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            var filters = (extensions ?? new ExtensionFilter[0])
                .Select(filter => filter.Name + " [" + string.Join(", ", filter.Extensions ?? new string[0]) + "]");
            Console.Out.WriteLine(title + ": " + string.Join("; ", filters));
            string line = Console.In.ReadLine();
            return string.IsNullOrWhiteSpace(line) ? new string[0] : new[] { line.Trim() };
        }
    }
}
