/*
 * Provides static helpers to write and read Unity value types in binary form, plus a list shuffle,
 * hex colour parsing and an encrypted save envelope. Each Serialize and DeSerialize pair must keep
 * the same field order. SaveEncodedData passes an AES writer to a caller's write action, then
 * writes the length, the ciphertext and an MD5 digest over a slice of it. LoadEncodedData checks
 * that digest before it decrypts and hands a plaintext reader to the caller's read action. Both
 * derive the key and IV through InitAesProv from GameClient.OUDID and GameClient.Salt, so data
 * loads only where those values match.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Class for server, which contains various useful methods
/// </summary>
public static class UsefulServer
{
	#region Serialization

	/// <summary>
	/// Version bytes written ahead of curves and rects; the readers consume them and otherwise
	/// ignore them.
	/// </summary>
	private static byte curCurveVersion
	{
		get
		{
			return 0;
		}
	}

	private static byte curRectVersion
	{
		get
		{
			return 0;
		}
	}

	public static void SerializeRect(BinaryWriter writer, Rect rect)
	{
		writer.Write(curRectVersion);
		writer.Write(rect.xMin);
		writer.Write(rect.yMin);
		writer.Write(rect.width);
		writer.Write(rect.height);
	}

	public static Rect DeSerializeRect(BinaryReader reader)
	{
		#pragma warning disable 219
		// Read only to move the stream past the version byte.
		var version2 = reader.ReadByte();
		var xMin = reader.ReadSingle();
		var yMin = reader.ReadSingle();
		var width = reader.ReadSingle();
		var height = reader.ReadSingle();
		#pragma warning restore

		return new Rect(xMin, yMin, width, height);
	}
	
	public static void SerializeCurve(BinaryWriter writer, AnimationCurve curve)
	{
		writer.Write(curCurveVersion);
	    var keys = curve.keys;
		var keysLength = keys.Length;
		// Layout is a version byte, an int32 key count, four floats per key (inTangent,
		// outTangent, time, value), then the pre and post wrap modes as single bytes.
		writer.Write(keysLength);
		for (int i = 0; i < keysLength; i++)
		{
			var key = keys[i];
			writer.Write(key.inTangent);
			writer.Write(key.outTangent);
			writer.Write(key.time);
			writer.Write(key.value);
		}
		writer.Write((byte)curve.preWrapMode);
		writer.Write((byte)curve.postWrapMode);
	}

	public static AnimationCurve DeSerializeCurve(BinaryReader reader)
	{
#pragma warning disable 219
		var version = reader.ReadByte();
	    var numKeys = reader.ReadInt32();
		// With zero keys it still consumes both wrap-mode bytes, which keeps the stream aligned
		// for the next reader.
		if (numKeys == 0)
			return new AnimationCurve {preWrapMode = (WrapMode)reader.ReadByte(), postWrapMode = (WrapMode)reader.ReadByte()};
		Keyframe[] keys = new Keyframe[numKeys];
		for (int i = 0; i < numKeys; i++)
		{
			//inTangent
			var inTangent = reader.ReadSingle();
			//outTangent
			var outTangent = reader.ReadSingle();
			//time
			var time = reader.ReadSingle();
			//value
			var value = reader.ReadSingle();
			// The Keyframe constructor takes time and value first, so its argument order differs
			// from the stream order.
			keys[i] = new Keyframe(time, value, inTangent, outTangent);
		}
		// Initializers run in source order, pre then post, which matches the write order.
		return new AnimationCurve(keys) {preWrapMode = (WrapMode)reader.ReadByte(), postWrapMode = (WrapMode)reader.ReadByte()};
#pragma warning restore
	}

	/// <summary>
	/// Four floats in r, g, b, a order, with no version byte.
	/// </summary>
	public static void SerializeColor(BinaryWriter writer, Color col)
	{
		writer.Write(col.r);
		writer.Write(col.g);
		writer.Write(col.b);
		writer.Write(col.a);
	}

	public static Color DeSerializeColor(BinaryReader reader)
	{
		return new Color
		       {
		           r = reader.ReadSingle(),
		           g = reader.ReadSingle(),
		           b = reader.ReadSingle(),
		           a = reader.ReadSingle()
		       };
	}

	public static void SerializeVector2(BinaryWriter writer, Vector2 vec)
	{
		writer.Write(vec.x);
		writer.Write(vec.y);
	}

	public static Vector3 DeSerializeVector2(BinaryReader reader)
	{
		return new Vector2
		       {
		           x = reader.ReadSingle(),
		           y = reader.ReadSingle()
		       };
	}


    public static void SerializeVector3(BinaryWriter writer, Vector3 vec)
    {
        writer.Write(vec.x);
        writer.Write(vec.y);
        writer.Write(vec.z);
    }

    public static Vector3 DeSerializeVector3(BinaryReader reader)
    {
        return new Vector3
               {
                   x = reader.ReadSingle(),
                   y = reader.ReadSingle(),
                   z = reader.ReadSingle()
               };
    }

    /// <summary>
    /// Packs up to eight bools, with bools[i] in bit i; counting down from 7 and doubling shifts
    /// the earlier bits left. For example, {true, false, true} gives 0b101 = 5, missing entries
    /// become 0 and entries past index 7 are dropped.
    /// </summary>
    public static void SerializeBoolsToByte(BinaryWriter writer, params bool[] bools)
    {
        byte bools2 = 0;
        for (int i = 7; i >= 0; i--)
        {
            bools2 *= 2;
            if (i < bools.Length)
                if (bools[i])
                    bools2 += 1;
        }
        writer.Write(bools2);
    }

    public static bool[] DeSerializeBoolsToByte(BinaryReader reader)
    {
        byte val = reader.ReadByte();
        var bools = new bool[8];
        for (int i = 0; i < bools.Length; i++)
        {
            // Takes the low bit first, so bools[i] equals bit i; the result always has eight
            // entries, for example 5 gives true, false, true, then five false.
            bools[i] = val % 2 == 1;
            val /= 2;
        }
        return bools;
    }

    #endregion

	/// <summary>
	/// A Fisher–Yates shuffle over the first size elements of the buffer; the int Random.Range
	/// excludes its maximum, so k falls in 0..n.
	/// </summary>
	public static void Shuffle<T>(this BetterList<T> list)
    {
        int n = list.size;
        while (n > 1)
        {
            n--;
            int k = UnityEngine.Random.Range(0, n + 1);
            T value = list.buffer[k];
            list.buffer[k] = list.buffer[n];
            list.buffer[n] = value;
        }
    }

    /// <summary>
    /// Expects "#RRGGBBAA" in hex; for example, "#FF000080" gives r=1, g=0, b=0 and
    /// a=128/255≈0.502. Six-digit forms fail, and characters after the ninth are ignored.
    /// </summary>
    public static bool TryParseColor(string val, out Color col)
    {
        col = new Color();
        if (val.Length < 9)
            return false;
        if (val[0] != '#')
            return false;
        byte r, g, b, a;
        if (!byte.TryParse(val.Substring(1, 2),
            System.Globalization.NumberStyles.HexNumber,
            System.Globalization.CultureInfo.InvariantCulture, out r))
            return false;
        if (!byte.TryParse(val.Substring(3, 2),
            System.Globalization.NumberStyles.HexNumber,
            System.Globalization.CultureInfo.InvariantCulture, out g))
            return false;
        if (!byte.TryParse(val.Substring(5, 2),
            System.Globalization.NumberStyles.HexNumber,
            System.Globalization.CultureInfo.InvariantCulture, out b))
            return false;
        if (!byte.TryParse(val.Substring(7, 2),
            System.Globalization.NumberStyles.HexNumber,
            System.Globalization.CultureInfo.InvariantCulture, out a))
            return false;
        col.r = r/255.0f;
        col.g = g/255.0f;
        col.b = b/255.0f;
        col.a = a/255.0f;
        return true;
    }

    /// <summary>
    /// Builds AES with a 256-bit key, CBC mode and ISO10126 padding, and derives the key and IV
    /// from the id and salt, so the same inputs always yield the same key and IV.
    /// </summary>
    private static Aes InitAesProv()
    {
        const byte keySizeInBytes = 32;
        var aes_prov = new AesManaged();
        aes_prov.Mode = CipherMode.CBC;
        aes_prov.Padding = PaddingMode.ISO10126;
        aes_prov.KeySize = keySizeInBytes * 8;
        aes_prov.BlockSize = 128;
        var oudidBytes = Encoding.Default.GetBytes(GameClient.OUDID);
        var aesKey = new byte[keySizeInBytes];
        var aesIV = new byte[16];
        // An id shorter than 40 bytes is repeated cyclically up to 40 bytes, because the two
        // hashes below read bytes 0–19 and 20–39; bytes past the fortieth are never hashed.
        if (oudidBytes.Length < 40)
        {
            var newArray = new byte[40];
            var oldArrayLength = oudidBytes.Length;
            for (int i = 0; i < 40; i++)
            {
                newArray[i] = oudidBytes[i%oldArrayLength];
            }
            oudidBytes = newArray;
        }
        var md5 = MD5.Create();
        var hashTable = GameClient.Salt;
        var oudidHash = md5.ComputeHash(oudidBytes, 0, 20);
        var oudidHash2 = md5.ComputeHash(oudidBytes, 20, 20);
        var oudidHashLength = oudidHash.Length;
        // The product modulo 4 selects one of four 32-byte rows of the salt table.
        byte oudidMultiplyResut = (byte)((oudidHash[8]*oudidHash2[8])%4);
        for (int i = 0; i < keySizeInBytes; i++)
        {
            // Even key bytes take the first hash forward and odd ones the second hash backward,
            // each XORed with the selected row; for example, i=0 uses oudidHash[0] and i=1 uses
            // oudidHash2[15].
            aesKey[i] = (byte) ((i%2 == 0 ? oudidHash[i/2] : oudidHash2[oudidHashLength - 1 - i/2]) ^
                                hashTable[oudidMultiplyResut*keySizeInBytes + i]);
            // The odd positions fill all 16 IV bytes, each being row[i] XOR row[0].
            if (i%2 == 1)
                aesIV[i/2] = (byte)(hashTable[oudidMultiplyResut * keySizeInBytes + i] ^ hashTable[oudidMultiplyResut * keySizeInBytes]);
        }
        aes_prov.Key = aesKey;
        aes_prov.IV = aesIV;
        return aes_prov;
    }

    public static bool SaveEncodedData(Action<BinaryWriter> saveAction, BinaryWriter writer)
    {
        Aes aes_prov = InitAesProv();
        byte[] data = null;
        long dataLength = 0;
        using (var memoryStream = new MemoryStream())
        {
            using (var cryptoStream = new CryptoStream(memoryStream, aes_prov.CreateEncryptor(aes_prov.Key, aes_prov.IV), CryptoStreamMode.Write)
                )
            {
                using (BinaryWriter encryptedWriter = new BinaryWriter(cryptoStream))
                {
                    saveAction(encryptedWriter);
                    // Appends 2048 zero bytes (256 longs) after the caller's data, before
                    // encryption.
                    for (int i = 0; i < 2048; i+=8)
                    {
                        encryptedWriter.Write(0L);
                    }
                    encryptedWriter.Flush();
                    cryptoStream.Flush();
                    // FlushFinalBlock writes the padded last block, so the length read below
                    // covers all of the ciphertext.
                    cryptoStream.FlushFinalBlock();
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    dataLength = memoryStream.Length;
                }
            }
            // GetBuffer may return an array longer than the stream, so only the first len bytes
            // are written and hashed.
            data = memoryStream.GetBuffer();
        }
        aes_prov.Clear();
        aes_prov = null;
        int len = (int) dataLength;
       
        // The envelope holds an int64 length, the ciphertext, an int32 digest length and the
        // digest.
        writer.Write(dataLength);
        writer.Write(data, 0, len);
        var md5 = MD5.Create();
        // The digest covers len*9/10 bytes starting at offset len/10; for example, len 1000 covers
        // bytes 100–999.
        var hash = md5.ComputeHash(data,len/10, len*9/10);
        var hashLength = hash.Length;
        writer.Write(hashLength);
        writer.Write(hash);
        return true;
    }

    public static bool LoadEncodedData(Action<BinaryReader> loadAction, BinaryReader reader)
    {
        // Reads the same envelope, returns false with a logged error if the digest length or any
        // byte differs, and decrypts only after the check passes.
        var dataLength = reader.ReadInt64();
        int len = (int) dataLength;
        var data = reader.ReadBytes(len);
        var md5 = MD5.Create();
        var hash = md5.ComputeHash(data,len/10, len*9/10);
        var length = reader.ReadInt32();
        var hashInFile = reader.ReadBytes(length);
        if (length != hash.Length)
        {
            UnityEngine.Debug.LogError("Could not load save, because checksum length differs");
            return false;
        }
        for (int i = 0; i < length; i++)
        {
            if (hashInFile[i] != hash[i])
            {
                UnityEngine.Debug.LogError("Could not load save, because checksum is broken");
                return false;
            }
        }
        Aes aes_prov = InitAesProv();
        using (MemoryStream memoryStream = new MemoryStream())
        {

            memoryStream.Write(data, 0, len);
            // Rewinds after copying so the decryptor reads from the first ciphertext byte.
            memoryStream.Seek(0, SeekOrigin.Begin);

            using (var cryptoStream = new CryptoStream(memoryStream, aes_prov.CreateDecryptor(aes_prov.Key, aes_prov.IV), CryptoStreamMode.Read)
                )
            {
                using (BinaryReader encryptedReader = new BinaryReader(cryptoStream))
                {
                    // The caller reads only what it needs, so the appended zero bytes stay unread.
                    loadAction(encryptedReader);
                }
            }

        }
        // Clear releases the provider's resources once the streams are closed.
        aes_prov.Clear();
        aes_prov = null;
        return true;
    }

}
