// Stand-in for the Unity engine: assets that hold bytes rather than pixels or sound — Texture, Texture2D
// (its size read from the PNG/JPEG header, PNG encoding), TextureFormat, Sprite, AudioClip (its length read from
// the WAV/MP3 header, see Audio.cs), AssetBundle.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture : Object
    {
        internal int texWidth;
        internal int texHeight;

        protected Texture()
        {
        }

        public int width
        {
            get { return texWidth; }
        }

        public int height
        {
            get { return texHeight; }
        }
    }

    public sealed class Texture2D : Texture
    {
        // The image file the texture was made from (PNG or JPEG), or null for a blank texture.
        internal byte[] bytes;

        /// <summary>
        /// format and mipChain are ignored and no pixel memory is allocated; Unity creates a
        /// texture of that format, with mipmaps when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            texWidth = width;
            texHeight = height;
        }

        internal Texture2D(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
            ReadSize(bytes, out texWidth, out texHeight);
        }

        /// <summary>
        /// Does nothing in this stub; Unity uploads changed pixels to the graphics card.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Does nothing here; Unity compresses the texture and changes its format.
        /// </summary>
        public void Compress(bool highQuality)
        {
        }

        // A screen grab: the screen is not drawn, so the texture stays blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            bytes = null;
        }

        public byte[] EncodeToPNG()
        {
            // Hands back the source file itself when it is a PNG, else a blank grey PNG of the
            // texture's size; Unity encodes the texture's current pixels.
            return IsPng(bytes) ? bytes : BlankPng(texWidth, texHeight);
        }

        // There is no JPEG encoder in the stand-in: a texture not made from a JPEG gives PNG bytes.
        public byte[] EncodeToJPG()
        {
            return IsJpeg(bytes) ? bytes : EncodeToPNG();
        }

        static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        static bool IsPng(byte[] b)
        {
            if (b == null || b.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < PngSignature.Length; i++)
            {
                if (b[i] != PngSignature[i])
                {
                    return false;
                }
            }
            return true;
        }

        static bool IsJpeg(byte[] b)
        {
            return b != null && b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8;
        }

        static int BigEndian(byte[] b, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++)
            {
                v = (v << 8) | b[at + i];
            }
            return v;
        }

        // The size from a PNG IHDR or a JPEG SOF0/SOF1/SOF2 segment; 0x0 for anything else.
        static void ReadSize(byte[] b, out int w, out int h)
        {
            w = 0;
            h = 0;
            if (IsPng(b))
            {
                w = BigEndian(b, 16, 4);
                h = BigEndian(b, 20, 4);
                return;
            }
            if (!IsJpeg(b))
            {
                return;
            }
            int i = 2;
            while (i + 3 < b.Length)
            {
                if (b[i] != 0xFF)
                {
                    return;
                }
                byte marker = b[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8))
                {
                    i += 2;
                    continue;
                }
                if (marker == 0xD9 || marker == 0xDA)
                {
                    return;
                }
                int length = BigEndian(b, i + 2, 2);
                if ((marker == 0xC0 || marker == 0xC1 || marker == 0xC2) && i + 8 < b.Length)
                {
                    h = BigEndian(b, i + 5, 2);
                    w = BigEndian(b, i + 7, 2);
                    return;
                }
                i += 2 + length;
            }
        }

        // A minimal valid PNG: width×height, RGB, mid grey.
        static byte[] BlankPng(int width, int height)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int i = 1; i < row.Length; i++)
                {
                    row[i] = 0x80;
                }
                for (int y = 0; y < height; y++)
                {
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(PngSignature, 0, PngSignature.Length);
            byte[] header = new byte[13];
            PutBigEndian(header, 0, width);
            PutBigEndian(header, 4, height);
            header[8] = 8;  // bit depth
            header[9] = 2;  // colour type: RGB
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutBigEndian(byte[] b, int at, int value)
        {
            b[at] = (byte)(value >> 24);
            b[at + 1] = (byte)(value >> 16);
            b[at + 2] = (byte)(value >> 8);
            b[at + 3] = (byte)value;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutBigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc32(0xFFFFFFFFu, head, 4, 4);
            crc = Crc32(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            PutBigEndian(tail, 0, (int)crc);
            s.Write(tail, 0, 4);
        }

        static uint[] crcTable;

        static uint Crc32(uint crc, byte[] data, int offset, int count)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            for (int i = offset; i < offset + count; i++)
            {
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }

    public sealed class Sprite : Object
    {
        internal readonly Texture2D texture;

        internal Sprite(string name, Texture2D texture)
        {
            this.name = name;
            this.texture = texture;
        }
    }

    // A clip made from a file knows its format and length from the file's header (the sound is not decoded);
    // a clip made by AudioClip.Create (or the microphone) holds its samples.
    public sealed class AudioClip : Object
    {
        internal readonly byte[] data;
        float[] sampleData;

        internal AudioClip(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
            int s, f, c;
            AudioFormat.Read(data, out s, out f, out c);
            samples = s;
            frequency = f;
            channels = c;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip(name, new byte[0]);
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.sampleData = new float[lengthSamples * channels];
            return clip;
        }

        public int samples { get; private set; }

        public int frequency { get; private set; }

        public int channels { get; private set; }

        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        // Samples from offsetSamples on; a clip made from a file reads as silence.
        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Clear(data, 0, data.Length);
            if (sampleData != null && sampleData.Length > 0)
            {
                int start = offsetSamples * channels;
                Array.Copy(sampleData, Math.Min(start, sampleData.Length), data, 0, Math.Max(0, Math.Min(data.Length, sampleData.Length - start)));
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (sampleData == null)
            {
                return false;
            }
            int start = offsetSamples * channels;
            Array.Copy(data, 0, sampleData, Math.Min(start, sampleData.Length), Math.Max(0, Math.Min(data.Length, sampleData.Length - start)));
            return true;
        }
    }

    // A downloaded bundle: its prefabs were not written, so what it loads is a blank prefab of the asked name.
    public sealed class AssetBundle : Object
    {
        internal readonly byte[] data;

        internal AssetBundle(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        public Object LoadAsset(string name)
        {
            return Resources.BlankPrefab(name);
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            // Only a T that can hold a GameObject gets the blank prefab; any other type leaves the
            // request with nothing loaded, whereas Unity loads the bundle's asset of that name and
            // type.
            if (typeof(T).IsAssignableFrom(typeof(GameObject)))
            {
                request.loaded = Resources.BlankPrefab(name);
            }
            return request;
        }

        /// <summary>
        /// Frees nothing here; Unity releases the bundle and, when the argument is true, also
        /// destroys the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
