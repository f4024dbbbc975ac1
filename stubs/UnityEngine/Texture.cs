// Stand-in for the Unity engine (UnityEngine): Texture and Texture2D, pixels kept in memory
// (index y * width + x, row 0 at the bottom), PNG decoding through StbImageSharp.
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
        public void Apply() { }

        /// <summary>Decodes an image; anything else gives an 8x8 placeholder, as Unity does.</summary>
        internal static Texture2D Decode(byte[] bytes)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha); }
            catch { return new Texture2D(8, 8); }
            if (image == null) return new Texture2D(8, 8);
            int w = image.Width, h = image.Height;
            Texture2D tex = new Texture2D(w, h);
            byte[] d = image.Data;
            for (int row = 0; row < h; row++)
                for (int x = 0; x < w; x++)
                {
                    int s = (row * w + x) * 4;
                    tex.pixels[(h - 1 - row) * w + x] = new Color32(d[s], d[s + 1], d[s + 2], d[s + 3]);
                }
            return tex;
        }
    }
}
