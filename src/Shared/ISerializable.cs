using System.IO;

namespace Shared
{
	/// <summary>
	/// Data that writes itself to a binary stream and reads itself back in the same order.
	/// </summary>
	public interface ISerializable
	{
		void Save(BinaryWriter writer);
		void Load(BinaryReader reader);
	}
}
