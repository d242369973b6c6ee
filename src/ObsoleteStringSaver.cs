using System.IO;
using System.Text;

/// <summary>
/// The older string format, still read from old saves: the character count, then each character
/// as a 16-bit code.
/// </summary>
public static class ObsoleteStringSaver
{
	public static string Load(BinaryReader reader)
	{
		int length = reader.ReadInt32();
		StringBuilder builder = new StringBuilder(length);
		for (int i = 0; i < length; i++)
		{
			builder.Append((char)reader.ReadUInt16());
		}
		return builder.ToString();
	}
}
