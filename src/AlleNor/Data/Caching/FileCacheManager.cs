using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlleNor.Data.Caching
{
	/// <summary>
	/// Keeps texts longer than Threshold characters in files of a folder of its own, made under the
	/// given folder and removed on Dispose. Items are looked up by key.
	/// </summary>
	public class FileCacheManager<T> : IDisposable where T : TextFileCache, new()
	{
		private readonly int _Threshold;
		private readonly DirectoryInfo _Folder;
		private readonly Dictionary<string, T> _Items = new Dictionary<string, T>();
		private readonly object _Sync = new object();
		private int _FileCount;
		private bool _Disposed;

		public FileCacheManager(int threshold, string parentFolder)
		{
			InputValidator.ArgumentNullOrEmptyCheck(parentFolder, "parentFolder");
			_Threshold = threshold;
			_Folder = Directory.CreateDirectory(Path.Combine(parentFolder, "FileCache_" + Guid.NewGuid().ToString("N")));
		}

		/// <summary>Texts longer than this many characters belong in a file.</summary>
		public int Threshold
		{
			get { return _Threshold; }
		}

		/// <summary>Writes the text to the key's file, replacing what the key held.</summary>
		public T Set(string key, StringBuilder text)
		{
			lock (_Sync)
			{
				T item;
				if (!_Items.TryGetValue(key, out item))
				{
					item = new T();
					item.FilePath = Path.Combine(_Folder.FullName, (++_FileCount).ToString() + ".txt");
					_Items.Add(key, item);
				}
				item.Write(text);
				return item;
			}
		}

		/// <summary>The key's item, or null.</summary>
		public T Get(string key)
		{
			lock (_Sync)
			{
				T item;
				_Items.TryGetValue(key, out item);
				return item;
			}
		}

		public bool Remove(string key)
		{
			lock (_Sync)
			{
				T item;
				if (!_Items.TryGetValue(key, out item))
					return false;
				item.Delete();
				return _Items.Remove(key);
			}
		}

		/// <summary>Deletes every cached file.</summary>
		public void Clear()
		{
			lock (_Sync)
			{
				foreach (T item in _Items.Values)
				{
					item.Delete();
				}
				_Items.Clear();
			}
		}

		public void Dispose()
		{
			if (!_Disposed)
			{
				Clear();
				if (Directory.Exists(_Folder.FullName))
					_Folder.Delete(true);
				_Disposed = true;
			}
		}
	}
}
