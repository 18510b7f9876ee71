/*
 * Holds CAN frames in a collection indexed by frame identifier, and each frame keeps a byte buffer
 * sized by its data length code. A received PCAN message is copied into the frame that matches it,
 * and the frame then notifies its attached parameters that "Valeur" changed. Outgoing frames are
 * turned back into PCAN messages with an extended identifier. Position checks keep reads and
 * writes inside the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;


using Peak.Can.Basic;

namespace CanTest
{
    // enregistrement d'une trame
    //-------------------------

    public class cTabTrames : KeyedCollection<uint, cTrameCAN>
    {
        public cTabTrames()
        {

        }
        // mandatory override
        protected override uint GetKeyForItem(cTrameCAN trame)
        {
            // Keying on IdTrame lets the indexer find a frame by its id, and adding a second frame
            // with the same id throws.
            return trame.IdTrame;      // locate id
        }
    }


    public class cTrameCAN 
    {
        public UInt32 IdTrame;
        public List<cCANData> ListParam;
        private byte dlcTrame;
        private byte[] DataTrame;
        
        public cTrameCAN(UInt32 id, byte dlc)
        {
            IdTrame = id;
            dlcTrame = dlc;
            // The buffer holds exactly dlc bytes, so dlc sets which positions PutData and GetData
            // accept.
            DataTrame = new byte[dlc];
            ListParam = new List<cCANData>();
        }
        // use to fill trame from pcan recv
        public void GetDataFromMsg(TPCANMsg Msg)
        {
            // A message whose id or length differs from this frame is ignored, and no parameter is
            // notified.
            if ((Msg.ID == IdTrame) && (Msg.LEN == dlcTrame))
            {
                for (int i = 0; i < dlcTrame; i++)
                {
                    DataTrame[i] = Msg.DATA[i];
                }
                // update list param
                foreach (cCANData p in ListParam)
                {
                    p.OnPropertyChanged("Valeur");
                }
            }
        }
        // put data with value in datatrame
        public void PutData(byte b, byte pos)
        {
            if (pos < dlcTrame)
            {
                DataTrame[pos] = b;
            }
        }
        // retour en trame pour envoi par pcan
        public TPCANMsg ToTrame()
        {
            TPCANMsg Msg;
            Msg = new TPCANMsg();
            Msg.ID = IdTrame;
            Msg.LEN = dlcTrame;
            Msg.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_EXTENDED;
            // DATA is always 8 bytes long; with dlc 3, DATA[3] to DATA[7] stay zero.
            Msg.DATA = new byte[8];
            for (int i = 0; i < dlcTrame; i++)
            {
                Msg.DATA[i] = DataTrame[i];
            }
            return Msg;
        }

        public byte GetData(byte pos)
        {
            // A position outside the buffer returns 0, which looks the same as a real zero byte.
            if (pos < dlcTrame)
                return DataTrame[pos];
            else
                return 0;
        }

        public string ToStringCAN()
        {
            // With id 0x18FF0001 and bytes 01 A2, the result is "18FF0001 - 01 A2".
            string ch = string.Format("{0:X} -", IdTrame);
            for (int i = 0; i < dlcTrame; i++)
            {
                ch = ch + string.Format(" {0:X2}", DataTrame[i]);
            }
            return ch;
        }

    }

}
