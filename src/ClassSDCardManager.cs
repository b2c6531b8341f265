/*
 * Enumerates the system's drives when constructed and collects those whose DriveType is Removable
 * into a list local to the constructor; other drive types are passed over.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace DriveRecorderViewer 
{
    public class ClassSDCardManager
    {
        public ClassSDCardManager()
        {
            List<DriveInfo> mydriveslist = new List<DriveInfo>();
            mydriveslist.Clear();
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                switch (d.DriveType)
                {
                    case DriveType.Removable:
                        mydriveslist.Add(d);
                        break;
                }
            }
        }
    }
}
