/// <summary>
/// Decrypts data in place and returns that same array: key bytes 0 to 2 and the length seed a
/// linear congruential generator, and each byte also mixes in the previous ciphertext byte.
/// </summary>
internal static class Cipher
{
    public static byte[] Decrypt(byte[] key, byte[] data)
    {
        byte keyByte = key[1];
        int length = data.Length;
        byte previous = (byte)(length + 11 ^ keyByte + 7);
        uint generator = (uint)(key[0] | key[2] << 8) + ((uint)previous << 3);
        ushort bits = 0;
        for (int i = 0; i < length; i++)
        {
            if ((i & 1) == 0)
            {
                generator = generator * 214013u + 2531011u;
                bits = (ushort)(generator >> 16);
            }
            byte generatorByte = (byte)bits;
            bits = (ushort)(bits >> 8);
            byte current = data[i];
            // Addition binds before XOR, so this term is previous + 3.
            data[i] = (byte)(current ^ keyByte ^ previous + 3 ^ generatorByte);
            previous = current;
        }
        return data;
    }
}
