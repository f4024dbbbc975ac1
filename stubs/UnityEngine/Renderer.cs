// Stand-in for the Unity engine (UnityEngine): Renderer, SkinnedMeshRenderer, Material and Shader
// (nothing is drawn; materials keep their colour, texture and shader).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a Shader here, made on first use and reused for later calls with the same
        /// name, unlike Unity, where Shader.Find gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!known.TryGetValue(name, out Shader s)) known[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
        }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool instanced;

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = (Material[])value.Clone(); instanced = false; }
        }

        /// <summary>This renderer's own materials: copies of the shared ones, made on the first read.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    for (int i = 0; i < mats.Length; i++)
                        if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
                    instanced = true;
                }
                return (Material[])mats.Clone();
            }
            set { mats = (Material[])value.Clone(); instanced = true; }
        }

        internal override void CopyFrom(Component original, Dictionary<object, object> map)
        {
            Renderer r = (Renderer)original;
            mats = (Material[])r.mats.Clone();
            enabled = r.enabled;
        }
    }

    public class SkinnedMeshRenderer : Renderer { }
}
