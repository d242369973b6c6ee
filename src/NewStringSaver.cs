using System.IO;
using System.Text;

/// <summary>
/// The current way scene objects store their strings: the UTF-8 byte count, then the bytes.
/// </summary>
public static class NewStringSaver
{
	public static void Save(string value, BinaryWriter writer)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
		writer.Write(bytes.Length);
		writer.Write(bytes);
	}

	public static string Load(BinaryReader reader)
	{
		int length = reader.ReadInt32();
		return Encoding.UTF8.GetString(reader.ReadBytes(length));
	}
}
