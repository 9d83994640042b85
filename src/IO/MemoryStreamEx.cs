/*
 * Extension methods that copy a MemoryStream's whole contents to a file, either replacing or
 * appending, and that load a file's bytes into the stream.
 */
using System.IO;
namespace System.IO
{
	public static class MemoryStreamEx
	{
		public static void WriteToFile(this MemoryStream mStream, string path)
		{
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				// An empty stream still leaves a created, zero-length file at the path.
				if (mStream.Length > 0)
					fs.WriteBytes(mStream.ToArray());
				else
					fs.SetLength(0);
			}
		}
		public static void AppendToFile(this MemoryStream mStream, string path)
		{
			// The file is opened only when there is data, so an empty stream never creates or
			// changes the file.
			if (mStream.Length > 0)
			{
				using (FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write))
				{
					fs.WriteBytes(mStream.ToArray());
				}
			}
		}

		public static void ReadFromFile(this MemoryStream mStream, string path)
		{
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				mStream.WriteBytes(fs.ReadAllBytes());
			}	
		}
	}
}
