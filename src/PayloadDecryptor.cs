/// <summary>
/// Decrypts data in place and returns the same array; each byte is XORed with key[1], the previous
/// ciphertext byte plus 3, and one byte of a linear congruential stream seeded from key[0], key[2]
/// and the length.
/// </summary>
internal static class PayloadDecryptor
{
    public static byte[] Transform(byte[] key, byte[] data)
    {
        byte seed = key[1];
        int length = data.Length;
        byte previous = (byte)((length + 11) ^ (seed + 7));
        uint generator = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
        ushort random = 0;
        for (int i = 0; i < length; i++)
        {
            // Each generator step gives 16 bits, used low byte first over two data bytes.
            if ((i & 1) == 0)
            {
                generator = generator * 214013u + 2531011u;
                random = (ushort)(generator >> 16);
            }
            byte low = (byte)random;
            random >>= 8;
            byte cipher = data[i];
            data[i] = (byte)(cipher ^ seed ^ (previous + 3) ^ low);
            previous = cipher;
        }
        return data;
    }
}
