// Stand-in for Unity's assets and scene components: blank sprites, textures, fonts and audio clips; camera, canvas, audio source, input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public sealed class Texture2D : Texture
    {
        internal byte[] encoded = new byte[0];
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
        public TextureFormat format { get { return TextureFormat.RGBA32; } }
        public bool isReadable { get { return true; } }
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
            if (data.Length < width * height * 4) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            Color32[] colors = new Color32[width * height];
            for (int i = 0; i < colors.Length; i++) colors[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
            SetPixels32(colors);
        }
        public Color GetPixel(int x, int y) { return GetPixels()[Math.Max(0, Math.Min(width * height - 1, y * width + x))]; }
        public void SetPixels(Color[] colors) { pixels = colors; }
        public void SetPixel(int x, int y, Color c) { GetPixels()[y * width + x] = c; }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = null; return true; }
        public bool Reinitialize(int w, int h) { return Resize(w, h); }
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
        public byte[] EncodeToPNG() { return encoded; }
        public byte[] EncodeToJPG(int quality = 75) { return encoded; }
        public bool LoadImage(byte[] data) { return ImageConversion.LoadImage(this, data); }
    }

    public static class ImageConversion
    {
        /// <summary>Keeps the bytes; reads the size from a PNG header when there is one.</summary>
        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length == 0) return false;
            tex.encoded = data;
            if (data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                tex.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            return true;
        }
        public static byte[] EncodeToPNG(Texture2D tex) { return tex.EncodeToPNG(); }
    }

    public class RenderTexture : Texture
    {
        Color[] pixels;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public void Release() { pixels = null; }
        internal Color[] GetPixels() { return pixels ?? (pixels = new Color[width * height]); }
        internal void SetPixels(Color[] colors) { pixels = colors; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { temp.Release(); }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector4 border { get { return Vector4.zero; } }
        public Sprite() { texture = new Texture2D(2, 2); rect = new Rect(0, 0, 2, 2); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? "" : texture.name }; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public sealed class Font : Object { public int fontSize { get; set; } }
    public class Material : Object { public Color color { get; set; } = Color.white; public Texture mainTexture { get; set; } public Material(Material m) { color = m.color; mainTexture = m.mainTexture; } public Material() { } }
    public class Shader : Object { public static Shader Find(string name) { return new Shader(); } }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, length = (float)lengthSamples / frequency }; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public void Play() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
        public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public void Render() { }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public Canvas rootCanvas { get { Canvas c = this; for (Transform t = transform.parent; t != null; t = t.parent) c = t.GetComponent<Canvas>() ?? c; return c; } }
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasRenderer : Component
    {
        public void SetAlpha(float a) { }
        public bool cull { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        public float alpha
        {
            get { return m_Alpha; }
            set { if (destroyed) throw new MissingReferenceException("The object of type 'CanvasGroup' has been destroyed"); m_Alpha = Mathf.Clamp01(value); }
        }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }
        public bool Play() { return true; }
        public bool Play(string name) { return true; }
        public void Stop() { }
    }

    public struct WebCamDevice
    {
        public string name { get; set; }
        public bool isFrontFacing { get; set; }
    }

    /// <summary>No camera device is attached here: the device list is empty and a texture never plays.</summary>
    public sealed class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
        public WebCamTexture() { }
        public WebCamTexture(string deviceName) { this.deviceName = deviceName; }
        public WebCamTexture(string deviceName, int width, int height, int fps) { this.deviceName = deviceName; }
        public string deviceName { get; set; }
        public bool isPlaying { get { return false; } }
        public bool didUpdateThisFrame { get { return false; } }
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }
        public void Play() { }
        public void Stop() { }
        public void Pause() { }
        public Color32[] GetPixels32() { return new Color32[width * height]; }
        public Color[] GetPixels() { return new Color[width * height]; }
    }

    public static class Graphics
    {
        /// <summary>Copies a texture's pixels into a render texture, scaled to its size; a null target is the screen.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            Texture2D tex = source as Texture2D;
            if (tex == null || dest == null) return;
            Color[] from = tex.GetPixels(), to = new Color[dest.width * dest.height];
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++) to[y * dest.width + x] = from[y * tex.height / dest.height * tex.width + x * tex.width / dest.width];
            dest.SetPixels(to);
        }
        public static void CopyTexture(Texture src, Texture dst) { }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            Vector2 p = screenPoint - (Vector2)rect.position;
            return rect.rect.Contains(p);
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
    }
    public enum CursorMode { Auto, ForceSoftware }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, LeftCommand = 310, Mouse0 = 323, Mouse1 = 324
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>There is no keyboard or pointer here: no key is ever down.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axis) { return axis == "Mouse ScrollWheel" ? mouseScrollDelta.y : 0f; }
        public static Touch GetTouch(int index) { return touches[index]; }
    }
}
