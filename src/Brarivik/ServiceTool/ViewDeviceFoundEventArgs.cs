/*
 * Event arguments that carry a single ViewDevice to the handlers of a device-found event.
 */
using System;
using System.Windows.Forms;

namespace Brarivik.ServiceTool
{
    internal class ViewDeviceFoundEventArgs : EventArgs
    {
        private ViewDevice _viewDevice;
        internal ViewDevice ViewDevice
        {
            get => _viewDevice;
            set => _viewDevice = value;
        }

        /// <summary>
        /// Leaves ViewDevice null until the setter is used.
        /// </summary>
        internal ViewDeviceFoundEventArgs() { }

        internal ViewDeviceFoundEventArgs(ViewDevice viewDevice)
        {
            _viewDevice = viewDevice;
        }
    }
} 
