using System;
using System.Text;
using System.Threading;

using Peak.Can.Basic;
using TPCANHandle = System.UInt16;

namespace CanTest
{
    /// <summary>
    /// One PCAN-Basic channel: connect at a bus speed, a read loop that hands every received frame
    /// to ProcessMessage, write a frame, disconnect.
    /// </summary>
    public class cXAPCAN
    {
        /// <summary>
        /// Bus speeds in the order of DashEditor.Model.eCanSpeed (1000K ... 20K).
        /// </summary>
        public static readonly TPCANBaudrate[] Baudrates =
        {
            TPCANBaudrate.PCAN_BAUD_1M, TPCANBaudrate.PCAN_BAUD_800K, TPCANBaudrate.PCAN_BAUD_500K, TPCANBaudrate.PCAN_BAUD_250K,
            TPCANBaudrate.PCAN_BAUD_125K, TPCANBaudrate.PCAN_BAUD_100K, TPCANBaudrate.PCAN_BAUD_50K, TPCANBaudrate.PCAN_BAUD_20K
        };

        protected TPCANHandle m_PcanHandle;
        private Thread m_ReadThread;
        private volatile bool m_Reading;

        /// <summary>
        /// Only chooses the channel; nothing is read before Connect.
        /// </summary>
        public void InitializeBasicComponents()
        {
            m_PcanHandle = PCANBasic.PCAN_USBBUS1;
        }

        public bool Connected => m_Reading;

        public TPCANStatus Connect(TPCANBaudrate baudrate)
        {
            TPCANStatus status = PCANBasic.Initialize(m_PcanHandle, baudrate);
            if (status == TPCANStatus.PCAN_ERROR_OK)
            {
                m_Reading = true;
                m_ReadThread = new Thread(ReadLoop);
                m_ReadThread.IsBackground = true;
                m_ReadThread.Start();
            }
            return status;
        }

        /// <summary>
        /// Hands every frame waiting in the receive queue to ProcessMessage, until the queue is empty.
        /// </summary>
        private void ReadLoop()
        {
            TPCANMsg msg;
            TPCANTimestamp timestamp;
            while (m_Reading)
            {
                while (PCANBasic.Read(m_PcanHandle, out msg, out timestamp) == TPCANStatus.PCAN_ERROR_OK)
                {
                    ProcessMessage(msg, timestamp);
                }
                Thread.Sleep(1);
            }
        }

        public virtual void ProcessMessage(TPCANMsg CANMsg, TPCANTimestamp TimeStamp)
        {
        }

        public TPCANStatus Write(TPCANMsg CANMsg)
        {
            return PCANBasic.Write(m_PcanHandle, ref CANMsg);
        }

        public void Disconnect()
        {
            if (!m_Reading)
                return;
            m_Reading = false;
            m_ReadThread.Join();
            PCANBasic.Uninitialize(m_PcanHandle);
        }

        public static string GetErrorText(TPCANStatus status)
        {
            StringBuilder text = new StringBuilder(256);
            PCANBasic.GetErrorText(status, 0, text);
            return text.ToString();
        }
    }
}
