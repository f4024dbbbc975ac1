// Stand-in for the Unity engine (UnityEngine): WWW (a real HTTP GET or POST, or a file read for
// file:// and jar:file://A!/B addresses), WWWForm and AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });

        readonly string _url;
        volatile bool done;
        byte[] _bytes;
        string _error;
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url;
            if (url.StartsWith("file://")) ReadFile(url.Substring("file://".Length));
            else if (url.StartsWith("jar:file://"))
            {
                string[] parts = url.Substring("jar:file://".Length).Split("!/", 2);
                // The part before "!/" is taken as a folder on disk and the part after as a path
                // inside it, whereas Unity on Android reads that entry out of the jar (apk)
                // archive itself.
                ReadFile(parts.Length == 2 ? Path.Combine(parts[0], parts[1]) : parts[0]);
            }
            else Task.Run(() => Fetch(postData, headers));
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so each call starts a fresh fetch, unlike
        /// Unity, which keeps bundles in a cache keyed by address and version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        void ReadFile(string path)
        {
            try { _bytes = File.ReadAllBytes(path); }
            catch (Exception e) { _error = e.Message; }
            done = true;
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, _url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { _error = e.Message; }
            done = true;
        }

        public bool isDone { get { return done; } }
        public string error { get { return done ? _error : null; } }
        public byte[] bytes { get { return done && _bytes != null ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>A new texture decoded from the bytes, pixel 0 at the bottom left.</summary>
        public Texture2D texture { get { return Texture2D.Decode(bytes); } }

        /// <summary>The bundle named by the downloaded text: one component type name a line; null after an error.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && done && _error == null)
                {
                    string file = _url.Split('?')[0];
                    file = Path.GetFileNameWithoutExtension(file.Substring(file.LastIndexOf('/') + 1));
                    bundle = AssetBundle.Create(file, text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
                }
                return bundle;
            }
        }

    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        /// <summary>The urlencoded body, a=1&amp;b=2.</summary>
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? "")))); }
        }
    }

    public class AssetBundle : Object
    {
        public Object mainAsset { get; private set; }

        /// <summary>
        /// Makes the main asset: a prefab named <paramref name="name"/> with one component of each line's type.
        /// A renderer's line may name its materials' shaders after a colon: "SkinnedMeshRenderer: A; B".
        /// </summary>
        internal static AssetBundle Create(string name, IEnumerable<string> lines)
        {
            GameObject go = new GameObject(name);
            go.prefab = true;
            foreach (string line in lines)
            {
                string typeName = line.Split(':')[0].Trim();
                Type type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                    .FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
                if (type == null) Debug.LogError("AssetBundle " + name + ": no component type " + typeName);
                else if (go.AddComponentRaw(type) is Renderer r && line.Contains(':'))
                    r.sharedMaterials = line.Substring(line.IndexOf(':') + 1).Split(';')
                        .Select(shader => new Material(Shader.Find(shader.Trim())) { name = name }).ToArray();
            }
            return new AssetBundle { name = name, mainAsset = go };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) Destroy(mainAsset);
            destroyed = true;
        }
    }
}
