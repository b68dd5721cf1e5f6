// Stand-in for the native file library behind Module1.xio_*: opens a data file by name to a
// handle and closes it by handle. Names are found ignoring case, as the original file system did.
using System;
using System.Collections.Generic;
using System.IO;

namespace Xio
{
	public static class XioFileLibrary
	{
		private static readonly Dictionary<short, FileStream> _open = new Dictionary<short, FileStream>();
		private static short _lastHandle;

		/// <summary>Returns a handle above 0, or 0 when the file is not there.</summary>
		public static short Open(string path)
		{
			string found = FindIgnoringCase(path);
			if (found == null)
			{
				return 0;
			}
			_open[++_lastHandle] = new FileStream(found, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
			return _lastHandle;
		}

		/// <summary>Returns 0, or -1 for a handle that is not open.</summary>
		public static int Close(short handle)
		{
			FileStream stream;
			if (!_open.TryGetValue(handle, out stream))
			{
				return -1;
			}
			stream.Dispose();
			_open.Remove(handle);
			return 0;
		}

		public static short[] OpenHandles { get { return new List<short>(_open.Keys).ToArray(); } }

		public static string FindIgnoringCase(string path)
		{
			string folder = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!Directory.Exists(folder))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(folder))
			{
				if (string.Equals(Path.GetFileName(file), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase))
				{
					return file;
				}
			}
			return null;
		}
	}
}
