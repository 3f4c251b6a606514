using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.IO;

namespace AlleNor.Data.Caching
{
	/// <summary>
	/// A store of generated texts by id that keeps long texts (over the cache manager's threshold)
	/// on disk, so a large model's output need not stay in memory. The last long text handed out
	/// stays in memory until another id is touched and is then written back, so edits made to the
	/// returned builder in the meantime are kept.
	/// </summary>
	public class VirtualLocation : IDisposable
	{
		private readonly FileCacheManager<TextFileCache> _CacheManager;
		private readonly Dictionary<string, StringBuilder> _InMemory = new Dictionary<string, StringBuilder>();
		private readonly object _Sync = new object();
		private long _Instance;
		private string _OpenKey;
		private StringBuilder _OpenText;

		public VirtualLocation(FileCacheManager<TextFileCache> cacheManager)
		{
			InputValidator.ArgumentNullCheck(cacheManager, "cacheManager");
			_CacheManager = cacheManager;
		}

		/// <summary>A new id number, unique within this location.</summary>
		public long IncrementInstance()
		{
			lock (_Sync)
			{
				return ++_Instance;
			}
		}

		/// <summary>The text stored under id, or null.</summary>
		public StringBuilder GetData(StringBuilder id)
		{
			string key = id.ToString();
			lock (_Sync)
			{
				StringBuilder text;
				if (_InMemory.TryGetValue(key, out text))
					return text;
				if (key == _OpenKey)
					return _OpenText;

				TextFileCache cached = _CacheManager.Get(key);
				if (cached == null)
					return null;
				CloseOpenText();
				_OpenKey = key;
				_OpenText = cached.Read();
				return _OpenText;
			}
		}

		/// <summary>Stores the text under id (null removes it).</summary>
		public void SetData(StringBuilder id, StringBuilder value)
		{
			string key = id.ToString();
			lock (_Sync)
			{
				if (key == _OpenKey)
				{
					_OpenKey = null;
					_OpenText = null;
				}
				else
				{
					CloseOpenText();
				}

				if (value == null)
				{
					_InMemory.Remove(key);
					_CacheManager.Remove(key);
				}
				else if (value.Length > _CacheManager.Threshold)
				{
					_InMemory.Remove(key);
					_CacheManager.Set(key, value);
				}
				else
				{
					_CacheManager.Remove(key);
					_InMemory[key] = value;
				}
			}
		}

		/// <summary>Writes the text stored under id to the file.</summary>
		public void WriteData(StringBuilder id, string destinationFullFilename)
		{
			lock (_Sync)
			{
				DirectoryReaderWriter.WriteStringBuilder(GetData(id), destinationFullFilename);
			}
		}

		/// <summary>Forgets every text and deletes the cached files.</summary>
		public void ClearAll()
		{
			lock (_Sync)
			{
				_OpenKey = null;
				_OpenText = null;
				_InMemory.Clear();
				_CacheManager.Clear();
			}
		}

		public void Dispose()
		{
			ClearAll();
		}

		private void CloseOpenText()
		{
			if (_OpenKey != null)
			{
				_CacheManager.Set(_OpenKey, _OpenText);
				_OpenKey = null;
				_OpenText = null;
			}
		}
	}
}
