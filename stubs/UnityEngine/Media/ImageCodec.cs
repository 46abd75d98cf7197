// Stand-in for the Unity engine: the PNG reading/writing behind Texture2D.EncodeToPNG and LoadImage
// (8/16-bit grey, grey+alpha, RGB, RGBA and 8-bit palette images, not interlaced).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class PngCodec
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] s_CrcTable;

        // pixels: row 0 is the bottom row, as in a texture; PNG stores the top row first.
        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            using (MemoryStream output = new MemoryStream())
            {
                output.Write(Signature, 0, Signature.Length);
                byte[] header = new byte[13];
                WriteBigEndian(header, 0, (uint)width);
                WriteBigEndian(header, 4, (uint)height);
                header[8] = 8;  // bit depth
                // Always writes 8-bit RGBA, whatever the texture held; Unity's EncodeToPNG leaves
                // the alpha channel out for RGB24 textures.
                header[9] = 6;  // RGBA
                WriteChunk(output, "IHDR", header);

                byte[] raw = new byte[height * (width * 4 + 1)];
                int p = 0;
                for (int row = 0; row < height; row++)
                {
                    raw[p++] = 0; // no filter
                    int y = height - 1 - row;
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        raw[p++] = c.r;
                        raw[p++] = c.g;
                        raw[p++] = c.b;
                        raw[p++] = c.a;
                    }
                }
                using (MemoryStream compressed = new MemoryStream())
                {
                    using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                        z.Write(raw, 0, raw.Length);
                    WriteChunk(output, "IDAT", compressed.ToArray());
                }
                WriteChunk(output, "IEND", new byte[0]);
                return output.ToArray();
            }
        }

        internal static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = 0;
            height = 0;
            pixels = null;
            if (data == null || data.Length < 8) return false;
            for (int i = 0; i < 8; i++)
                if (data[i] != Signature[i]) return false;

            int bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, paletteAlpha = null;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            try
            {
                while (pos + 8 <= data.Length)
                {
                    int length = (int)ReadBigEndian(data, pos);
                    string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                    int start = pos + 8;
                    if (length < 0 || start + length > data.Length) return false;
                    switch (type)
                    {
                        case "IHDR":
                            width = (int)ReadBigEndian(data, start);
                            height = (int)ReadBigEndian(data, start + 4);
                            bitDepth = data[start + 8];
                            colorType = data[start + 9];
                            interlace = data[start + 12];
                            break;
                        case "PLTE":
                            palette = new byte[length];
                            Array.Copy(data, start, palette, 0, length);
                            break;
                        case "tRNS":
                            paletteAlpha = new byte[length];
                            Array.Copy(data, start, paletteAlpha, 0, length);
                            break;
                        case "IDAT":
                            idat.Write(data, start, length);
                            break;
                    }
                    pos = start + length + 4;
                    if (type == "IEND") break;
                }

                if (width <= 0 || height <= 0 || interlace != 0) return false;
                int channels;
                switch (colorType)
                {
                    case 0: channels = 1; break;
                    case 2: channels = 3; break;
                    case 3: channels = 1; break;
                    case 4: channels = 2; break;
                    case 6: channels = 4; break;
                    default: return false;
                }
                if (bitDepth != 8 && !(bitDepth == 16 && colorType != 3)) return false;
                if (colorType == 3 && palette == null) return false;

                int bytesPerSample = bitDepth / 8;
                int bpp = channels * bytesPerSample;
                int stride = width * bpp;
                byte[] raw;
                idat.Position = 0;
                using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
                using (MemoryStream inflated = new MemoryStream())
                {
                    z.CopyTo(inflated);
                    raw = inflated.ToArray();
                }
                if (raw.Length < height * (stride + 1)) return false;

                byte[] prev = new byte[stride];
                byte[] cur = new byte[stride];
                pixels = new Color32[width * height];
                for (int row = 0; row < height; row++)
                {
                    int filter = raw[row * (stride + 1)];
                    Array.Copy(raw, row * (stride + 1) + 1, cur, 0, stride);
                    Unfilter(filter, cur, prev, bpp);
                    int y = height - 1 - row;
                    for (int x = 0; x < width; x++)
                    {
                        int o = x * bpp;
                        byte r, g, b, a = 255;
                        switch (colorType)
                        {
                            case 0:
                                r = g = b = cur[o];
                                break;
                            case 2:
                                r = cur[o];
                                g = cur[o + bytesPerSample];
                                b = cur[o + 2 * bytesPerSample];
                                break;
                            case 3:
                                int index = cur[o];
                                if (index * 3 + 2 >= palette.Length) return false;
                                r = palette[index * 3];
                                g = palette[index * 3 + 1];
                                b = palette[index * 3 + 2];
                                if (paletteAlpha != null && index < paletteAlpha.Length) a = paletteAlpha[index];
                                break;
                            case 4:
                                r = g = b = cur[o];
                                a = cur[o + bytesPerSample];
                                break;
                            default:
                                r = cur[o];
                                g = cur[o + bytesPerSample];
                                b = cur[o + 2 * bytesPerSample];
                                a = cur[o + 3 * bytesPerSample];
                                break;
                        }
                        pixels[y * width + x] = new Color32(r, g, b, a);
                    }
                    byte[] swap = prev;
                    prev = cur;
                    cur = swap;
                }
                return true;
            }
            catch (InvalidDataException)
            {
                pixels = null;
                return false;
            }
        }

        private static void Unfilter(int filter, byte[] cur, byte[] prev, int bpp)
        {
            for (int i = 0; i < cur.Length; i++)
            {
                int left = i >= bpp ? cur[i - bpp] : 0;
                int up = prev[i];
                int upLeft = i >= bpp ? prev[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 1: add = left; break;
                    case 2: add = up; break;
                    case 3: add = (left + up) / 2; break;
                    case 4: add = Paeth(left, up, upLeft); break;
                    default: add = 0; break;
                }
                cur[i] = (byte)(cur[i] + add);
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc) return a;
            return pb <= pc ? b : c;
        }

        private static void WriteChunk(Stream output, string type, byte[] body)
        {
            byte[] head = new byte[8];
            WriteBigEndian(head, 0, (uint)body.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            output.Write(head, 0, 8);
            output.Write(body, 0, body.Length);
            uint crc = Crc(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc(body, 0, body.Length, crc) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            WriteBigEndian(tail, 0, crc);
            output.Write(tail, 0, 4);
        }

        private static uint Crc(byte[] buffer, int offset, int count, uint crc)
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
            for (int i = offset; i < offset + count; i++) crc = s_CrcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint ReadBigEndian(byte[] buffer, int offset)
        {
            return ((uint)buffer[offset] << 24) | ((uint)buffer[offset + 1] << 16) | ((uint)buffer[offset + 2] << 8) | buffer[offset + 3];
        }
    }
}
