/*
 * Builds test recordings in the recorder's RIFF layout. Pad writes a header's fields and then
 * zero-fills up to a fixed absolute offset, so every field lands at a known position. An INFO
 * block carries the XORed password and UtcId. In the movi list each frame starts on a 512-byte
 * boundary with a filler chunk, a time chunk, two GPS and two acceleration chunks, one JPEG video
 * chunk and six sound chunks, each of those sound chunks also 512-aligned. The RIFF and movi sizes
 * are patched once the end is known, and WriteMarks writes the matching .smk header.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace DriveRecorderViewer.Tests
{
    /// <summary>
    /// Writes a small recording in the recorder's RIFF layout (5 fps, 320x240 JPEG frames, sound,
    /// time, GPS and acceleration chunks) and its .smk mark point file.
    /// </summary>
    internal static class RecordingWriter
    {
        /// <summary>
        /// Fps must divide 10, because GPS and acceleration samples run at ten a second and are
        /// written as 10 / Fps per frame.
        /// </summary>
        public const int Fps = 5;
        public const int SoundChunksPerFrame = 6;
        public const int SoundChunkSize = 440;
        public const uint FirstCounter = 1000;
        public const uint FirstSeconds = 1700000000;   // 2023-11-14 22:13:20 UTC
        public const uint UtcId = 0x12345678;

        /// <summary>Frame i's colour: red rises, blue falls, so frames can be told apart on screen.</summary>
        public static Color FrameColor(int frame)
        {
            // Red is frame * 12 mod 256 and blue is 255 minus that, so frame 3 gives (36, 200,
            // 219).
            return Color.FromArgb((frame * 12) % 256, 200, 255 - (frame * 12) % 256);
        }

        /// <summary>Speed in km/h of GPS sample j (10 a second): 0, 2, 4 ... km/h.</summary>
        public static double SpeedKmh(int sample)
        {
            return sample * 2.0;
        }

        /// <summary>With emptyFrame set, that frame's video chunk and the next frame's first sound chunk are empty.</summary>
        public static void Write(string path, int seconds, string password, int emptyFrame = -1)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                int frames = seconds * Fps;
                // The RIFF size is written as 0 here and patched at the end.
                Tag(w, "RIFF"); w.Write(0u); Tag(w, "AVI ");
                Tag(w, "LIST"); w.Write(300u); Tag(w, "hdrl");
                Tag(w, "avih"); w.Write(56u);
                // Field five lands at offset 32 + 16 = 48, which is where the save test reads the
                // frame count.
                Pad(w, 88, new uint[] { 200000, 0, 0, 0x10, (uint)frames, 0, 2, 0, 320, 240 });
                Tag(w, "LIST"); w.Write(120u); Tag(w, "strl");
                Tag(w, "strh"); w.Write(56u); Tag(w, "vids"); Tag(w, "MJPG");
                Pad(w, 164, new uint[] { 0, 0, 0, 1, (uint)Fps, 0, (uint)frames });
                Tag(w, "strf"); w.Write(44u);
                Pad(w, 216, new uint[] { 40, 320, 240, 0x00180001 });
                Tag(w, "LIST"); w.Write(96u); Tag(w, "strl");
                Tag(w, "strh"); w.Write(56u); Tag(w, "auds");
                Pad(w, 292, new uint[] { 0, 0, 0, 0, 1, 13183 });
                Tag(w, "strf"); w.Write(20u);
                w.Write((ushort)1); w.Write((ushort)1); w.Write(13183u); w.Write(13183u); w.Write((ushort)1); w.Write((ushort)8);
                Pad(w, 320, new uint[0]);
                Tag(w, "JUNK"); w.Write(8u); w.Write(0xAA55AA55u); w.Write(0xAA55AA55u);
                Tag(w, "LIST"); w.Write(136u); Tag(w, "INFO");
                Tag(w, "ISFT"); w.Write(124u);
                Pad(w, 420, new uint[0]);
                // Only when a password is given are its ASCII bytes, each XORed with 0xBA, written
                // from offset 420 onward.
                if (password != null)
                {
                    foreach (byte b in Encoding.ASCII.GetBytes(password)) w.Write((byte)(b ^ 0xBA));
                }
                Pad(w, 464, new uint[0]);
                w.Write(UtcId);
                Pad(w, 480, new uint[0]);
                // The movi size is also left at 0 and patched at the end.
                Tag(w, "LIST"); w.Write(0u); Tag(w, "movi");

                int samplesPerFrame = 10 / Fps;
                for (int f = 0; f < frames; f++)
                {
                    Align(w);
                    Tag(w, "05fp"); w.Write(4u); w.Write(0u);
                    Tag(w, "02ut"); w.Write(12u);
                    // All frames of one second share one time and counter value: frames 0 to 4
                    // carry FirstSeconds and FirstCounter, and frame 5 carries the next of each.
                    w.Write(FirstSeconds + (uint)(f / Fps)); w.Write(FirstCounter + (uint)(f / Fps)); w.Write(UtcId);
                    for (int k = 0; k < samplesPerFrame; k++)
                    {
                        // j numbers samples across the whole file, so frame 7 holds samples 14 and
                        // 15.
                        int j = f * samplesPerFrame + k;
                        Tag(w, "03gp"); w.Write(28u);
                        byte[] gps = new byte[28];
                        gps[8] = 3; gps[10] = (byte)'N'; gps[11] = (byte)'E';
                        BitConverter.GetBytes((ushort)(1234 + j)).CopyTo(gps, 12);
                        BitConverter.GetBytes((ushort)3541).CopyTo(gps, 14);
                        BitConverter.GetBytes((ushort)13945).CopyTo(gps, 16);
                        BitConverter.GetBytes(500000000u + (uint)j * 1000000u).CopyTo(gps, 20);
                        // Speed is stored as knots times 100, plus 1; sample 15 is 30 km/h, 30 /
                        // 1.852 * 100 = 1619.87, which rounds to 1620 and is stored as 1621.
                        BitConverter.GetBytes((uint)Math.Round(SpeedKmh(j) / 1.852 * 100) + 1).CopyTo(gps, 24);
                        w.Write(gps);
                        Tag(w, "04ka"); w.Write(10u);
                        w.Write(new byte[] { 0, 128, 128, 118, 128, 128, 118, 10, 20, 30 });
                    }
                    // The default emptyFrame of -1 matches no frame, so every video chunk gets a
                    // JPEG.
                    byte[] jpeg = f == emptyFrame ? new byte[0] : Jpeg(FrameColor(f));
                    Tag(w, "00dc"); w.Write((uint)jpeg.Length); w.Write(jpeg);
                    for (int s = 0; s < SoundChunksPerFrame; s++)
                    {
                        Align(w);
                        // The emptyFrame >= 0 test is needed because with -1, frame 0 would equal
                        // emptyFrame + 1 and lose its first sound chunk.
                        byte[] sound = new byte[emptyFrame >= 0 && f == emptyFrame + 1 && s == 0 ? 0 : SoundChunkSize];
                        Tag(w, "01wb"); w.Write((uint)sound.Length);
                        // Each byte holds the chunk's running number f * 6 + s, truncated to a
                        // byte past 255, so neighbouring chunks differ.
                        for (int i = 0; i < sound.Length; i++) sound[i] = (byte)(f * SoundChunksPerFrame + s);
                        w.Write(sound);
                    }
                }
                Align(w);
                long end = w.BaseStream.Position;
                // The RIFF size excludes its 8-byte header, and the movi size at 484 counts from
                // 488, the 'movi' tag onward.
                w.BaseStream.Position = 4; w.Write((uint)(end - 8));
                w.BaseStream.Position = 484; w.Write((uint)(end - 488));
            }
        }

        /// <summary>Writes the .smk beside a recording: ten auto then ten manual counters.</summary>
        public static void WriteMarks(string recording, uint[] auto, uint[] manual)
        {
            // Each counter takes four bytes, auto ones from offset 0 and manual ones from 40, and
            // the rest of the 512 bytes stays zero.
            byte[] header = new byte[512];
            for (int i = 0; i < auto.Length; i++) BitConverter.GetBytes(auto[i]).CopyTo(header, i * 4);
            for (int i = 0; i < manual.Length; i++) BitConverter.GetBytes(manual[i]).CopyTo(header, 40 + i * 4);
            File.WriteAllBytes(Path.ChangeExtension(recording, ".smk"), header);
        }

        private static byte[] Jpeg(Color color)
        {
            // A solid single-colour 320x240 bitmap is JPEG-encoded into memory.
            using (Bitmap bmp = new Bitmap(320, 240))
            using (Graphics g = Graphics.FromImage(bmp))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(color);
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        private static void Tag(BinaryWriter w, string fourCC)
        {
            w.Write(Encoding.ASCII.GetBytes(fourCC));
        }

        private static void Pad(BinaryWriter w, long to, uint[] values)
        {
            foreach (uint v in values) w.Write(v);
            while (w.BaseStream.Position < to) w.Write((byte)0);
        }

        private static void Align(BinaryWriter w)
        {
            // This rounds the position up to a multiple of 512 and leaves an aligned one
            // unchanged: 1000 becomes 1024, and 1024 stays 1024.
            Pad(w, (w.BaseStream.Position + 511) & ~511L, new uint[0]);
        }
    }
}
