// Stand-in for Soomla's KeyValueStorage: a persistent string map kept in a JSON file in Engine.SavePath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Soomla
{
	/// <summary>
	/// The game's save: string values by key, in the file storage.json of <see cref="UnityEngine.Engine.SavePath"/>.
	/// The file is read on first use (and again when the save folder changes) and written on every change.
	/// </summary>
	public static class KeyValueStorage
	{
		private const string FILE_NAME = "storage.json";

		private static Dictionary<string, string> m_Values;
		private static string m_LoadedPath;

		/// <summary>
		/// The value stored under the key, or null when there is none.
		/// </summary>
		public static string GetValue(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : null;
		}

		public static void SetValue(string key, string val)
		{
			Values[key] = val;
			Write();
		}

		public static void DeleteKeyValue(string key)
		{
			if (Values.Remove(key))
				Write();
		}

		/// <summary>
		/// The map of the current save folder, read from its file when the folder is new.
		/// </summary>
		private static Dictionary<string, string> Values
		{
			get
			{
				string path = Path.Combine(UnityEngine.Engine.SavePath, FILE_NAME);
				if (m_Values == null || m_LoadedPath != path)
				{
					m_Values = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
						: new Dictionary<string, string>();
					m_LoadedPath = path;
				}
				return m_Values;
			}
		}

		private static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(m_LoadedPath));
			File.WriteAllText(m_LoadedPath, JsonSerializer.Serialize(m_Values));
		}
	}
}
