// Stand-in for the engine's Texture2D: a readable grid of pixels, row by row from the bottom-left.
namespace UnityEngine
{
    public class Texture2D : Object
    {
        readonly Color[] pixels;
        public readonly int width, height;

        public Texture2D(int width, int height)
        {
            pixels = new Color[width * height];
            this.width = width;
            this.height = height;
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color32[] GetPixels32()
        {
            var c = new Color32[pixels.Length];
            for (int i = 0; i < c.Length; i++) c[i] = pixels[i];
            return c;
        }
        public void SetPixels(Color[] colors) { System.Array.Copy(colors, pixels, pixels.Length); }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        /// <summary>
        /// Does nothing in this stub, whereas Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }
}
