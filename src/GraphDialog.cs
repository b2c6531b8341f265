/*
 * Declares parameterless delegate types used as event signatures.
 */
using System.Windows.Forms;

namespace DriveRecorderViewer {
    public delegate void DriveInfoEvent();
    public delegate void DriveInfoEvent2();

    public delegate void GraphDialogEventHandler();

}
