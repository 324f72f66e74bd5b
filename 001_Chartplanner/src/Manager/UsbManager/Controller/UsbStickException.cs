/*
 * Exception type for USB stick errors that carries only a message.
 */
using System;

namespace Chartplanner.Manager.UsbManager.Controller
{
    class UsbStickException : Exception
    {
        public UsbStickException(string message) 
            : base(message)
        {
        }
    }
}
