// Stand-in for the Unity engine: UnityEngine.Resources and TextAsset. Assets are files under
// Application.dataPath + "/Resources/": Load(path) finds "<path>.<any extension>" (LoadAll: the files of
// the folder "<path>"). A TextAsset holds the file's content; any other asset kind is a blank instance
// named after the file. A missing file gives null (LoadAll: an empty array).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] m_Bytes = new byte[0];

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                string content = System.Text.Encoding.UTF8.GetString(m_Bytes);
                return content.Length > 0 && content[0] == '\uFEFF' ? content.Substring(1) : content;
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        private static string Root
        {
            get { return Application.dataPath + "/Resources"; }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path);
            if (file == null)
            {
                return null;
            }
            return CreateAsset(file, systemTypeInstance);
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> assets = new List<Object>();
            string folder = Path.Combine(Root, path ?? "");
            if (Directory.Exists(folder))
            {
                string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    Object asset = CreateAsset(file, systemTypeInstance);
                    if (asset != null)
                    {
                        assets.Add(asset);
                    }
                }
            }
            Array array = Array.CreateInstance(systemTypeInstance, assets.Count);
            for (int i = 0; i < assets.Count; i++)
            {
                array.SetValue(assets[i], i);
            }
            return (Object[])array;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return (T[])FindObjectsOfTypeAll(typeof(T));
        }

        /// <summary>Every live object of the type, inactive ones included (the array's element type is the given type).</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            // This stub lists only what ObjectRegistry.FindAll yields, with inactive objects
            // included; Unity's version also returns hidden objects such as prefab contents and
            // internal objects.
            List<Object> found = new List<Object>(ObjectRegistry.FindAll(type, true));
            Array array = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                array.SetValue(found[i], i);
            }
            return (Object[])array;
        }

        private static string FindFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string full = Path.Combine(Root, path);
            string folder = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            string[] files = Directory.GetFiles(folder, name + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (!file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) && Path.GetFileNameWithoutExtension(file) == name)
                {
                    return file;
                }
            }
            return null;
        }

        private static Object CreateAsset(string file, Type type)
        {
            Object asset;
            // Asking for the base Object type turns any file into a TextAsset in this stub,
            // whatever its kind, unlike Unity, which returns the asset the file actually holds.
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && !type.IsAbstract)
            {
                try
                {
                    asset = (Object)Activator.CreateInstance(type, true);
                }
                catch (MissingMethodException)
                {
                    asset = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                    asset.m_InstanceID = Object.NextInstanceId();
                }
            }
            else
            {
                // A GameObject, component or abstract type gives null in this stub, so prefabs
                // cannot be loaded, unlike Unity, which returns the prefab or its component.
                return null;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }
    }
}
