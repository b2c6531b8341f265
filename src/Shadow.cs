namespace DriveRecorderViewer
{
    /// <summary>
    /// Handed by Program.Main to the player window. No member of it is used.
    /// </summary>
    public class Shadow
    {
    }
}
