using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace PrideZa.Core
{
    public class Utils
    {
        public static Random RandomSeed = new Random();

		public static DateTime RetrieveLinkerTimestamp()
		{
			string filePath = Assembly.GetCallingAssembly().GetName().CodeBase;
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
			dt = dt.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(dt).Hours);
			return dt;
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
