using System.Windows.Forms;

namespace DriveRecorderViewer
{
}
