// Stand-in for Unity's assets and scene components: blank sprites, textures, fonts and audio clips; camera, canvas, audio source, input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public sealed class Texture2D : Texture
    {
        internal byte[] encoded = new byte[0];
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public Color[] GetPixels() { return pixels ?? (pixels = new Color[width * height]); }
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            Color[] all = GetPixels(), block = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) block[j * w + i] = all[(y + j) * width + x + i];
            return block;
        }
        public Color32[] GetPixels32() { return Array.ConvertAll(GetPixels(), c => (Color32)c); }
        public void SetPixels32(Color32[] colors) { pixels = Array.ConvertAll(colors, c => (Color)c); }
        /// <summary>Raw RGBA32 bytes, four a pixel, rows from the bottom.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            // Data is always read as RGBA32, whatever format the constructor was given, whereas
            // Unity reads raw data in the texture's own format, three bytes a pixel for RGB24.
            if (data.Length < width * height * 4) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            Color32[] colors = new Color32[width * height];
            for (int i = 0; i < colors.Length; i++) colors[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
            SetPixels32(colors);
        }
        public void SetPixels(Color[] colors) { pixels = colors; }
        public void Apply() { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = null; return true; }
        /// <summary>Copies from the active render texture; with none active (the screen) nothing is read.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null) return;
            Color[] from = rt.GetPixels(), to = GetPixels();
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j, dx = destX + i, dy = destY + j;
                    if (sx < rt.width && sy < rt.height && dx < width && dy < height) to[dy * width + dx] = from[sy * rt.width + sx];
                }
        }
        /// <summary>The loaded bytes, or the pixels (blank where nothing drew them) as an RGB PNG.</summary>
        public byte[] EncodeToPNG()
        {
            if (encoded.Length > 0) return encoded;
            // Alpha is never written, whereas Unity's EncodeToPNG keeps an alpha channel for
            // textures that have one.
            Color[] all = GetPixels();
            System.IO.MemoryStream raw = new System.IO.MemoryStream();
            using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Fastest, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++)
                        foreach (float c in new[] { all[y * width + x].r, all[y * width + x].g, all[y * width + x].b }) z.WriteByte((byte)Mathf.Clamp(c * 255f, 0f, 255f));
                }
            System.IO.MemoryStream png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, width);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8; header[9] = 2; // 8 bits a channel, RGB
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(System.IO.Stream png, string type, byte[] data)
        {
            byte[] typed = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
            data.CopyTo(typed, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            byte[] number = new byte[4];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(typed);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }
    }

    public static class ImageConversion
    {
        /// <summary>Keeps the bytes; reads the size from a PNG header when there is one.</summary>
        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            // Any non-empty data succeeds, and a non-PNG keeps the old size, whereas Unity decodes
            // PNG or JPG into pixels, resizes the texture to match and returns false on data it
            // cannot decode.
            if (data == null || data.Length == 0) return false;
            tex.encoded = data;
            if (data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                tex.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        Color[] pixels;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public void Release() { pixels = null; }
        internal Color[] GetPixels() { return pixels ?? (pixels = new Color[width * height]); }
        internal void SetPixels(Color[] colors) { pixels = colors; }
        /// <summary>
        /// A new texture comes on each call, whereas Unity reuses a pooled one with matching
        /// settings.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { temp.Release(); }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum RenderTextureReadWrite { Default, Linear }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Sprite() { rect = new Rect(0, 0, 2, 2); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { rect = rect, name = texture == null ? "" : texture.name }; }
    }

    public sealed class Font : Object { }
    public class Material : Object { public Texture mainTexture { get; set; } public Material() { } }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public void Play() { }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
        public void Stop() { }
    }

    public sealed class Camera : Behaviour { }

    public enum RenderMode { ScreenSpaceOverlay }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        public float alpha
        {
            get { return m_Alpha; }
            set { if (destroyed) throw new MissingReferenceException("The object of type 'CanvasGroup' has been destroyed"); m_Alpha = Mathf.Clamp01(value); }
        }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool ignoreParentGroups { get; set; }
    }

    public struct WebCamDevice
    {
        public string name { get; set; }
        public bool isFrontFacing { get; set; }
    }

    /// <summary>One blank camera: the device list names it and its texture plays blank frames.</summary>
    public sealed class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Camera" } }; } }
        public WebCamTexture() { }
        public void Play() { }
        public void Stop() { }
        public Color[] GetPixels() { return new Color[width * height]; }
    }

    public static class Graphics
    {
        /// <summary>Copies a texture's pixels into a render texture, scaled to its size; a null target is the screen.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            // Only a Texture2D source is copied, so a render texture or webcam source leaves dest
            // as it was, whereas Unity blits any texture.
            Texture2D tex = source as Texture2D;
            if (tex == null || dest == null) return;
            Color[] from = tex.GetPixels(), to = new Color[dest.width * dest.height];
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++) to[y * dest.width + x] = from[y * tex.height / dest.height * tex.width + x * tex.width / dest.width];
            dest.SetPixels(to);
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Only the rect's position is subtracted, and the result is always true, whereas Unity
            // projects the point through the camera onto the rect's rotated, scaled plane and can
            // return false.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    public enum KeyCode
    {
        Tab = 9, Return = 13, Escape = 27, Delete = 127,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, LeftCommand = 310
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    /// <summary>No key is ever down; the pointer is the typed click or drag (EngineConsole), whose button is held over its frames.</summary>
    public static class Input
    {
        static int held = -1, down = -1, up = -1;

        /// <summary>Presses a button (down this frame and held until released), releases it (up this frame), or neither (-1).</summary>
        internal static void Press(int button) { held = down = button; up = -1; }
        internal static void Release() { up = held; held = down = -1; }
        internal static void EndFrame() { down = up = -1; }

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return held == button || down == button; }
        public static bool GetMouseButtonDown(int button) { return down == button; }
        public static bool GetMouseButtonUp(int button) { return up == button; }
        /// <summary>
        /// Any other axis reads 0 here, whereas Unity reads the named axis from its input settings
        /// and throws an ArgumentException for a name not set up there.
        /// </summary>
        public static float GetAxis(string axis) { return axis == "Mouse ScrollWheel" ? mouseScrollDelta.y : 0f; }
    }
}
