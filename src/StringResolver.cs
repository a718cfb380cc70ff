/*
 * Returns strings by numeric id, reading each entry from an embedded resource stream, decrypting
 * it, optionally masking it with the assembly's public key token, optionally decompressing it, and
 * decoding it as single-byte or UTF-16 text. The reader, key data and token are loaded on the
 * first cache miss, and every result is interned and cached under one lock. A state value built
 * from checks on the calling stack frame steers the later steps; when it ends off its expected
 * value, a hex string replaces the text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static class StringResolver
{
    private const int CacheCapacity = 288;

    private static BinaryReader reader;
    private static byte[] sharedKey;
    /// <summary>
    /// Used only when the stream's leading key length is zero: -1 means each entry carries its own
    /// key length, any other value is a fixed per-entry length.
    /// </summary>
    private static short sharedKeyLength;
    private static int state;
    private static byte[] publicKeyToken;
    private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(CacheCapacity);

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetString(int id)
    {
        // The lock also guards the shared reader, whose position moves on every lookup, so lookups
        // cannot interleave.
        lock (cache)
        {
            string result;
            if (cache.TryGetValue(id, out result))
            {
                return result;
            }

            if (reader == null)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                state = 1610370;
                Stream stream = assembly.GetManifestResourceStream("\u200B\u2007\u2002\u2001\u2000\u2005\u2007\u2006\u2005");
                int skipFrames = 1;
                // After skipping one frame, frame 0 is the method that called GetString; its
                // declaring type feeds the state checks.
                StackTrace trace = new StackTrace(skipFrames, false);
                state ^= 6470 | skipFrames;
                skipFrames--;
                StackFrame frame = trace.GetFrame(skipFrames);
                MethodBase caller = frame == null ? null : frame.GetMethod();
                state ^= skipFrames + 128;
                Type callerType = caller == null ? null : caller.DeclaringType;
                if (frame == null)
                {
                    state ^= 219315;
                }
                bool untrusted = callerType == typeof(RuntimeMethodHandle);
                state ^= 160;
                if (!untrusted)
                {
                    untrusted = callerType == null;
                    if (untrusted)
                    {
                        state ^= 219283;
                    }
                }
                if (untrusted == (trace != null))
                {
                    state ^= 32;
                }
                state ^= 6502 | (skipFrames + 1);

                reader = new BinaryReader(stream);
                // A non-zero length means one key shared by every entry follows; zero means
                // sharedKeyLength follows instead.
                short keyLength = (short)(reader.ReadInt16() ^ 20078);
                if (keyLength == 0)
                {
                    sharedKeyLength = (short)(reader.ReadInt16() ^ 26487);
                }
                else
                {
                    sharedKey = reader.ReadBytes(keyLength);
                }

                AssemblyName name;
                try
                {
                    name = assembly.GetName();
                }
                catch
                {
                    name = new AssemblyName(assembly.FullName);
                }
                publicKeyToken = name.GetPublicKeyToken();
                // An empty token counts as no token in the masking test below.
                if (publicKeyToken != null && publicKeyToken.Length == 0)
                {
                    publicKeyToken = null;
                }
                state = (state & 268435314) ^ 6788;
            }

            // The id XORed with a constant is the entry's byte offset; the offset also salts the
            // length and header reads.
            int offset = id ^ -1624224689;
            reader.BaseStream.Position = offset;

            byte[] key;
            if (sharedKey != null)
            {
                key = sharedKey;
            }
            else
            {
                short length = sharedKeyLength == -1 ? (short)(reader.ReadInt16() ^ -10566 ^ offset) : sharedKeyLength;
                key = length == 0 ? null : reader.ReadBytes(length);
            }

            int header = reader.ReadInt32() ^ offset ^ 197608801;
            // The top bit marks single-byte text, the next bit compression; the low 30 bits give
            // the stored byte count.
            bool isAnsi = (header & int.MinValue) != 0;
            bool isCompressed = (header & 0x40000000) != 0;
            header &= 0x3FFFFFFF;

            byte[] data = PayloadDecryptor.Transform(key, reader.ReadBytes(header));
            // Masking runs when exactly one holds: a token exists, or state is off its expected
            // value; each byte is XORed with token byte i mod 8 rotated left 3 bits, so 0x81
            // becomes 0x0C.
            if ((publicKeyToken != null) != (state != 1607814))
            {
                for (int i = 0; i < header; i++)
                {
                    byte mask = publicKeyToken[i & 7];
                    mask = (byte)(mask << 3 | mask >> 5);
                    data[i] = (byte)(data[i] ^ mask);
                }
            }

            int check = state - 12;
            byte[] text;
            int textLength;
            if (!isCompressed)
            {
                text = data;
                textLength = header;
            }
            else
            {
                // Compressed entries begin with the decoded length, byte 1 most significant, then
                // bytes 0, 3 and 2.
                textLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
                text = new byte[textLength];
                Decompress(data, 4, text);
            }

            // Bytes widen straight to chars only for single-byte entries when check still holds
            // its expected value; otherwise the whole buffer is read as UTF-16 little-endian.
            if (isAnsi && check == 1607802)
            {
                char[] chars = new char[textLength];
                for (int i = 0; i < textLength; i++)
                {
                    chars[i] = (char)text[i];
                }
                result = new string(chars);
            }
            else
            {
                result = Encoding.Unicode.GetString(text, 0, text.Length);
            }

            // The sum must land on a fixed value, or the text is replaced by a hex number built
            // from id and header.
            check += (127 + (check & 3)) << 5;
            if (check != 1611930)
            {
                result = (((id + header) ^ 936568) ^ (check & 1293)).ToString("X");
            }

            result = string.Intern(result);
            cache.Add(id, result);
            // Equality rather than >=, so this release happens once; the next miss reopens the
            // stream, which then stays open.
            if (cache.Count == CacheCapacity)
            {
                reader.Close();
                reader = null;
                publicKeyToken = null;
                sharedKey = null;
            }
            return result;
        }
    }

    private static int Decompress(byte[] source, int position, byte[] destination)
    {
        int written = 0;
        int flags = 0;
        int mask = 128;
        int total = destination.Length;
        while (written < total)
        {
            // The mask starts at 128, so the first shift reaches 256 and loads a flag byte before
            // any item; each flag byte governs eight items.
            if ((mask <<= 1) == 256)
            {
                mask = 1;
                flags = source[position++];
            }
            if ((flags & mask) != 0)
            {
                // The first byte's top six bits plus 3 give the count (3 to 66), the pair's low 10
                // bits the distance: bytes 0x0C 0x05 copy 6 bytes from 5 back.
                int count = (source[position] >> 2) + 3;
                int distance = ((source[position] << 8) | source[position + 1]) & 1023;
                position += 2;
                int from = written - distance;
                if (from < 0)
                {
                    return -1;
                }
                // Copying byte by byte lets a distance shorter than the count repeat recent
                // output, and the copy stops once destination is full.
                while (--count >= 0 && written < total)
                {
                    destination[written++] = destination[from++];
                }
            }
            else
            {
                destination[written++] = source[position++];
            }
        }
        return 0;
    }
}
