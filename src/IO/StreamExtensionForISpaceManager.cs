/*
 * Extension methods that write a StreamStaticManager to a stream in a given WritingMode, and build
 * a new StreamStaticManager by reading it back from a stream.
 */
using System.IO.Compression;
using System.Windows;

namespace System.IO
{
    public static class StreamExtensionForISpaceManager
    {
        public static void WriteSpaceManager(this Stream stream, StreamStaticManager manager,WritingMode mode)
        {
            manager.SaveToStream(stream, mode);
        }
        public static StreamStaticManager ReadSpaceManager(this Stream stream,StreamStaticManager manager)
        {
            return new StreamStaticManager(stream);
        }
    }
}
