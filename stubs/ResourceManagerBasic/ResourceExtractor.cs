// Stand-in for the company's resource extractor (ResourceManagerBasic.dll): reads the managed string
// resources of one file, the .resources embedded in a managed .dll or .exe, or a .resx file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;

namespace ResourceManager
{
    /// <summary>
    /// Reads the string resources of one file; other resources, other files and files that are no assemblies give none.
    /// </summary>
    public class ResourceExtractor
    {
        #region Member data

        private const string ResourcesExtension = ".resources";
        private const string ResxExtension = ".resx";

        #endregion

        #region Properties

        /// <summary>
        /// The file paths in the keys keep their letter case; otherwise they are lowercased, as the globalizer compares
        /// module paths. One setting for every extractor: the globalizer sets it through an instance of its own.
        /// </summary>
        public static bool UseExactPath { get; set; }

        #endregion

        #region Reading

        /// <summary>
        /// The strings of a .dll, .exe or .resx file, each as { resource name, key, value }: the resource name of an embedded
        /// .resources is its manifest name without the extension, that of a .resx file its file name without the extension.
        /// </summary>
        internal static List<string[]> ReadStrings(string file)
        {
            List<string[]> strings = new List<string[]>();
            try
            {
                if (ResxExtension.Equals(Path.GetExtension(file), StringComparison.OrdinalIgnoreCase))
                {
                    ReadResx(file, strings);
                }
                else
                {
                    ReadAssembly(file, strings);
                }
            }
            catch (BadImageFormatException)
            {
                // not a managed assembly: its Win32 resources are not served
            }
            catch (IOException)
            {
                // a file that cannot be read, or an assembly of the same identity read from another path
            }
            catch (ArgumentException)
            {
                // a .resx file that is not one
            }
            return strings;
        }

        /// <summary>
        /// The string entries of the .resources embedded in an assembly, loaded for reflection only. (Mono's
        /// ResourceReader.GetResourceData gives wrong types for .resources written by other tools, so the values tell;
        /// Mono gives the assembly first read for every later path of the same identity.)
        /// </summary>
        private static void ReadAssembly(string file, List<string[]> strings)
        {
            Assembly assembly = Assembly.ReflectionOnlyLoadFrom(file);
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (!name.EndsWith(ResourcesExtension, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string resourceName = name.Substring(0, name.Length - ResourcesExtension.Length);
                using (ResourceReader reader = new ResourceReader(assembly.GetManifestResourceStream(name)))
                {
                    IDictionaryEnumerator entry = reader.GetEnumerator();
                    while (entry.MoveNext())
                    {
                        string value = ValueOf(entry) as string;
                        if (null != value)
                        {
                            strings.Add(new string[] { resourceName, (string)entry.Key, value });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The value of a .resources entry; null when its type cannot be had here.
        /// </summary>
        private static object ValueOf(IDictionaryEnumerator entry)
        {
            try
            {
                return entry.Value;
            }
            catch (SerializationException)
            {
                return null;
            }
            catch (TypeLoadException)
            {
                return null;
            }
            catch (IOException)
            {
                // the assembly of the value's type
                return null;
            }
        }

        /// <summary>
        /// The string entries of a .resx file; the other entries are not deserialized.
        /// </summary>
        private static void ReadResx(string file, List<string[]> strings)
        {
            string resourceName = Path.GetFileNameWithoutExtension(file);
            using (ResXResourceReader reader = new ResXResourceReader(file))
            {
                reader.UseResXDataNodes = true;
                foreach (DictionaryEntry entry in reader)
                {
                    ResXDataNode node = (ResXDataNode)entry.Value;
                    string typeName = node.GetValueTypeName((ITypeResolutionService)null);
                    if (typeof(string).FullName == typeName.Split(',')[0].Trim())
                    {
                        strings.Add(new string[] { resourceName, (string)entry.Key, (string)node.GetValue((ITypeResolutionService)null) });
                    }
                }
            }
        }

        #endregion
    }
}
