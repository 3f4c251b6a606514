/*
 * Lists the machine's physical disks through WMI once, when the class is first used, and keeps
 * them in a shared static list. Each disk carries its partitions and logical drive names. The
 * static constructor fills that list through GetPhysicalDrives. GetPhysicalDrive then finds the
 * disk behind a DriveInfo, and GetDriveIdentifier builds a text key from that disk. The list is
 * never rebuilt, so disks added or removed later are not seen.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.IO;
using System.Globalization;
using System.Text;

namespace AlleNor.Diagnostics.PhysicalMedia
{
    public class HardDrive
    {
        private string _Model;
        private string _Type;
        private string _SerialNo;
        private string _DeviceID;
        private string _Caption;

        private List<string> _LogicalDrives;
        private List<string> _Partitions;

        /// <summary>
        /// Filled once by the static constructor and read by every lookup below.
        /// </summary>
        private static List<HardDrive> _Drives;

        public List<string> Partitions
        {
            get { return this._Partitions; }
            private set { this._Partitions = value; }
        }

        public static List<HardDrive> HardDrives
        {
            get { return _Drives; }
        }

        public List<string> LogicalDrives
        {
            get { return this._LogicalDrives; }
            private set { this._LogicalDrives = value; }
        }

        public string DeviceID
        {
            get { return this._DeviceID; }
            set { this._DeviceID = value; }
        }

        public string Caption
        {
            get { return this._Caption; }
            set { this._Caption = value; }
        }

        public string Model
        {
            get { return this._Model; }
            set { this._Model = value; }
        }

        public string Type
        {
            get { return this._Type; }
            set { this._Type = value; }
        }

        public string SerialNo
        {
            get { return this._SerialNo; }
            set { this._SerialNo = value; }
        }

        static HardDrive()
        {
            if (_Drives == null)
            {
                // The static constructor runs before the first use of any static member, so
                // HardDrives is already filled when callers read it.
                _Drives = HardDrive.GetPhysicalDrives();
            }
        }

        private static List<HardDrive> GetPhysicalDrives()
        {
            //Create a join between logical drives, partitions and physical drives
            List<HardDrive> hds = new List<HardDrive>(10);

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");

            HardDrive hd;

            foreach (ManagementObject drive in searcher.Get())
            {
                hd = new HardDrive();
                hd.Model = drive["Model"].ToString();
                hd.Type = drive["InterfaceType"].ToString();
                hd.Caption = drive["Caption"].ToString();
                hd.DeviceID = drive["DeviceID"].ToString();
                hds.Add(hd);
            }

            searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            
            // Pairs the nth Win32_PhysicalMedia entry with the nth Win32_DiskDrive entry, so this
            // relies on both queries listing disks in the same order. Extra media entries are
            // skipped by the break below. If there are fewer media entries, the remaining disks
            // keep a null SerialNo.
            int n = 0;
            foreach (ManagementObject wmi_HD in searcher.Get())
            {
                if (n >= hds.Count)
                {
                    break;
                }

                // get the hardware serial no.
                hd = hds[n];
                // A missing serial leaves SerialNo null, and GetDriveIdentifier then appends
                // nothing for it.
                if (wmi_HD["SerialNumber"] != null)
                {
                    hd.SerialNo = wmi_HD["SerialNumber"].ToString();
                }
                n++;
            }

            foreach (HardDrive hardDrive in hds)
            {
                hardDrive.LogicalDrives = new List<string>(5);
                hardDrive.Partitions = new List<string>(5);

                // WQL string literals need doubled backslashes, so \\.\PHYSICALDRIVE0 becomes
                // \\\\.\\PHYSICALDRIVE0 inside the associator query.
                string deviceId = hardDrive.DeviceID.Replace("\\", "\\\\");

                //Find Partition Blocks
                searcher = new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskDrive.DeviceID=\"" + deviceId +
                "\"} WHERE AssocClass = Win32_DiskDriveToDiskPartition");

                // Each partition of this disk is recorded and then used to look up the logical
                // disks that sit on it.
                foreach (ManagementObject b in searcher.Get())
                {

                    string partBlockId = b["DeviceID"].ToString();

                    hardDrive.Partitions.Add(partBlockId);

                    //Find LogicalDisks
                    searcher = new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskPartition.DeviceID=\"" + partBlockId +
                    "\"} WHERE AssocClass = Win32_LogicalDiskToPartition");

                    // Each logical disk ID here is a drive name such as "C:", which is what
                    // GetPhysicalDrive later matches against.
                    foreach (ManagementObject c in searcher.Get())
                    {
                        hardDrive.LogicalDrives.Add(c["DeviceID"].ToString());
                    }
                }
            }

            return hds;
        }

        public static HardDrive GetPhysicalDrive(DriveInfo di)
        {
            HardDrive final = null;
            List<HardDrive> hds = HardDrives;

            foreach (HardDrive item in hds)
            {
                // Matches when DriveInfo.Name, such as "C:\", starts with a stored ID such as
                // "C:", ignoring case. Find returns null when no ID matches.
                string logical = item.LogicalDrives.Find(delegate(string logicalDrive)
                {
                    return di.Name.StartsWith(logicalDrive, true, CultureInfo.InvariantCulture);
                });

                if (logical != null)
                {
                    // The first disk in list order that holds the drive wins.
                    final = item;
                    break;
                }
            }

            // Returns null when no listed disk holds the drive.
            return final;
        }

        public static StringBuilder GetDriveIdentifier(DriveInfo di)
        {
            StringBuilder driveId;
            HardDrive physicalDrive = GetPhysicalDrive(di);
            if (physicalDrive != null)
            {
                driveId = new StringBuilder(50);
                // Produces serial, device ID and drive name joined by backslashes, for example
                // "<serial>\\\.\PHYSICALDRIVE0\C:\".
                driveId.Append(physicalDrive.SerialNo).Append('\\').Append(physicalDrive._DeviceID).Append('\\').Append(di.Name);
            }
            else
            {
                // An empty builder rather than null, so callers can call ToString without checking
                // for null.
                driveId = new StringBuilder(0);
            }
            return driveId;
        }
    }
}
