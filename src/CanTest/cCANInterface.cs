/*
 * Feeds received CAN messages into the frame table. While a log is active, it takes one logger
 * sample each time both frame 0x440 and frame 0x441 have arrived since the last sample.
 */
using Peak.Can.Basic;

namespace CanTest
{
    public class cCANInterface : cXAPCAN
    {
        public cTabTrames TramesCAN;
        public cLogger Logger;
        public bool ConfigReceived;
        private byte framesReceived = 0;
        public cCANInterface()
        {
            InitializeBasicComponents();
            TramesCAN = new cTabTrames();
            // At most 6000 samples, with 200 used as the sample frequency, so a full buffer spans
            // 6000 / 200 = 30 time units.
            Logger = new cLogger(6000, 200);
        }

        public override void ProcessMessage(TPCANMsg CANMsg, TPCANTimestamp TimeStamp)
        {
            try
            {
                if (TramesCAN[CANMsg.ID] != null)
                {
                    TramesCAN[CANMsg.ID].GetDataFromMsg(CANMsg);
                    if (Logger.LogState != cLogger.LoggerState.IDLE)
                    {
                        if (CANMsg.ID == 0x441)
                        {
                            // Value 1 marks 0x441 and value 2 marks 0x440; the mask reaches 3 only
                            // when both are in, in either order.
                            framesReceived |= 1;
                        }
                        if (CANMsg.ID == 0x440)
                        {
                            framesReceived |= 2;
                        }
                        if (framesReceived == 3)
                        {
                            framesReceived = 0;
                            Logger.Log();
                        }
                    }
                }
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            { }
        }
    }
}
