// Stand-in for the Unity engine's loading: Resources (from Application.dataPath + "/Resources/"),
// TextAsset, WWW (plain paths, file:// and http(s)://, finished when made), Caching and AssetBundle
// (a bundle file here is a plain zip of prefab files named by asset name).
//
// Prefab format of this stand-in (the engine's own is out of reach): a text file, extension
// .prefab, one object a line, two spaces of indent per child level:
//     Name | Component field=value ... Component ... | x y z | rx ry rz | sx sy sz
// Everything after the name is optional; the pose is local, rotations are Euler degrees; component
// types are found by their short name (UnityEngine's first), and a field=value after one sets that
// public field of it. Lines starting with # are comments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public string text { get { return Loader.Text(data); } }
    }

    internal static class Loader
    {
        internal static string Text(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }

        static readonly string[] prefabExt = { ".prefab" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] textExt = { ".txt", ".bytes", ".bvh", ".xml", ".json", ".html", ".csv" };
        static readonly string[] audioExt = { ".wav" };
        static readonly string[] movieExt = { ".mp4", ".mov", ".ogv", ".webm" };

        internal static string[] Extensions(Type t)
        {
            if (t == typeof(GameObject)) return prefabExt;
            if (t == typeof(Texture2D) || t == typeof(Texture)) return imageExt;
            if (t == typeof(TextAsset)) return textExt;
            if (t == typeof(AudioClip)) return audioExt;
            if (t == typeof(MovieTexture)) return movieExt;
            return prefabExt.Concat(imageExt).Concat(textExt).Concat(audioExt).Concat(movieExt).ToArray();
        }

        /// <summary>Makes the asset that a file holds, by its extension.</summary>
        internal static Object FromBytes(string name, string ext, byte[] data, string path)
        {
            ext = ext.ToLowerInvariant();
            if (prefabExt.Contains(ext)) return ParsePrefab(Text(data));
            if (imageExt.Contains(ext)) { Texture2D t = Texture2D.Decode(data); if (t != null) t.name = name; return t; }
            if (audioExt.Contains(ext)) { AudioClip c = AudioClip.FromWav(data); if (c != null) c.name = name; return c; }
            if (movieExt.Contains(ext)) return new MovieTexture(path, data) { name = name };
            return new TextAsset { name = name, data = data };
        }

        static Type FindType(string n)
        {
            foreach (string prefix in new[] { "UnityEngine.", "UnityEngine.UI.", "UnityEngine.Video.", "" })
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = asm.GetType(prefix + n);
                    if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
                }
            throw new Exception("prefab: unknown component " + n);
        }

        static Vector3 Vec(string s, Vector3 dflt)
        {
            string[] v = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (v.Length != 3) return dflt;
            return new Vector3(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture), float.Parse(v[2], CultureInfo.InvariantCulture));
        }

        /// <summary>Reads the prefab format above into an object tree outside the scene.</summary>
        internal static GameObject ParsePrefab(string text)
        {
            var stack = new List<GameObject>();
            GameObject root = null;
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                if (raw.Trim() == "" || raw.TrimStart().StartsWith("#")) continue;
                int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                string[] parts = raw.Trim().Split('|').Select(p => p.Trim()).ToArray();
                string[] comps = parts.Length > 1 ? parts[1].Split((char[])null, StringSplitOptions.RemoveEmptyEntries) : new string[0];
                var g = new GameObject(parts[0], false, comps.Contains("RectTransform"));
                Component last = null;
                foreach (string c in comps)
                {
                    int eq = c.IndexOf('=');
                    if (eq > 0) { var f = last.GetType().GetField(c.Substring(0, eq)); f.SetValue(last, Convert.ChangeType(c.Substring(eq + 1), f.FieldType, CultureInfo.InvariantCulture)); }
                    else if (c != "RectTransform" && c != "Transform") last = g.AddComponent(FindType(c));
                }
                if (parts.Length > 2) g.transform.localPosition = Vec(parts[2], Vector3.zero);
                if (parts.Length > 3) g.transform.localRotation = Quaternion.Euler(Vec(parts[3], Vector3.zero));
                if (parts.Length > 4) g.transform.localScale = Vec(parts[4], Vector3.one);
                if (depth == 0) root = g;
                else { g.transform.parentT = stack[depth - 1].transform; stack[depth - 1].transform.children.Add(g.transform); }
                if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(g);
            }
            return root;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.Name;
            if (cache.TryGetValue(key, out Object hit) && hit != null) return hit;
            string basePath = Path.Combine(Application.dataPath, "Resources", path.Replace('\\', '/'));
            foreach (string ext in Loader.Extensions(type))
                if (File.Exists(basePath + ext))
                {
                    Object o = Loader.FromBytes(Path.GetFileName(path), ext, File.ReadAllBytes(basePath + ext), basePath + ext);
                    if (o != null && type.IsInstanceOfType(o)) return cache[key] = o;
                }
            return null;
        }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
    }

    /// <summary>Loads when made, so isDone is true at once; error is null on success.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string url { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public override bool keepWaiting { get { return false; } }
        string localPath;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using (var client = new WebClient()) bytes = client.DownloadData(url);
                }
                else
                {
                    localPath = url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url;
                    bytes = File.ReadAllBytes(localPath);
                }
            }
            catch (WebException e)
            {
                error = e.Response is HttpWebResponse r ? (int)r.StatusCode + " " + r.StatusDescription : e.Message;
            }
            catch (Exception e)
            {
                error = "Couldn't open file " + localPath + ": " + e.Message;
            }
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so each call reads or downloads again,
        /// whereas Unity keeps the downloaded bundle in its cache under that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public string text { get { return error == null ? Loader.Text(bytes) : ""; } }
        public Texture2D texture { get { return error == null ? Texture2D.Decode(bytes) : null; } }
        public AudioClip GetAudioClip()
        {
            AudioClip clip = error == null ? AudioClip.FromWav(bytes) : null;
            if (clip != null) clip.name = Path.GetFileNameWithoutExtension(url);
            return clip;
        }
        public MovieTexture GetMovieTexture() { return error == null ? new MovieTexture(localPath ?? url, bytes) : null; }
        public AssetBundle assetBundle
        {
            get
            {
                if (error != null) return null;
                try { return new AssetBundle(new ZipArchive(new MemoryStream(bytes))); }
                catch (InvalidDataException) { return null; }
            }
        }
        /// <summary>
        /// Does nothing here, whereas Unity's Dispose releases the request and the data it holds.
        /// </summary>
        public void Dispose() { }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>A zip of asset files; an asset is the entry whose name without extension matches.</summary>
    public class AssetBundle : Object
    {
        readonly ZipArchive zip;
        internal AssetBundle(ZipArchive zip) { this.zip = zip; }

        public Object LoadAsset(string name, Type type)
        {
            foreach (ZipArchiveEntry e in zip.Entries)
            {
                if (!string.Equals(Path.GetFileNameWithoutExtension(e.Name), name, StringComparison.OrdinalIgnoreCase)) continue;
                string ext = Path.GetExtension(e.Name);
                if (ext == "") ext = ".prefab";
                if (!Loader.Extensions(type).Contains(ext.ToLowerInvariant())) continue;
                using (var s = e.Open())
                using (var m = new MemoryStream())
                {
                    s.CopyTo(m);
                    Object o = Loader.FromBytes(name, ext, m.ToArray(), e.FullName);
                    if (o != null && type.IsInstanceOfType(o)) return o;
                }
            }
            return null;
        }
        /// <summary>
        /// Loads at once, so the request is already finished when it is returned, whereas Unity
        /// loads in the background and fills asset only when the request is done.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { asset = LoadAsset(name, type) }; }
        /// <summary>
        /// The flag is ignored and assets already loaded stay alive, with only the zip closed,
        /// whereas Unity, given true, also destroys every asset loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { zip.Dispose(); }
    }
}
