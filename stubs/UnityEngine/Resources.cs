// A stand-in for the Unity engine: loading assets from the Resources folder
// (Application.dataPath + "/resources/"). Text assets are the .xml files; textures are blank,
// sized from the header of the placeholder .png files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>The asset at path (no extension), or null when there is none.</summary>
        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>The asset at path that is a systemTypeInstance, or null when there is none.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = Find(path + ".xml");
                if (file != null) return Cached(file, () => new TextAsset(Path.GetFileName(path), file));
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
            {
                string file = Find(path + ".png");
                if (file != null) return Cached(file, () => LoadTexture(path, file));
            }
            return null;
        }

        /// <summary>Frees the asset; Load hands out a new object.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is null) return;
            foreach (var pair in loaded)
                if (ReferenceEquals(pair.Value, assetToUnload)) { loaded.Remove(pair.Key); break; }
        }

        static Object Cached(string file, Func<Object> make)
        {
            if (!loaded.TryGetValue(file, out Object o) || !o)
                loaded[file] = o = make();
            return o;
        }

        internal static string ReadText(string file) => File.ReadAllText(file, Encoding.UTF8);

        /// <summary>A blank texture named path, its size read from the PNG IHDR chunk.</summary>
        static Texture2D LoadTexture(string path, string file)
        {
            byte[] head = new byte[24];
            using (FileStream s = File.OpenRead(file))
                if (s.Read(head, 0, 24) < 24) return null;
            if (head[0] != 0x89 || head[1] != (byte)'P' || head[2] != (byte)'N' || head[3] != (byte)'G' ||
                Encoding.ASCII.GetString(head, 12, 4) != "IHDR")
                return null;
            int w = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19];
            int h = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
            return w > 0 && h > 0 ? new Texture2D(path, w, h) : null;
        }

        /// <summary>The file under the resources folder, or null when there is none.</summary>
        static string Find(string relative)
        {
            string file = Path.Combine(Application.dataPath, "resources", relative);
            return File.Exists(file) ? file : null;
        }
    }
}
