/*
 * Exception that Riff's four-character-code conversions throw when a buffer holds fewer than four
 * bytes.
 */
using System;

namespace DriveRecorderViewer
{
    public class RiffException : Exception
    {
        public RiffException() : base()
        {
        }
    }
}
