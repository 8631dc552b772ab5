// Stand-in for the engine's assets: TextAsset (text read from a file), Texture2D, Sprite, Material, AudioClip, AnimationClip (blank, keeping what is set).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        readonly string content;

        internal TextAsset(string text)
        {
            content = text;
        }

        public string text
        {
            get { return content; }
        }

        public override string ToString()
        {
            return content;
        }
    }

    public partial class Texture : Object
    {
        internal int w;
        internal int h;

        public int width
        {
            get { return w; }
        }

        public int height
        {
            get { return h; }
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public partial class Texture2D : Texture
    {
        byte[] png;   // the picture last loaded, kept as it came

        internal Texture2D() { }

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
        }

        // Takes the size from the PNG header (JPEG sizes are not read); false if the data is not a picture.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                png = data;
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                png = null;
                return true;
            }
            return false;
        }

        public void Apply() { }

        // The PNG that was loaded, else a blank (transparent) PNG of the texture's size.
        public byte[] EncodeToPNG()
        {
            if (png != null) return png;
            int pw = Math.Max(w, 1), ph = Math.Max(h, 1);
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + pw * 4];
                for (int y = 0; y < ph; y++) z.Write(row, 0, row.Length);
            }
            MemoryStream file = new MemoryStream();
            file.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, pw);
            BigEndian(header, 4, ph);
            header[8] = 8;   // bits per channel
            header[9] = 6;   // RGBA
            Chunk(file, "IHDR", header);
            Chunk(file, "IDAT", raw.ToArray());
            Chunk(file, "IEND", new byte[0]);
            return file.ToArray();
        }

        // JPEG is not encoded here: the picture as PNG, which readers of the file take by its contents.
        public byte[] EncodeToJPG(int quality)
        {
            return EncodeToPNG();
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] b = new byte[12 + data.Length];
            BigEndian(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            Array.Copy(data, 0, b, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            BigEndian(b, 8 + data.Length, (int)~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public partial class Sprite : Object
    {
        Texture2D tex;
        Rect area;
        Vector2 center;
        float unitPixels = 100f;

        internal Sprite()
        {
            tex = new Texture2D();
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.tex = texture;
            s.area = rect;
            s.center = pivot;
            return s;
        }

        public Texture2D texture
        {
            get { return tex; }
        }

        public Rect rect
        {
            get { return area; }
        }

        // The sprite's area in its texture (sprites are not packed into atlases here).
        public Rect textureRect
        {
            get { return area; }
        }

        public Vector2 pivot
        {
            get { return center; }
        }

        public float pixelsPerUnit
        {
            get { return unitPixels; }
        }
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        internal override Object CloneAsset()
        {
            return new Material(this);
        }

        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
        public void SetTexture(string propertyName, Texture value) { properties[propertyName] = value; }
    }

    public partial class AudioClip : Object
    {
        internal float length;   // seconds; a blank clip has no samples

        internal AudioClip() { }
    }

    public partial class AnimationClip : Object
    {
        internal AnimationClip() { }

        // A blank clip has no frames: its length is 0 seconds.
        public float length
        {
            get { return 0f; }
        }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
}
