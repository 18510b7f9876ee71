using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DashEditor.Model;
using Microsoft.Win32;
using Peak.Can.Basic;

namespace CanTest
{
    /// <summary>
    /// CAN test bench: the RX frames of the configuration and the data decoded from them, read live
    /// from the bus; a value set by the user is sent in its frame; the trigger logger records the
    /// chosen values.
    /// </summary>
    public partial class eRaceWindow : Window
    {
        private Document _doc;
        private cCANInterface can = new cCANInterface();
        private List<cCANDataConfig> signals = new List<cCANDataConfig>();
        private DispatcherTimer refresh = new DispatcherTimer();

        public eRaceWindow(Document docParam)
        {
            InitializeComponent();
            _doc = docParam;
            CanConfiguration canConfig = _doc.Config.CanConfiguration.CanConfig;

            // Received frames are 8 bytes long; an ID given twice is one frame.
            foreach (GalvozaRxFrame rx in canConfig.ListeRxFrames)
            {
                if (!can.TramesCAN.Contains(rx.IntegerID))
                {
                    can.TramesCAN.Add(new cTrameCAN(rx.IntegerID, 8));
                }
            }

            // OpenCanTrame is the RX frame index + 1 (0 = OFF); sizes 0 and 1 are 1 and 2 bytes.
            foreach (GalvozaDataVals data in _doc.Config.ListeDataTable.ListeDataTable)
            {
                if (data.OpenCanTrame == 0 || data.OpenCanTrame > canConfig.ListeRxFrames.Count || data.OpenCanSize > 1)
                {
                    continue;
                }
                cTrameCAN trame = can.TramesCAN[canConfig.ListeRxFrames[data.OpenCanTrame - 1].IntegerID];
                cCANDataConfig signal = new cCANDataConfig(data.Name, trame, (byte)(data.OpenCanSize + 1), (byte)data.OpenCanPos, data.Gain, data.Offset,
                    data.OpenCanSigned == (ushort)eSigned.SIGNED, data.OpenCanOrder == (ushort)eOrder.MSB_LSB, 0);
                // A received frame makes the value be decoded again when the grid rereads it.
                signal.PropertyChanged += (s, e) => ((cCANDataConfig)s).SetUnConfigured();
                signals.Add(signal);
            }

            dgSignals.ItemsSource = signals;
            cbTrigger.ItemsSource = signals;
            lbLogItems.ItemsSource = signals;
            tbSpeed.Text = ((eCanSpeed)canConfig.Speed).ToString();

            refresh.Interval = TimeSpan.FromMilliseconds(200);
            refresh.Tick += Refresh_Tick;
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (can.Connected)
            {
                refresh.Stop();
                can.Disconnect();
                btnConnect.Content = "Connect";
                tbStatus.Text = "";
                return;
            }
            TPCANStatus status = can.Connect(cXAPCAN.Baudrates[_doc.Config.CanConfiguration.CanConfig.Speed]);
            tbStatus.Text = cXAPCAN.GetErrorText(status);
            if (status == TPCANStatus.PCAN_ERROR_OK)
            {
                btnConnect.Content = "Disconnect";
                refresh.Start();
            }
        }

        /// <summary>
        /// Puts the raw bytes of the selected value into its frame and writes the frame.
        /// </summary>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            dgSignals.CommitEdit(DataGridEditingUnit.Row, true);
            cCANDataConfig signal = dgSignals.SelectedItem as cCANDataConfig;
            if (signal == null)
            {
                return;
            }
            try
            {
                byte[] raw = signal.GetCANVal();
                for (int i = 0; i < raw.Length; i++)
                {
                    signal.Trame.PutData(raw[i], (byte)(signal.pos + i));
                }
                tbStatus.Text = cXAPCAN.GetErrorText(can.Write(signal.Trame.ToTrame()));
            }
            catch (Exception exc)
            {
                tbStatus.Text = exc.Message;
            }
        }

        /// <summary>
        /// A new run: the chosen values are logged from the moment the trigger leaves its present
        /// raw value until it comes back to it.
        /// </summary>
        private void btnLog_Click(object sender, RoutedEventArgs e)
        {
            if (cbTrigger.SelectedItem == null)
            {
                return;
            }
            cLogger logger = new cLogger(6000, 200);
            foreach (cCANData item in lbLogItems.SelectedItems)
            {
                logger.AddLogItem(item);
            }
            logger.SetTrigger((cCANData)cbTrigger.SelectedItem);
            logger.InitLog();
            can.Logger = logger;
        }

        private void Refresh_Tick(object sender, EventArgs e)
        {
            cLogger logger = can.Logger;
            tbLogState.Text = logger.LogState + " " + logger.nbPoints() / logger.GetFrequency() + " s";
            lbTransitions.ItemsSource = logger.Transitions.ToArray().Select(t => t.index + " s : " + t.from_val + " -> " + t.act_val).ToList();
        }

        /// <summary>
        /// Writes the run as CSV: time in seconds, then one column per logged value.
        /// </summary>
        private void btnSaveLog_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "CSV|*.csv";
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            cLogger logger = can.Logger;
            StringBuilder csv = new StringBuilder("Time");
            for (int i = 0; i < logger.nbItems(); i++)
            {
                csv.Append(";" + logger.GetName(i));
            }
            csv.AppendLine();
            for (int p = 0; p < logger.nbPoints(); p++)
            {
                csv.Append(p / logger.GetFrequency());
                for (int i = 0; i < logger.nbItems(); i++)
                {
                    csv.Append(";" + logger.GetPoint(i, p));
                }
                csv.AppendLine();
            }
            File.WriteAllText(dialog.FileName, csv.ToString());
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            refresh.Stop();
            can.Disconnect();
        }
    }
}
