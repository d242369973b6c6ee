using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Shared;

namespace DataMaker
{
	/// <summary>
	/// Builds the game's data sets from the tables of this project with the game's own classes and
	/// writes each with its class's Save to src/Resources/FOLDER/FILE.bytes, where its LoadData reads it.
	/// Run: dotnet run --project tools/DataMaker
	/// </summary>
	public static class Program
	{
		static string root;
		static int written;

		public static int Main()
		{
			root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "..", "src", "Resources"));
			ItemTables.Write();
			TaskTables.Write();
			PlayerTables.Write();
			WorldTables.Write();
			Console.WriteLine(written + " data sets written to " + root);
			return 0;
		}

		static string SourceFile([CallerFilePath] string path = "")
		{
			return path;
		}

		/// <summary>
		/// Writes a data set with its Save, then checks that its Load reads back all of it and
		/// that the loaded copy saves the same bytes.
		/// </summary>
		public static void Write(string folder, string file, ISerializable data)
		{
			byte[] bytes = Bytes(data);
			ISerializable copy = (ISerializable)Activator.CreateInstance(data.GetType(), true);
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				copy.Load(new BinaryReader(stream));
				if (stream.Position != bytes.Length || !Bytes(copy).SequenceEqual(bytes))
					throw new InvalidDataException(folder + "/" + file + ": " + data.GetType().Name + ".Load does not read back what its Save writes");
			}
			string path = Path.Combine(root, folder, file + ".bytes");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, bytes);
			written++;
		}

		/// <summary>
		/// Writes an identifiers table (folder: its StorageNames key) from the names of the ID plan.
		/// </summary>
		public static void WriteIds<T>(string folder, Dictionary<int, string> names) where T : IdentifiersTable<T>, new()
		{
			T table = new T();
			foreach (KeyValuePair<int, string> pair in names)
				table.Values.Add(pair.Key, pair.Value);
			Write(folder, "Data", table);
		}

		static byte[] Bytes(ISerializable data)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				BinaryWriter writer = new BinaryWriter(stream);
				data.Save(writer);
				writer.Flush();
				return stream.ToArray();
			}
		}
	}
}
