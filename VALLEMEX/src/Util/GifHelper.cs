/*
 * Detects GIF images from the six-byte header at their start, read from a byte array or from a
 * random-access stream.
 */
using Windows.ApplicationModel.Resources;
using Windows.Globalization;
using Windows.Storage.Pickers;
using Windows.Storage.Pickers.Provider;
using Windows.Storage.Provider;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.Storage.Streams;
using System.Net.Http;
using System.IO;

namespace VALLEMEX.Util
{
    public class GifHelper
    {
        public static bool IsGif(IRandomAccessStream res)
        {
            int length = 6;
            byte[] gif = new byte[length];
            var stream = res.AsStream();
            // Rewinds before reading, and resets Position afterwards so the caller can read the
            // stream from the start; a shorter stream leaves zero bytes that fail the check.
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(gif, 0, length);
            stream.Position = 0;
            return IsGif(gif);

        }

        /// <summary>
        /// Matches the GIF87a and GIF89a signatures; arrays shorter than six bytes give false.
        /// </summary>
        public static bool IsGif(byte[] header)
        {
            bool flag = false;
            if (header.Length >= 6)
            {
                flag = header[0] == 'G' && header[1] == 'I' && header[2] == 'F' && header[3] == '8' && (header[4] == '9' || header[4] == '7') && header[5] == 'a';
            }
            return flag;
        }
    }
}
