/// <summary>
/// Decodes data in place and returns the same array. key must hold at least three bytes.
/// </summary>
internal static class Cipher
{
    public static byte[] Decrypt(byte[] key, byte[] data)
    {
        byte b = key[1];
        int num = data.Length;
        byte b2 = (byte)(num + 11 ^ b + 7);
        uint num2 = (uint)((long)key[0] | (long)key[2] << 8) + ((uint)b2 << 3);
        ushort num3 = 0;
        for (int i = 0; i < num; i++)
        {
            if ((i & 1) == 0)
            {
                // One generator step yields 16 bits, used low byte first over two data bytes.
                num2 = num2 * 214013u + 2531011u;
                num3 = (ushort)(num2 >> 16);
            }
            byte b3 = (byte)num3;
            num3 = (ushort)(num3 >> 8);
            byte b4 = data[i];
            data[i] = (byte)((int)b4 ^ (int)b ^ b2 + 3 ^ (int)b3);
            // Each byte's mask uses the previous ciphertext byte, so bytes must be decoded in
            // order.
            b2 = b4;
        }
        return data;
    }
}
