/*
 * Builds the device lists used to choose a reader, each with the index of the entry to preselect.
 * The PC/SC list filters the system's reader names and can leave out readers that hold a card. The
 * RFID scanner list takes the friendly name of each USB scanner. Both give -1 only for an empty
 * list and fall back to the first entry when nothing matches the current selection.
 */
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.PCSC;
using VeldaNix.SmartReader;
using VeldaNix.SmartReader.Config;
using VeldaNix.SmartReader.NortaVexV2;
using System;
using System.Collections.Generic;

namespace MultiConf.Classes
{
    public class ReaderHelperClass
    {
        public ReaderHelperClass()
        {
        }

        /// <summary>
        /// Lists PC/SC readers whose name contains "VeldaNix" (case-sensitive). index points to
        /// the last listed name containing current, ignoring case. Otherwise it is 0, or -1 when
        /// the list is empty.
        /// </summary>
        public static void MakePCSCDeviceList(out List<string> items, out int index, string current = null, bool skip_card_present = true)
        {
            items = new List<string>();
            index = -1;
            Logger.Trace("Current = " + current);
            // When the system returns no reader list, the loop is skipped and the result is an
            // empty list with index -1.
            String[] pcscReaders = SCARD.Readers;
            if (pcscReaders != null)
            {
                for (int i = 0; i < pcscReaders.Length; i++)
                {
                    if (pcscReaders[i].Contains("VeldaNix"))
                    {
                        // Checking for a card opens a channel to each matching reader; readers
                        // with a card are left out, so they can be neither listed nor preselected.
                        if (skip_card_present)
                        {
                            SCardChannel channel = new SCardChannel(pcscReaders[i]);
                            if (channel.CardPresent)
                            {
                                Logger.Trace("Skiping non-empty PC/SC reader: " + pcscReaders[i]);
                                continue;
                            }
                        }
                        Logger.Trace("Adding PC/SC reader: " + pcscReaders[i]);
                        items.Add(pcscReaders[i]);
                        // Later matches overwrite earlier ones: with readers "VeldaNix R 0" and
                        // "VeldaNix R 1" and current "r", index becomes 1.
                        if (!String.IsNullOrEmpty(current) && (pcscReaders[i].ToLower().Contains(current.ToLower())))
                        {
                            Logger.Trace("Selecting PC/SC reader: " + pcscReaders[i] + " = " + current);
                            index = items.Count - 1;
                        }
                    }
                }
            }

            if ((index == -1) && (items.Count > 0))
            {
                index = 0;
            }
        }

        /// <summary>
        /// Preselects the device whose friendly name equals current exactly, with case counted; if
        /// several devices share that name, the last one wins.
        /// </summary>
        public static void MakeRFIDScannerDeviceList(out List<string> items, out int index, string current = "")
        {
            items = new List<string>();
            index = -1;

            List<WMI.DeviceInfo> deviceInfos = USB.EnumDevices_RFIDScanners();
            if (deviceInfos != null)
            {
                for (int i = 0; i < deviceInfos.Count; i++)
                {
                    String friendlyName = deviceInfos[i].FriendlyName;
                    items.Add(friendlyName);
                    // Every device is added, so i is also the entry's position in items.
                    if (!String.IsNullOrEmpty(current) && (friendlyName == current))
                    {
                        index = i;
                    }
                }
            }

            if (String.IsNullOrEmpty(current) && items.Count == 1)
            {
                index = 0;
            }

            if ((index == -1) && (items.Count > 0))
            {
                index = 0;
            }
        }
    }
}
