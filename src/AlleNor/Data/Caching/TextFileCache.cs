using System.IO;
using System.Text;

namespace AlleNor.Data.Caching
{
	/// <summary>
	/// One text kept in a file (UTF-8) instead of in memory.
	/// </summary>
	public class TextFileCache
	{
		private string _FilePath;

		public string FilePath
		{
			get { return _FilePath; }
			set { _FilePath = value; }
		}

		public void Write(StringBuilder text)
		{
			File.WriteAllText(_FilePath, text.ToString(), new UTF8Encoding(false));
		}

		public StringBuilder Read()
		{
			return new StringBuilder(File.ReadAllText(_FilePath, Encoding.UTF8));
		}

		public void Delete()
		{
			if (File.Exists(_FilePath))
				File.Delete(_FilePath);
		}
	}
}
