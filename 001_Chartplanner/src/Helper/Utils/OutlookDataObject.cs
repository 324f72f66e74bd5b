/*
 * Wraps a WPF data object from a drag or paste so that dragged attachments, which exist only as
 * virtual files, come back as an array of file names and a matching array of MemoryStreams. Names
 * are parsed from the raw descriptor bytes. Contents are fetched one file at a time through the
 * COM IDataObject, using the file's index. Any other format is passed straight to the wrapped
 * object.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using IDataObject = System.Windows.IDataObject;
using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace Chartplanner.Helper.Utils
{
    /// <summary>
    /// Reads virtual files dropped from Outlook (attachments): "FileGroupDescriptor" gives the file
    /// names, "FileContents" one stream per file, in the same order. Other formats are passed on.
    /// </summary>
    public class OutlookDataObject
    {
        private const int DescriptorHeaderSize = 72; // FILEDESCRIPTOR fields before cFileName
        /// <summary>
        /// Length in characters of the fixed name field at the end of each descriptor.
        /// </summary>
        private const int MaxPath = 260;

        private readonly IDataObject _data;

        public OutlookDataObject(IDataObject data)
        {
            _data = data;
        }

        public object GetData(string format)
        {
            switch (format)
            {
                case "FileGroupDescriptor":
                    return GetFileNames();
                case "FileContents":
                    // The names are read first to learn how many files there are; contents[i]
                    // belongs to names[i].
                    var names = GetFileNames();
                    var contents = new MemoryStream[names.Length];
                    for (var i = 0; i < names.Length; i++)
                    {
                        contents[i] = GetFileContents(i);
                    }
                    return contents;
                default:
                    return _data.GetData(format);
            }
        }

        /// <summary>
        /// FILEGROUPDESCRIPTOR: a count, then one FILEDESCRIPTOR per file (the name in its last field).
        /// </summary>
        private string[] GetFileNames()
        {
            // The Unicode descriptor is used when it is offered; otherwise the ANSI one is decoded
            // with Encoding.Default.
            var unicode = _data.GetDataPresent("FileGroupDescriptorW");
            var stream = (MemoryStream)_data.GetData(unicode ? "FileGroupDescriptorW" : "FileGroupDescriptor");
            var bytes = stream.ToArray();
            var charSize = unicode ? 2 : 1;
            var encoding = unicode ? Encoding.Unicode : Encoding.Default;
            // A Unicode descriptor takes 72 + 260 * 2 = 592 bytes and an ANSI one 72 + 260 = 332.
            var descriptorSize = DescriptorHeaderSize + MaxPath * charSize;

            var names = new string[BitConverter.ToInt32(bytes, 0)];
            for (var i = 0; i < names.Length; i++)
            {
                // Descriptors follow the 4-byte count. In the Unicode case, the name of file 1
                // starts at 4 + 592 + 72 = 668 and is read as 520 bytes, then cut at the first
                // NUL.
                var name = encoding.GetString(bytes, 4 + i * descriptorSize + DescriptorHeaderSize, MaxPath * charSize);
                names[i] = name.Substring(0, name.IndexOf('\0') < 0 ? name.Length : name.IndexOf('\0'));
            }
            return names;
        }

        /// <summary>
        /// "FileContents" holds one medium per file, picked by its index (lindex), so it is read
        /// through the COM data object.
        /// </summary>
        private MemoryStream GetFileContents(int index)
        {
            // lindex picks the file, and both stream and global-memory media are accepted; the
            // code below handles whichever the source returns. The wrapped object must also
            // implement the COM IDataObject, or the cast that follows throws.
            var format = new FORMATETC
            {
                cfFormat = (short)System.Windows.DataFormats.GetDataFormat("FileContents").Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = index,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_ISTREAM | TYMED.TYMED_HGLOBAL
            };
            ((IComDataObject)_data).GetData(ref format, out var medium);
            try
            {
                if (medium.tymed == TYMED.TYMED_ISTREAM)
                {
                    var comStream = (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                    // STATFLAG_NONAME asks for the size without a name string, so no string has to
                    // be freed; cbSize, the stream's length, sizes the buffer.
                    comStream.Stat(out var stat, 1 /* STATFLAG_NONAME */);
                    var buffer = new byte[stat.cbSize];
                    comStream.Read(buffer, buffer.Length, IntPtr.Zero);
                    Marshal.ReleaseComObject(comStream);
                    return new MemoryStream(buffer);
                }

                var pointer = GlobalLock(medium.unionmember);
                try
                {
                    // GlobalSize gives the size of the memory block, and the lock keeps the
                    // pointer valid while the bytes are copied.
                    var bytes = new byte[(int)GlobalSize(medium.unionmember)];
                    Marshal.Copy(pointer, bytes, 0, bytes.Length);
                    return new MemoryStream(bytes);
                }
                finally
                {
                    GlobalUnlock(medium.unionmember);
                }
            }
            finally
            {
                // The receiver owns the medium, so it is released on every path, after its data
                // has been copied into managed memory.
                ReleaseStgMedium(ref medium);
            }
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern UIntPtr GlobalSize(IntPtr hMem);

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);
    }
}
