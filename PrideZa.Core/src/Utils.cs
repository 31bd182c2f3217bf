using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace PrideZa.Core
{
    public class Utils
    {
        public static Random RandomSeed = new Random();

		public static DateTime RetrieveLinkerTimestamp()
		{
			string filePath = Assembly.GetCallingAssembly().Location;
			byte[] b = new byte[2048];
			Stream s = null;
			try
			{
				s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
				s.Read(b, 0, 2048);
			}
			finally
			{
				if (s != null)
				{
					s.Close();
				}
			}
			int i = BitConverter.ToInt32(b, BitConverter.ToInt32(b, 60) + 8);
			DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
			dt = dt.AddSeconds(i);
			dt = dt.Add(TimeZone.CurrentTimeZone.GetUtcOffset(dt));
			return dt;
		} 

        /// <summary>
        /// Generates a new unique identifier.
        /// </summary>
        /// <param name="withDashes">Whether the identifier keeps the dashes of a GUID.</param>
        public static string GenID(bool withDashes)
        {
            return Guid.NewGuid().ToString(withDashes ? "D" : "N");
        }

        /// <summary>
        /// The absolute folder of the running program.
        /// </summary>
        public static string GetApplicationPath()
        {
            return Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Returns name if no existing name matches it, otherwise the first free "name (n)".
        /// </summary>
        public static string GetNextAvailableName(string name, IEnumerable<string> existingNames)
        {
            var names = new HashSet<string>(existingNames.Where(n => n != null), StringComparer.InvariantCultureIgnoreCase);
            string candidate = name;
            for (int i = 2; names.Contains(candidate); i++)
            {
                candidate = string.Format("{0} ({1})", name, i);
            }
            return candidate;
        }

        /// <summary>
        /// Returns the height a label needs to show its text wrapped to its width: the number of
        /// lines, at least one, times the font height.
        /// </summary>
        public static int EnlargeLabelToText(Graphics gfx, Label label, int fontHeight)
        {
            SizeF size = gfx.MeasureString(label.Text, label.Font, label.Width);
            int lines = Math.Max(1, (int)Math.Ceiling(size.Height / fontHeight));
            return lines * fontHeight;
        }

        /// <summary>
        /// Shrinks the label's font until its text fits the label's width.
        /// </summary>
        public static void FitFontSizeToLabel(Graphics gfx, Label label)
        {
            Font font = label.Font;
            while (font.Size > 1 && gfx.MeasureString(label.Text, font).Width > label.Width)
            {
                font = new Font(font.FontFamily, font.Size - 1, font.Style);
            }
            label.Font = font;
        }

        public static string GetISO3166(CultureInfo info)
        {
            if (info.IsNeutralCulture)
            {
                if (info.TwoLetterISOLanguageName == "zh")
                {
                    return "cn";
                }
                return new RegionInfo(CultureInfo.CreateSpecificCulture(info.Name).LCID).TwoLetterISORegionName;
            }
            else
            {
                return new RegionInfo(info.Name).TwoLetterISORegionName;
            }
        }

        public static byte[] ReadAllBytes(Stream stream, int initialLength)
        {
            // If we've been passed an unhelpful initial length, just
            // use 32K.
            if (initialLength < 1)
            {
                initialLength = 32768;
            }

            byte[] buffer = new byte[initialLength];
            int read = 0;

            int chunk;
            while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += chunk;

                // If we've reached the end of our buffer, check to see if there's
                // any more information
                if (read == buffer.Length)
                {
                    int nextByte = stream.ReadByte();

                    // End of stream? If so, we're done
                    if (nextByte == -1)
                    {
                        return buffer;
                    }

                    // Nope. Resize the buffer, put in the byte we've just
                    // read, and continue
                    byte[] newBuffer = new byte[buffer.Length*2];
                    Array.Copy(buffer, newBuffer, buffer.Length);
                    newBuffer[read] = (byte) nextByte;
                    buffer = newBuffer;
                    read++;
                }
            }
            // Buffer is now too big. Shrink it.
            byte[] ret = new byte[read];
            Array.Copy(buffer, ret, read);
            return ret;
        }

        public struct SnapshotSize
        {
            public int Width;
            public int Height;

            public SnapshotSize(int width, int height)
            {
                Width = width;
                Height = height;
            }
        }
    }
}
