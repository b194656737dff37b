// Stand-in for UnityEngine (Unity engine): Material, Shader, Texture, Texture2D, TextureFormat. Not the engine; plain state, image sizes read from PNG/JPEG headers, no pixels drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Shader : Object
    {
        public Shader() { name = ""; }
    }

    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = 2000;
        Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        Dictionary<string, float> _floats = new Dictionary<string, float>();
        Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
        int _ownerId;   // a copy made by Instantiate (memberwise) gets its own property tables on first use

        void Own()
        {
            if (_ownerId == GetInstanceID()) return;
            _ownerId = GetInstanceID();
            _colors = new Dictionary<string, Color>(_colors); _floats = new Dictionary<string, float>(_floats);
            _textures = new Dictionary<string, Texture>(_textures); _offsets = new Dictionary<string, Vector2>(_offsets);
            _scales = new Dictionary<string, Vector2>(_scales);
        }
        Dictionary<string, Color> colors { get { Own(); return _colors; } }
        Dictionary<string, float> floats { get { Own(); return _floats; } }
        Dictionary<string, Texture> textures { get { Own(); return _textures; } }
        Dictionary<string, Vector2> offsets { get { Own(); return _offsets; } }
        Dictionary<string, Vector2> scales { get { Own(); return _scales; } }

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value;
            foreach (var kv in source.scales) scales[kv.Key] = kv.Value;
        }
        // Old engine API: a material from shader source text; the shader takes the name written in it.
        public Material(string contents)
        {
            string n = "";
            if (contents != null)
            {
                int a = contents.IndexOf('"');
                int b = a >= 0 ? contents.IndexOf('"', a + 1) : -1;
                if (b > a) n = contents.Substring(a + 1, b - a - 1);
            }
            shader = new Shader { name = n };
            name = "";
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        /// <summary>
        /// This always returns true and sets no render state, whereas Unity's SetPass activates the
        /// shader pass for drawing and returns false when that pass cannot be used.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12,
        RGBA4444 = 13, BGRA32 = 14, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34
    }

    public class Texture : Object
    {
        protected int _width, _height;
        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
        public Vector2 texelSize { get { return new Vector2(_width > 0 ? 1f / _width : 0f, _height > 0 ? 1f / _height : 0f); } }
        public Texture() { name = ""; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format = TextureFormat.RGBA32;
        byte[] pngBytes;          // the PNG last loaded, kept while the size is unchanged

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            // The mipmap argument is ignored: no mip chain is created, unlike in Unity, which
            // builds one when it is true.
            _width = width; _height = height; this.format = format;
        }

        // Reads the size from PNG (IHDR) or JPEG (SOFn) bytes. Bad data: false and an 8x8 texture, as in the engine.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (ReadPngSize(data, out w, out h))
            {
                _width = w; _height = h; pngBytes = (byte[])data.Clone();
                format = TextureFormat.ARGB32;
                return true;
            }
            if (ReadJpegSize(data, out w, out h))
            {
                _width = w; _height = h; pngBytes = null;
                format = TextureFormat.RGB24;
                return true;
            }
            _width = 8; _height = 8; pngBytes = null;
            return false;
        }

        /// <summary>
        /// This does nothing, because no pixel data is kept to upload, whereas Unity copies the
        /// texture's changed pixels to the GPU here.
        /// </summary>
        public void Apply() { }

        public override int width { get { return _width; } set { throw new Exception("Texture2D.width can't be set; use Resize"); } }
        public override int height { get { return _height; } set { throw new Exception("Texture2D.height can't be set; use Resize"); } }

        // A valid PNG of the texture's size: the PNG it was loaded from, or a blank (transparent) image.
        public byte[] EncodeToPNG()
        {
            int w, h;
            if (pngBytes != null && ReadPngSize(pngBytes, out w, out h) && w == _width && h == _height) return (byte[])pngBytes.Clone();
            return MakeBlankPng(Math.Max(1, _width), Math.Max(1, _height));
        }

        internal static bool ReadPngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
            for (int i = 0; i < 8; i++) if (d[i] != sig[i]) return false;
            if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
            w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
            h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
            return w > 0 && h > 0;
        }

        internal static bool ReadJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte m = d[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0xD8 || (m >= 0xD0 && m <= 0xD7) || m == 0x01) { i += 2; continue; }
                int len = (d[i + 2] << 8) | d[i + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }

        static uint[] crcTable;
        static uint Crc(byte[] buf, int start, int count)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = start; i < start + count; i++) crc = crcTable[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var chunk = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) chunk[i] = (byte)type[i];
            Array.Copy(data, 0, chunk, 4, data.Length);
            WriteBE(s, (uint)data.Length);
            s.Write(chunk, 0, chunk.Length);
            WriteBE(s, Crc(chunk, 0, chunk.Length));
        }

        static void WriteBE(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        // An RGBA 8-bit PNG, all pixels transparent black.
        internal static byte[] MakeBlankPng(int w, int h)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            ihdr[0] = (byte)(w >> 24); ihdr[1] = (byte)(w >> 16); ihdr[2] = (byte)(w >> 8); ihdr[3] = (byte)w;
            ihdr[4] = (byte)(h >> 24); ihdr[5] = (byte)(h >> 16); ihdr[6] = (byte)(h >> 8); ihdr[7] = (byte)h;
            ihdr[8] = 8; ihdr[9] = 6; // bit depth 8, colour type RGBA
            WriteChunk(png, "IHDR", ihdr);
            var raw = new byte[(long)h * (1 + 4L * w)];   // each row: filter byte 0 then zero pixels
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
    }
}
