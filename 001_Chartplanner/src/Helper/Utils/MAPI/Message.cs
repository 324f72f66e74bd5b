/*
 * Collects subject, text, recipients and attachments in managed form. SendMail copies the
 * recipients and files into unmanaged arrays of MAPI structures and calls MAPISendMail. Every
 * array allocated is recorded in _allocated and freed only by Dispose, so the arrays stay valid
 * across the native call and the message has to be disposed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Chartplanner.Helper.Utils.MAPI
{
    /// <summary>
    /// A mail message handed to the default mail client through Simple MAPI (MAPISendMail).
    /// </summary>
    internal class Message : IMessage
    {
        private readonly List<MapiRecipDesc> _recipients = new List<MapiRecipDesc>();
        private readonly List<MapiFileDesc> _files = new List<MapiFileDesc>();
        /// <summary>
        /// Each entry holds the unmanaged array, the structure type and the element count that
        /// Dispose needs to free the marshaled strings and the memory.
        /// </summary>
        private readonly List<Tuple<IntPtr, Type, int>> _allocated = new List<Tuple<IntPtr, Type, int>>();

        public MessageFlags Flags { get; set; }

        public string MessageType { get; set; }

        public string NoteText { get; set; }

        public string Subject { get; set; }

        public void AddFile(string fileName, string pathName)
        {
            // A position of -1 gives MAPI no place in the note text for the attachment.
            _files.Add(new MapiFileDesc { position = -1, name = fileName, path = pathName });
        }

        public void AddRecipient(RecipClass recipClass, string name, string address)
        {
            _recipients.Add(new MapiRecipDesc { recipClass = (uint)recipClass, name = name, address = address });
        }

        public ReturnCode SendMail(UIntPtr uiParam, SendMailFlags flags)
        {
            var message = new MapiMessage
            {
                subject = Subject,
                noteText = NoteText,
                messageType = MessageType,
                flags = (uint)Flags,
                recipCount = (uint)_recipients.Count,
                recips = ToArray(_recipients),
                fileCount = (uint)_files.Count,
                files = ToArray(_files)
            };
            // A zero session handle has MAPISendMail open a session just for this call; the native
            // result is cast to ReturnCode unchanged.
            return (ReturnCode)MAPISendMail(IntPtr.Zero, uiParam, message, (uint)flags, 0);
        }

        private IntPtr ToArray<T>(List<T> items)
        {
            // An empty list yields a null pointer alongside a count of zero, and nothing is
            // allocated.
            if (items.Count == 0)
            {
                return IntPtr.Zero;
            }

            var size = Marshal.SizeOf(typeof(T));
            var array = Marshal.AllocHGlobal(size * items.Count);
            _allocated.Add(Tuple.Create(array, typeof(T), items.Count));
            for (var i = 0; i < items.Count; i++)
            {
                // fDeleteOld is false because the memory is fresh and holds no earlier strings.
                // Each element's strings are copied as ANSI, and DestroyStructure in Dispose
                // releases them.
                Marshal.StructureToPtr(items[i], array + i * size, false);
            }
            return array;
        }

        public void Dispose()
        {
            foreach (var array in _allocated)
            {
                var size = Marshal.SizeOf(array.Item2);
                for (var i = 0; i < array.Item3; i++)
                {
                    // The strings marshaled into each element are freed before the block itself is
                    // released.
                    Marshal.DestroyStructure(array.Item1 + i * size, array.Item2);
                }
                Marshal.FreeHGlobal(array.Item1);
            }
            // Clearing the list makes a second Dispose do nothing.
            _allocated.Clear();
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern uint MAPISendMail(IntPtr session, UIntPtr uiParam, MapiMessage message, uint flags, uint reserved);

        /// <summary>
        /// With sequential layout, the field order of these classes must match the Simple MAPI C
        /// structures. Because they are classes, they are passed to MAPISendMail as pointers, with
        /// their strings as ANSI.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public uint reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationId;
            public uint flags;
            public IntPtr originator;
            public uint recipCount;
            public IntPtr recips;
            public uint fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public uint reserved;
            public uint recipClass;
            public string name;
            public string address;
            public uint entryIdSize;
            public IntPtr entryId;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public uint reserved;
            public uint flags;
            public int position;
            public string path;
            public string name;
            public IntPtr fileType;
        }
    }
}
