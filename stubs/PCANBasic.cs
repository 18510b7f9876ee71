// Stand-in for the PCAN-Basic driver (PEAK's native PCANBasic.dll, called through the static PCANBasic class
// of PCANBasic.cs). No adapter is needed: each initialized channel is an in-memory bus that echoes every frame
// written back, as the dashboard on the other end would. Read returns them in arrival order (with no
// timestamp) and answers PCAN_ERROR_QRCVEMPTY when there are none.
// It uses the message types of src/Peak/Can/Basic/PCANBasic.cs, so it is compiled with them: linked into the
// application and the tests, not into Stubs.dll.
using System;
using System.Collections.Generic;
using System.Text;

using TPCANHandle = System.UInt16;

namespace Peak.Can.Basic
{
    public static class PCANBasic
    {
        /// <summary>
        /// PCAN-USB interface, channel 1
        /// </summary>
        public const TPCANHandle PCAN_USBBUS1 = 0x51;

        private class Bus
        {
            public Queue<TPCANMsg> Received = new Queue<TPCANMsg>();
        }

        private static Dictionary<TPCANHandle, Bus> buses = new Dictionary<TPCANHandle, Bus>();

        public static TPCANStatus Initialize(TPCANHandle Channel, TPCANBaudrate Btr0Btr1)
        {
            lock (buses)
            {
                if (buses.ContainsKey(Channel))
                    return TPCANStatus.PCAN_ERROR_INITIALIZE;
                buses[Channel] = new Bus();
                return TPCANStatus.PCAN_ERROR_OK;
            }
        }

        public static TPCANStatus Uninitialize(TPCANHandle Channel)
        {
            lock (buses)
            {
                return buses.Remove(Channel) ? TPCANStatus.PCAN_ERROR_OK : TPCANStatus.PCAN_ERROR_INITIALIZE;
            }
        }

        public static TPCANStatus Read(TPCANHandle Channel, out TPCANMsg MessageBuffer, out TPCANTimestamp TimestampBuffer)
        {
            MessageBuffer = new TPCANMsg();
            TimestampBuffer = new TPCANTimestamp();
            lock (buses)
            {
                Bus bus;
                if (!buses.TryGetValue(Channel, out bus))
                    return TPCANStatus.PCAN_ERROR_INITIALIZE;
                if (bus.Received.Count == 0)
                    return TPCANStatus.PCAN_ERROR_QRCVEMPTY;
                MessageBuffer = bus.Received.Dequeue();
                return TPCANStatus.PCAN_ERROR_OK;
            }
        }

        public static TPCANStatus Write(TPCANHandle Channel, ref TPCANMsg MessageBuffer)
        {
            // The driver receives the message marshalled with an 8-byte data field; another length
            // fails in the marshaller before the driver is reached.
            if (MessageBuffer.DATA == null || MessageBuffer.DATA.Length != 8)
                throw new ArgumentException("Type could not be marshaled because the length of an embedded array instance does not match the declared length in the layout.");
            lock (buses)
            {
                Bus bus;
                if (!buses.TryGetValue(Channel, out bus))
                    return TPCANStatus.PCAN_ERROR_INITIALIZE;
                TPCANMsg copy = MessageBuffer;
                copy.DATA = (byte[])MessageBuffer.DATA.Clone();
                bus.Received.Enqueue(copy);
                return TPCANStatus.PCAN_ERROR_OK;
            }
        }

        public static TPCANStatus GetErrorText(TPCANStatus Error, UInt16 Language, StringBuilder Buffer)
        {
            Buffer.Clear();
            Buffer.Append(Error.ToString());
            return TPCANStatus.PCAN_ERROR_OK;
        }
    }
}
