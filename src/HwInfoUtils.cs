using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace GarvoBex
{
    public static class HwInfoUtils
    {
        /// <summary>
        /// The system's serial ports, sorted, as combo box items.
        /// </summary>
        public static List<String> GetSerialPortInfo()
        {
            List<String> ports = new List<String>(SerialPort.GetPortNames());
            ports.Sort(StringComparer.Ordinal);
            return ports;
        }

        /// <summary>
        /// The PortName of a combo box item: the items are the port names themselves.
        /// </summary>
        public static String GetSerialPortName(String item)
        {
            return item;
        }
    }
}
