// Stand-in for the Unity engine's API: cameras, renderers, materials, textures, sprites and sound (nothing is drawn or played).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
        public bool orthographic;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Driver.s_Cameras)
                    if (Driver.IsLive(c) && c.m_Enabled && c.m_GameObject.activeInHierarchy && c.m_GameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float w = Screen.width, h = Screen.height;
            float aspect = h > 0 ? w / h : 1f;
            float nx = w > 0 ? position.x / w * 2f - 1f : 0f;
            float ny = h > 0 ? position.y / h * 2f - 1f : 0f;
            Transform t = transform;
            Quaternion rot = t.rotation;
            if (orthographic)
            {
                Vector3 local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
                return new Ray(t.position + rot * local, rot * Vector3.forward);
            }
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = new Vector3(nx * tanHalf * aspect, ny * tanHalf, 1f);
            return new Ray(t.position + rot * (dir * nearClipPlane), rot * dir);
        }

        internal bool InFront(Vector3 point)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (point - t.position);
            return local.z > 0f && local.z <= farClipPlane;
        }
    }

    public class Renderer : Component
    {
        internal bool m_Enabled = true;
        internal Material[] m_Materials = new Material[0];
        [NonSerialized] internal bool m_Visible;
        [NonSerialized] HashSet<Material> m_Owned = new HashSet<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        Material Own(int i)
        {
            Material m = m_Materials[i];
            if (m == null || m_Owned.Contains(m)) return m;
            Material copy = new Material(m);
            copy.name = m.name + " (Instance)";
            m_Materials[i] = copy;
            m_Owned.Add(copy);
            return copy;
        }

        public Material material
        {
            get { return m_Materials.Length == 0 ? null : Own(0); }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                if (value != null) m_Owned.Add(value);
            }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Own(i);
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                foreach (Material m in m_Materials) if (m != null) m_Owned.Add(m);
            }
        }
        public Material sharedMaterial
        {
            get { return m_Materials.Length == 0 ? null : m_Materials[0]; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        public Material() { }
        /// <summary>
        /// Only name, color and main texture are copied, while Unity's copy constructor also takes
        /// the shader and all its properties.
        /// </summary>
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
        }
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        readonly TextureFormat m_Format;
        Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            m_Format = format;
            m_Pixels = new Color32[m_Width * m_Height];
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, while Unity clamps or repeats them by
        /// the texture's wrap mode.
        /// </summary>
        int Index(int x, int y)
        {
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return y * m_Width + x;
        }

        public void SetPixel(int x, int y, Color color) { m_Pixels[Index(x, y)] = color; }
        public Color GetPixel(int x, int y) { return m_Pixels[Index(x, y)]; }
        /// <summary>
        /// The body is empty because the pixel array is the only copy here, while Unity's Apply
        /// uploads changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// The stand-in's screen is Screen.width x Screen.height filled with the main camera's background (black without one).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Camera cam = Camera.main;
            Color32 bg = cam != null ? cam.backgroundColor : Color.black;
            int x0 = Mathf.Max(0, (int)source.x), y0 = Mathf.Max(0, (int)source.y);
            int x1 = Mathf.Min(Screen.width, (int)(source.x + source.width));
            int y1 = Mathf.Min(Screen.height, (int)(source.y + source.height));
            for (int y = y0; y < y1; y++)
            {
                int ty = destY + y - (int)source.y;
                if (ty < 0 || ty >= m_Height) continue;
                for (int x = x0; x < x1; x++)
                {
                    int tx = destX + x - (int)source.x;
                    if (tx >= 0 && tx < m_Width) m_Pixels[ty * m_Width + tx] = bg;
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            bool rgb = m_Format == TextureFormat.RGB24;
            int bpp = rgb ? 3 : 4;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + m_Width * bpp];
                for (int y = m_Height - 1; y >= 0; y--)
                {
                    row[0] = 0;
                    int o = 1;
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color32 c = m_Pixels[y * m_Width + x];
                        row[o++] = c.r; row[o++] = c.g; row[o++] = c.b;
                        if (!rgb) row[o++] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            PutInt(ihdr, 0, m_Width);
            PutInt(ihdr, 4, m_Height);
            ihdr[8] = 8;
            ihdr[9] = (byte)(rgb ? 2 : 6);
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutInt(byte[] b, int o, int v)
        {
            b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc32(0xFFFFFFFFu, head, 4, 4);
            crc = Crc32(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
            byte[] c = new byte[4];
            PutInt(c, 0, (int)crc);
            s.Write(c, 0, 4);
        }

        static uint[] s_CrcTable;
        static uint Crc32(uint crc, byte[] data, int offset, int count)
        {
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            for (int i = offset; i < offset + count; i++) crc = s_CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;
        public Texture2D texture { get { return m_Texture; } }

        /// <summary>
        /// The rect and pivot are ignored here, so the sprite covers nothing but its texture
        /// reference, while Unity builds it from that part of the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            if (texture != null) s.name = texture.name;
            return s;
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Only the name is kept, while Unity's clip holds the given number of samples, channels
        /// and frequency.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            return c;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        [NonSerialized] bool m_Playing;

        public void Play() { m_Playing = clip != null; }
        public void Stop() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) Driver.Report("sound: " + clip.name);
        }
    }
}
