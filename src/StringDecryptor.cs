/*
 * Returns strings by integer id from an encrypted embedded resource and keeps them in a locked
 * cache. The static constructor classifies the method that caused type initialization into
 * callerSalt and guardFlags. The first DecryptString call opens the resource through
 * ResourceReader, reads the key layout and public key token, and builds seed from callerSalt, the
 * clock and constants. Each call then maps id and seed to a stream offset, follows redirect
 * entries, decrypts with Cipher.Decrypt, may expand with Decompress, and decodes the bytes. Values
 * folded into state decide which steps run and what comes back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

internal static partial class StringDecryptor
{
    /// <summary>
    /// Set at each reader load; it shifts every offset and masks every per-entry key.
    /// </summary>
    private static int seed;

    /// <summary>
    /// Caller kind recorded by the static constructor; when none of the bits tested at load are
    /// set, state is overwritten.
    /// </summary>
    private static GuardFlags guardFlags;

    /// <summary>
    /// Null before the first load and after the cache fills and the reader is released; null sends
    /// DecryptString through the load branch.
    /// </summary>
    private static ResourceReader reader;

    /// <summary>
    /// One key shared by all entries, read when the resource's first length field is non-zero.
    /// </summary>
    private static byte[] fixedKey;

    /// <summary>
    /// Accumulates XORs while loading; its exact value later selects the marker string, the token
    /// pass, the single-byte path and number formatting.
    /// </summary>
    private static int state;

    /// <summary>
    /// Per-entry key length used when there is no shared key; -1 means each entry stores its own
    /// length.
    /// </summary>
    private static short blockKeyLength;

    private static byte[] publicKeyToken;

    /// <summary>
    /// Consumed and zeroed at the first load, so it only affects that seed.
    /// </summary>
    private static int callerSalt;

    /// <summary>
    /// Also the lock object for DecryptString.
    /// </summary>
    private static StringCache cache;

    /// <summary>
    /// StackTrace(1) skips this constructor, so frame 0 is the method that caused initialization. A
    /// caller declared on RuntimeMethodHandle, no caller, a caller from another assembly and one
    /// from this assembly each set their own guardFlags bit and XOR their own constant into salt,
    /// so the later seed depends on the branch taken.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringDecryptor()
    {
        int num = -49663207;
        int offset = num + 2090063872;
        // StringCache rounds this capacity up to a power of two.
        cache = new StringCache(-2090063378 - num + offset);
        int skip = 1;
        StackTrace stackTrace = new StackTrace(skip, false);
        // skip is 0 from here on, so the later + skip and - skip terms add nothing.
        skip--;
        StackFrame frame = stackTrace.GetFrame(skip);
        int salt = -~-~-~-~~-~(num + -111335258 ^ offset) ^ ~-(-~~-~-~((num ^ -1901222887) + offset));
        MethodBase methodBase = frame == null ? null : frame.GetMethod();
        if (frame != null)
        {
            salt ^= -~~-~-~-~(1775884285 + num - offset);
        }
        Type type = methodBase == null ? null : methodBase.DeclaringType;
        if (type == typeof(RuntimeMethodHandle))
        {
            guardFlags = GuardFlags.RuntimeCaller | guardFlags;
            salt ^= (1990736727 - num ^ offset) + skip;
        }
        else if (type == null)
        {
            guardFlags = GuardFlags.NoCaller | guardFlags;
            salt ^= -~-~~-(-~~((-2070460035 ^ num) - offset));
        }
        else if (type.Assembly != typeof(StringDecryptor).Assembly)
        {
            guardFlags |= GuardFlags.ForeignCaller;
            salt ^= -1266535241 + num + offset;
        }
        else
        {
            salt ^= -~~-~-~-~(2070649369 ^ num ^ offset) - skip;
            guardFlags = GuardFlags.OwnCaller | guardFlags;
        }
        // callerSalt is still 0 here, so the sum equals salt.
        callerSalt = salt + callerSalt;
    }

    /// <summary>
    /// Expands an LZ-style stream from input[ioffset] until output is full. A flag byte precedes
    /// each group of eight items, read least significant bit first: a clear bit copies one literal
    /// byte, a set bit reads two bytes whose first byte's top six bits give count minus 3 and whose
    /// low ten bits give distance. With bytes 0x04 0x02 after "ab", count is 4 and distance 2, so
    /// "abab" is appended.
    /// </summary>
    private static void Decompress(byte[] input, int ioffset, byte[] output)
    {
        int written = 0;
        int flags = 0;
        // Starting at 128 makes the first shift reach 256, so a flag byte is read before the first
        // item.
        int mask = 128;
        int length = output.Length;
        while (written < length)
        {
            if ((mask = mask << 1) == 256)
            {
                mask = 1;
                flags = input[ioffset++];
            }
            if ((flags & mask) != 0)
            {
                int count = (input[ioffset] >> 2) + 3;
                int distance = (input[ioffset] << 8 | input[ioffset + 1]) & 1023;
                ioffset += 2;
                int source = written - distance;
                // A distance reaching before the start ends decoding early, leaving the rest of
                // output as zeros.
                if (source < 0)
                {
                    return;
                }
                // Copies one byte at a time so an overlapping source repeats recent output; it
                // also stops when output fills mid-copy.
                while ((count = count - 1) >= 0 && written < length)
                {
                    output[written++] = output[source++];
                }
            }
            else
            {
                output[written++] = input[ioffset++];
            }
        }
    }

    /// <summary>
    /// All work, first-time loading included, runs under the cache lock, so only one thread at a
    /// time reads the stream or changes the static fields.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string DecryptString(int id)
    {
        int baseKey = 462922290;
        int mixKey = 1154150214 + baseKey;
        StringCache cacheLock = cache;
        Monitor.Enter(cacheLock);
        try
        {
            int currentSeed;
            int offset;
            int header;
            byte[] blockKey;
            while (true)
            {
                // The id is the cache key. After a redirect the text is stored under the target
                // id, so asking again for the original id misses and reads the redirect entry
                // again.
                string cached = cache.Find(id);
                if (cached != null)
                {
                    return cached;
                }
                if (reader == null)
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    state |= 2081605164 - baseKey - mixKey;
                    // The resource name is assembled two chars per computed int, from its high and
                    // low 16 bits in an order that varies per pair.
                    StringBuilder nameBuilder = new StringBuilder();
                    int chunk = (baseKey ^ -1542968133) + mixKey;
                    nameBuilder.Append((char)(chunk >> 16)).Append((char)chunk);
                    chunk = baseKey + 1691488071 - mixKey;
                    nameBuilder.Append((char)chunk).Append((char)(chunk >> 16));
                    chunk = 1542656847 ^ baseKey ^ mixKey;
                    nameBuilder.Append((char)(chunk >> 16)).Append((char)chunk);
                    chunk = baseKey + 1691750221 - mixKey;
                    nameBuilder.Append((char)chunk).Append((char)(chunk >> 16));
                    chunk = (baseKey ^ -1539363652) + mixKey;
                    nameBuilder.Append((char)chunk).Append((char)(chunk >> 16));
                    chunk = baseKey + 1691553616 - mixKey;
                    nameBuilder.Append((char)(chunk >> 16)).Append((char)chunk);
                    Stream resource = executingAssembly.GetManifestResourceStream(nameBuilder.ToString());
                    int skip = 1;
                    // The caller of DecryptString is classified again, this time by XORs into
                    // state; these steps and their order fix the exact state value that later
                    // checks compare against.
                    StackTrace stackTrace = new StackTrace(skip, false);
                    state ^= (baseKey ^ -2079709700) + mixKey | skip;
                    skip--;
                    StackFrame frame = stackTrace.GetFrame(skip);
                    MethodBase methodBase = frame == null ? null : frame.GetMethod();
                    state ^= skip + (1154150342 + baseKey - mixKey);
                    Type type = methodBase == null ? null : methodBase.DeclaringType;
                    if (frame == null)
                    {
                        state ^= baseKey ^ 2079747065 ^ mixKey;
                    }
                    bool flag = type == typeof(RuntimeMethodHandle);
                    state ^= -1154150054 - baseKey + mixKey;
                    if (!flag)
                    {
                        flag = type == null;
                        if (flag)
                        {
                            state ^= 1154099129 + baseKey ^ mixKey;
                        }
                    }
                    // stackTrace is non-null after construction, so this flips bit 5 whenever the
                    // caller was declared on RuntimeMethodHandle or was missing.
                    if (flag == (stackTrace != null))
                    {
                        state = 32 ^ state;
                    }
                    state ^= 2080001296 - baseKey - mixKey | 1 + skip;
                    reader = new ResourceReader(resource);
                    // This masked Int16 selects the key layout: non-zero is the length of one
                    // shared key that follows, zero means a second Int16 gives the per-entry
                    // length.
                    short fixedKeyLength = (short)(reader.ReadInt16() ^ (short)~-(-~~-~-~(-2079671506 ^ baseKey ^ mixKey)));
                    if (fixedKeyLength == 0)
                    {
                        blockKeyLength = (short)(reader.ReadInt16() ^ (short)(-~-~~-(-~~(2079999942 - baseKey - mixKey))));
                    }
                    else
                    {
                        fixedKey = reader.ReadBytes(fixedKeyLength);
                    }
                    AssemblyName assemblyName;
                    // If GetName throws, the name is parsed from FullName instead.
                    try
                    {
                        assemblyName = executingAssembly.GetName();
                    }
                    catch
                    {
                        assemblyName = new AssemblyName(executingAssembly.FullName);
                    }
                    publicKeyToken = assemblyName.GetPublicKeyToken();
                    // An empty token becomes null so later code only tests for null.
                    if (publicKeyToken != null && publicKeyToken.Length == 0)
                    {
                        publicKeyToken = null;
                    }
                    // Seed is callerSalt XOR the low 32 bits of Clock.GetTicks() XOR two
                    // constants; later calls reuse it through the else branch.
                    currentSeed = callerSalt;
                    callerSalt = 0;
                    long stamp = Clock.GetTicks();
                    currentSeed ^= (int)stamp;
                    currentSeed ^= baseKey + -724103487 + mixKey;
                    currentSeed ^= -~~-(-~-~-~~(-1453292031 - baseKey ^ mixKey));
                    state = state & (-1274359864 ^ baseKey) + mixKey ^ 1154157002 + baseKey - mixKey;
                    seed = currentSeed;
                    // Forces state to a fixed value when guardFlags has none of the masked bits.
                    if (((int)guardFlags & ~-(-~~-(-~-~~(-2079667014 ^ baseKey ^ mixKey)))) == 0)
                    {
                        state = 2080038756 - baseKey - mixKey;
                    }
                }
                else
                {
                    currentSeed = seed;
                }
                // For this state a three-char string built from constants is returned at once,
                // before any stream read, and nothing is cached.
                if (state == (baseKey ^ 2079693040 ^ mixKey))
                {
                    char[] marker = new char[3];
                    marker[0] = (char)(-1154150126 - baseKey + mixKey);
                    marker[1] = '0';
                    marker[2] = (char)((2079667170 ^ baseKey) - mixKey);
                    return new string(marker);
                }
                // Addition binds before XOR, so id is XORed with a constant sum and the seed, then
                // with another constant; the result is an absolute stream position.
                offset = id ^ 1191132811 + baseKey + mixKey ^ currentSeed;
                offset ^= -1015435105 - baseKey - mixKey;
                reader.GetStream().Position = offset;
                if (fixedKey != null)
                {
                    blockKey = fixedKey;
                }
                else
                {
                    short length;
                    // With -1 each entry starts with its own length, masked by the entry's offset.
                    if (blockKeyLength == -1)
                    {
                        length = (short)(reader.ReadInt16() ^ -2079997372 + baseKey + mixKey ^ offset);
                    }
                    else
                    {
                        length = blockKeyLength;
                    }
                    if (length == 0)
                    {
                        blockKey = null;
                    }
                    else
                    {
                        blockKey = reader.ReadBytes(length);
                        // Each key byte is XORed with one seed byte in turn, low byte first: (i &
                        // 3) << 3 gives shifts 0, 8, 16, 24, so i = 5 uses bits 8 to 15.
                        for (int i = 0; i != blockKey.Length; i++)
                        {
                            blockKey[i] ^= (byte)(seed >> ((i & 3) << 3));
                        }
                    }
                }
                // The masked header either equals the redirect value or packs flag bits with the
                // payload length.
                header = reader.ReadInt32() ^ offset ^ -~~-(-~-~~-~(-578428247 ^ baseKey ^ mixKey)) ^ currentSeed;
                if (header != (-1154150216 - baseKey | mixKey))
                {
                    break;
                }
                // A redirect holds a new id in four bytes ordered 2, 0, 3, 1 from the low byte up,
                // XORed with a negated seed-derived value; the loop then looks that id up.
                byte[] redirect = reader.ReadBytes(4);
                id = (baseKey ^ -1570366041) - mixKey ^ currentSeed;
                id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
            }
            // Three header bits mark compressed, transient and single-byte text; the mask after
            // them leaves only the payload byte count.
            bool compressed = (header & (baseKey ^ 67816634) + mixKey) != 0;
            bool transient = (header & (1543123882 - baseKey ^ mixKey)) != 0;
            bool ascii = (header & (1006252970 - baseKey ^ mixKey)) != 0;
            header &= (baseKey ^ 1811231557) - mixKey;
            byte[] data = Cipher.Decrypt(blockKey, reader.ReadBytes(header));
            // Runs when having a token and state matching the constant agree. Each byte is XORed
            // with a token byte rotated left by 3, cycling over eight bytes: 0x81 becomes 0x0C.
            if ((publicKeyToken != null) != (state != baseKey + -2078386980 + mixKey))
            {
                for (int i = 0; i < header; i++)
                {
                    byte b = publicKeyToken[i & 7];
                    b = (byte)(b << 3 | b >> 5);
                    data[i] = (byte)(data[i] ^ b);
                }
            }
            int check = state - 12;
            int textLength;
            byte[] plain;
            if (!compressed)
            {
                textLength = header;
                plain = data;
            }
            else
            {
                // A compressed payload starts with the text length, its bytes 0 to 3 holding bits
                // 16 to 23, 24 to 31, 0 to 7 and 8 to 15; decompression starts after them.
                textLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
                plain = new byte[textLength];
                Decompress(data, 4, plain);
            }
            string text;
            // Bytes are widened one per char only when the entry is single-byte and check matches;
            // otherwise they are read as UTF-16 little-endian.
            if (ascii && check == (baseKey ^ 2079112128) - mixKey)
            {
                char[] chars = new char[textLength];
                for (int i = 0; i < textLength; i++)
                {
                    chars[i] = (char)plain[i];
                }
                text = new string(chars);
            }
            else
            {
                text = Encoding.Unicode.GetString(plain, 0, plain.Length);
            }
            // Shift binds looser than addition, so the whole sum is shifted left by 5. If check
            // then misses the constant, the text is replaced by a number formatted with a one-char
            // format string.
            check += -1154150087 - baseKey + mixKey + (check & 3) << 5;
            if (check != (2079098912 ^ baseKey) - mixKey)
            {
                int number = header + id ^ (baseKey + 1154824398 ^ mixKey) ^ check & (baseKey ^ -2079665753) + mixKey;
                StringBuilder formatBuilder = new StringBuilder();
                int formatChar = 2079994706 - baseKey ^ mixKey;
                formatBuilder.Append((char)(byte)formatChar);
                text = number.ToString(formatBuilder.ToString());
            }
            // Transient entries skip interning and caching, so each request decrypts them again.
            if (!transient)
            {
                text = string.Intern(text);
                cache.Store(id, text);
                // Once the cache holds this many strings the stream is closed and keys dropped; a
                // later miss runs the load branch again and recomputes the seed.
                if (cache.GetCount() == baseKey + -2079994300 + mixKey)
                {
                    reader.Release();
                    reader = null;
                    publicKeyToken = null;
                    fixedKey = null;
                }
            }
            return text;
        }
        finally
        {
            // Released even when reading or decoding throws.
            Monitor.Exit(cacheLock);
        }
    }

    /// <summary>
    /// Maps int keys to strings by open addressing with linear probing over a power-of-two array; a
    /// slot with a null Value is empty.
    /// </summary>
    internal sealed class StringCache
    {
        private StringCache.Bucket[] buckets;

        private int count;

        public StringCache()
        {
            this.buckets = new StringCache.Bucket[16];
        }

        /// <summary>
        /// Size is the smallest power of two at least twice capacity, never below 16: capacity 20
        /// gives 64. Overflow while doubling falls back to 16.
        /// </summary>
        public StringCache(int capacity)
        {
            int size = 16;
            capacity <<= 1;
            while (size < capacity && size > 0)
            {
                size <<= 1;
            }
            if (size < 0)
            {
                size = 16;
            }
            this.buckets = new StringCache.Bucket[size];
        }

        public int GetCount()
        {
            return this.count;
        }

        /// <summary>
        /// Doubles the table and reinserts each entry at hash &amp; (newSize - 1), keeping the old
        /// table if doubling overflows; count is recomputed from the entries moved.
        /// </summary>
        private void Resize()
        {
            StringCache.Bucket[] oldBuckets = this.buckets;
            int oldSize = oldBuckets.Length;
            int newSize = oldSize * 2;
            if (newSize <= 0)
            {
                return;
            }
            StringCache.Bucket[] newBuckets = new StringCache.Bucket[newSize];
            int moved = 0;
            for (int i = 0; i < oldSize; i++)
            {
                string value = oldBuckets[i].Value;
                if (value != null)
                {
                    int hash = oldBuckets[i].Hash;
                    int index = hash & newSize - 1;
                    while (true)
                    {
                        if (newBuckets[index].Value == null)
                        {
                            newBuckets[index].Value = value;
                            newBuckets[index].Hash = hash;
                            moved++;
                            break;
                        }
                        index++;
                        if (index >= newSize)
                        {
                            index = 0;
                        }
                    }
                }
            }
            this.buckets = newBuckets;
            this.count = moved;
        }

        /// <summary>
        /// Probes from hash &amp; (size - 1) until a slot's Hash matches or its Value is null; null
        /// means not found.
        /// </summary>
        public string Find(int hash)
        {
            StringCache.Bucket[] array = this.buckets;
            int size = array.Length;
            int index = hash & size - 1;
            string result = null;
            while (true)
            {
                if (array[index].Hash == hash)
                {
                    result = array[index].Value;
                    break;
                }
                if (array[index].Value == null)
                {
                    break;
                }
                index++;
                if (index >= size)
                {
                    index = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces the value of an existing key or fills the first empty slot. count above half
        /// the size triggers Resize, so with 16 slots the ninth new key grows the table to 32.
        /// </summary>
        public void Store(int hash, string value)
        {
            StringCache.Bucket[] array = this.buckets;
            int size = array.Length;
            int limit = size >> 1;
            int index = hash & size - 1;
            while (true)
            {
                int existing = array[index].Hash;
                bool empty = array[index].Value == null;
                if (existing == hash || empty)
                {
                    array[index].Value = value;
                    if (empty)
                    {
                        array[index].Hash = hash;
                        this.count++;
                        if (this.count > limit)
                        {
                            this.Resize();
                        }
                    }
                    return;
                }
                index++;
                if (index >= size)
                {
                    index = 0;
                }
            }
        }

        internal struct Bucket
        {
            public int Hash;

            public string Value;
        }
    }

    /// <summary>
    /// Reads little-endian integers and byte runs from one stream through a reused four-byte
    /// buffer; after Release, reads fail.
    /// </summary>
    private sealed class ResourceReader
    {
        private Stream stream;

        private byte[] buffer;

        public ResourceReader(Stream stream)
        {
            this.stream = stream;
            this.buffer = new byte[4];
        }

        public Stream GetStream()
        {
            return this.stream;
        }

        public short ReadInt16()
        {
            this.Fill(2);
            return (short)(this.buffer[0] | this.buffer[1] << 8);
        }

        public int ReadInt32()
        {
            this.Fill(4);
            return this.buffer[0] | this.buffer[1] << 8 | this.buffer[2] << 16 | this.buffer[3] << 24;
        }

        private void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Reads exactly count bytes, looping over short reads, and throws EndOfStreamException if
        /// the stream ends first; count 1 uses ReadByte.
        /// </summary>
        private void Fill(int count)
        {
            int filled = 0;
            int read = 0;
            if (count == 1)
            {
                read = this.stream.ReadByte();
                if (read == -1)
                {
                    this.ThrowEndOfStream();
                }
                this.buffer[0] = (byte)read;
                return;
            }
            do
            {
                read = this.stream.Read(this.buffer, filled, count - filled);
                if (read == 0)
                {
                    this.ThrowEndOfStream();
                }
                filled += read;
            }
            while (filled < count);
        }

        public void Release()
        {
            Stream oldStream = this.stream;
            this.stream = null;
            if (oldStream != null)
            {
                oldStream.Close();
            }
            this.buffer = null;
        }

        /// <summary>
        /// Returns up to count bytes, trimming the array at end of stream instead of throwing; a
        /// negative count throws ArgumentOutOfRangeException.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            byte[] result = new byte[count];
            int total = 0;
            do
            {
                int read = this.stream.Read(result, total, count);
                if (read == 0)
                {
                    break;
                }
                total += read;
                count -= read;
            }
            while (count > 0);
            if (total != result.Length)
            {
                byte[] trimmed = new byte[total];
                Buffer.BlockCopy(result, 0, trimmed, 0, total);
                result = trimmed;
            }
            return result;
        }
    }
}
