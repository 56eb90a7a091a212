// Stand-in for the company's resource extractor (ResourceManagerBasic.dll): finds the managed string
// resources under a path and reports them as resource keys to the callback the globalizer sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ResourceManager
{
    /// <summary>
    /// Receives a batch of found resource keys; true ends the search.
    /// </summary>
    public delegate bool DelegateFetchResourcesCallback(ArrayList foundResourceKeys);

    /// <summary>
    /// Finds the string resources of the .dll, .exe and .resx files under a path and reports their keys, each
    /// "&lt;d&gt;[hash][value]&lt;d&gt;ManagedString&lt;d&gt;file path&lt;d&gt;resource name&lt;d&gt;key", d a character none of the
    /// parts holds. The value carries a pseudo-localization tag, a hash of its resource name and key, as the globalizer
    /// takes only tagged values once a pseudo-localization style is chosen.
    /// </summary>
    public class ResourceFetcher
    {
        #region Member data

        private const uint ManagedStrings = 0x1;
        private const uint RelativePaths = 0x00200000;
        private const string ManagedStringType = "ManagedString";
        private const string HashCharacters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const int HashLength = 5;
        private static readonly string[] ResourceFileExtensions = { ".dll", ".exe", ".resx" };

        #endregion

        #region Properties

        /// <summary>
        /// Receives the keys found, a batch for each file.
        /// </summary>
        public DelegateFetchResourcesCallback FetchResourcesCallback { get; set; }

        /// <summary>
        /// Set false, the search ends before the next file.
        /// </summary>
        public bool EnableSearch { get; set; } = true;

        #endregion

        #region Fetching

        /// <summary>
        /// Reports the keys of the file, or of the files under the directory (only the modules listed, when some are), whose
        /// values hold the search string. Of the search types, the managed strings are served; the 0x00200000 bit writes the
        /// file paths relative to the path searched, else they are full. Each folder read is shown in currentPath and each key
        /// added as a row of output, when they are given.
        /// </summary>
        public void FetchResources(string fileOrDirectory, uint searchTypes, string searchString, ArrayList modules, TextBox currentPath, ListView output)
        {
            if (0 == (searchTypes & ManagedStrings))
            {
                return;
            }
            string root = Path.GetFullPath(fileOrDirectory);
            if (File.Exists(root))
            {
                FetchFile(root, Path.GetDirectoryName(root), searchTypes, searchString, output);
                return;
            }
            if (!Directory.Exists(root))
            {
                throw new DirectoryNotFoundException("Could not find " + fileOrDirectory);
            }

            Stack<string> folders = new Stack<string>();
            folders.Push(root);
            while (0 < folders.Count && EnableSearch)
            {
                string folder = folders.Pop();
                OnControl(currentPath, delegate() { currentPath.Text = folder; });
                try
                {
                    string[] files = Directory.GetFiles(folder);
                    Array.Sort(files, StringComparer.Ordinal);
                    foreach (string file in files)
                    {
                        if (!EnableSearch ||
                            (IsResourceFile(file) && IsModuleRead(file, modules) && FetchFile(file, root, searchTypes, searchString, output)))
                        {
                            return;
                        }
                    }
                    string[] subfolders = Directory.GetDirectories(folder);
                    Array.Sort(subfolders, StringComparer.Ordinal);
                    Array.Reverse(subfolders);
                    foreach (string subfolder in subfolders)
                    {
                        folders.Push(subfolder);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // a folder that may not be read
                }
            }
        }

        /// <summary>
        /// Reports the keys of one file; true when the callback ends the search.
        /// </summary>
        private bool FetchFile(string file, string root, uint searchTypes, string searchString, ListView output)
        {
            string path = 0 != (searchTypes & RelativePaths) ? file.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar) : file;
            if (!ResourceExtractor.UseExactPath)
            {
                path = path.ToLowerInvariant();
            }

            ArrayList keys = new ArrayList();
            foreach (string[] resource in ResourceExtractor.ReadStrings(file))
            {
                if (!string.IsNullOrEmpty(searchString) && -1 == resource[2].IndexOf(searchString, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string[] parts = { "[" + Hash(resource[0] + "." + resource[1]) + "][" + resource[2] + "]", ManagedStringType, path, resource[0], resource[1] };
                string delimiter = Delimiter(parts).ToString();
                keys.Add(delimiter + string.Join(delimiter, parts));
                OnControl(output, delegate() { output.Items.Add(new ListViewItem(parts)); });
            }
            return 0 < keys.Count && null != FetchResourcesCallback && FetchResourcesCallback(keys);
        }

        #endregion

        #region Helpers

        private static bool IsResourceFile(string file)
        {
            return -1 != Array.IndexOf(ResourceFileExtensions, Path.GetExtension(file).ToLowerInvariant());
        }

        /// <summary>
        /// Without a module list every file is read; with one, the files it names (the globalizer lowercases them).
        /// </summary>
        private static bool IsModuleRead(string file, ArrayList modules)
        {
            if (null == modules || 0 == modules.Count)
            {
                return true;
            }
            foreach (string module in modules)
            {
                if (string.Equals(module, file, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The pseudo-localization hash of a resource: five letters or digits of its FNV-1a hash.
        /// </summary>
        private static string Hash(string resource)
        {
            uint hash = 2166136261;
            foreach (char character in resource)
            {
                hash = (hash ^ character) * 16777619;
            }
            char[] hash36 = new char[HashLength];
            for (int i = 0; i < HashLength; i++, hash /= (uint)HashCharacters.Length)
            {
                hash36[i] = HashCharacters[(int)(hash % HashCharacters.Length)];
            }
            return new string(hash36);
        }

        /// <summary>
        /// The first character from ';' on that none of the parts holds.
        /// </summary>
        private static char Delimiter(string[] parts)
        {
            string text = string.Concat(parts);
            char delimiter = ';';
            while (-1 != text.IndexOf(delimiter))
            {
                delimiter++;
            }
            return delimiter;
        }

        /// <summary>
        /// Runs the action on the control's thread; nothing when there is no control or it is closed.
        /// </summary>
        private static void OnControl(Control control, MethodInvoker action)
        {
            if (null == control)
            {
                return;
            }
            try
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(action);
                }
                else
                {
                    action();
                }
            }
            catch (InvalidOperationException)
            {
                // the control is closing or closed
            }
        }

        #endregion
    }
}
