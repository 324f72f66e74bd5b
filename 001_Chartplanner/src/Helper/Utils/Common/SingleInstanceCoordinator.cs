/*
 * Keeps one primary instance per user and session. RegisterInstance creates or opens a named mutex
 * and records whether this process created it. A later instance calls HandOverToPrimaryInstance,
 * which writes its arguments into a pipe of the same name. Once the primary has called
 * RegisterReadyForWork, a background thread reads each batch and passes it to the primary's
 * action. IsPrimaryInstance answers false until RegisterInstance has run, and Cleanup stops the
 * listener and releases the mutex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace Chartplanner.Helper.Utils.Common
{
    /// <summary>
    /// One instance per user session is the primary one: the first to register creates the named
    /// mutex. A later start hands its arguments over a named pipe to the primary instance, which
    /// passes them to the action it registered once it is ready for work.
    /// </summary>
    public class SingleInstanceCoordinator : ISingleInstanceCoordinator
    {
        private const int HandOverTimeoutMsec = 60000;

        /// <summary>
        /// The user name and session id keep the instances of different users and sessions apart,
        /// and the one name serves both the mutex and the pipe.
        /// </summary>
        public static SingleInstanceCoordinator Singleton { get; } =
            new SingleInstanceCoordinator($"Chartplanner-{Environment.UserName}-{Process.GetCurrentProcess().SessionId}");

        private readonly string _name;
        private Mutex _mutex;
        private bool _isPrimary;
        private volatile bool _stopping;
        private NamedPipeServerStream _server;

        public SingleInstanceCoordinator(string name)
        {
            _name = name;
        }

        public void RegisterInstance()
        {
            if (_mutex == null)
            {
                // The out flag is true only in the process that created the mutex, which makes it
                // the primary; the mutex is never acquired and only marks presence while its
                // handle is open. The null check makes a second call keep the first result.
                _mutex = new Mutex(false, _name, out _isPrimary);
            }
        }

        public bool IsPrimaryInstance()
        {
            return _isPrimary;
        }

        public void HandOverToPrimaryInstance(IList<string> args)
        {
            using (var client = new NamedPipeClientStream(".", _name, PipeDirection.Out))
            {
                client.Connect(HandOverTimeoutMsec);
                using (var writer = new BinaryWriter(client, Encoding.UTF8))
                {
                    // The count goes first so the reader knows how many length-prefixed UTF-8
                    // strings follow; Listen reads them back in the same order.
                    writer.Write(args.Count);
                    foreach (var arg in args)
                    {
                        writer.Write(arg);
                    }
                }
            }
        }

        public void RegisterReadyForWork(Action<IList<string>> actionOnArgumentsOfSecondaryChartplanners)
        {
            // The action runs where the primary instance registered it (the UI thread in the program).
            var context = SynchronizationContext.Current;
            var thread = new Thread(() => Listen(args =>
            {
                if (context != null)
                {
                    context.Post(_ => actionOnArgumentsOfSecondaryChartplanners(args), null);
                }
                else
                {
                    actionOnArgumentsOfSecondaryChartplanners(args);
                }
            }));
            // A background thread does not keep the process alive at exit, even while it blocks in
            // WaitForConnection.
            thread.IsBackground = true;
            thread.Start();
        }

        private void Listen(Action<IList<string>> onArguments)
        {
            while (!_stopping)
            {
                var args = new List<string>();
                try
                {
                    using (_server = new NamedPipeServerStream(_name, PipeDirection.In, 1))
                    {
                        _server.WaitForConnection();
                        using (var reader = new BinaryReader(_server, Encoding.UTF8))
                        {
                            var count = reader.ReadInt32();
                            for (var i = 0; i < count; i++)
                            {
                                args.Add(reader.ReadString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Cleanup disposes the server to break WaitForConnection. The flag tells that
                    // exception apart from a failed hand-over, which is logged and followed by a
                    // fresh server; a batch that was only partly read is dropped.
                    if (_stopping)
                    {
                        return;
                    }
                    new Manager.Logmanager.LoggingFactory().Controller.CpLogger.Log("Hand-over from a secondary instance failed: " + Net.ExceptionExtention.ExceptionToString(ex));
                    continue;
                }

                onArguments(args);
            }
        }

        public void Cleanup()
        {
            // Set before the server is disposed, so the listener woken by the dispose stops
            // instead of logging and reopening the pipe.
            _stopping = true;
            _server?.Dispose();
            _mutex?.Dispose();
            _mutex = null;
        }
    }
}
