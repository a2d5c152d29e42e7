/*
 * Holds one image as plain public fields: file names, width, height, row pitch, bits per channel,
 * surface format, a raw flag and pixel data in a long array. The default constructor starts at
 * zero size with 8 bits per channel. The copy constructor gives the new image its own copy of the
 * data array, so the source's data must not be null.
 */
using System; 
using System.Collections.Generic;

namespace Zenrerio.SDK.Samples
{
    public class Image
    {
        public Image()
        {
            w = h = wPitch = 0;
            bitsPerChannel = 8;
            isRaw = false;
        }

        /// <summary>
        /// Copy constructor other image is data is deep copied
        /// </summary>
        /// <param name="img"></param>
        public Image(Image img)
        {
            inputFileName = img.inputFileName;
            outputFileName = img.outputFileName;
            w = img.w;
            h = img.h;
            wPitch = img.wPitch;
            bitsPerChannel = img.bitsPerChannel;
            surfaceFmt = img.surfaceFmt;
            isRaw = img.isRaw;
            data = new long[img.data.Length]; //filled with zeros as default int value
            img.data.CopyTo(data, 0);
        }

        private static uint uDivUp(uint a, uint b)
        {
            // Integer division rounded up: 12 / 8 is 1 with remainder 4, giving 2; 8 / 8 is
            // exactly 1, giving 1.
            return (a / b + ((a % b != 0) ? (uint)1 : (uint)0));
        }

        public uint GetBytesPerPixel()
        {
            return uDivUp(bitsPerChannel,8);
        }

        public string inputFileName;
        public string outputFileName;
        public long[] data;
        public uint w;
        public uint h;
        public uint wPitch;
        public uint bitsPerChannel;
        public fastSurfaceFormat_t surfaceFmt;
        public bool isRaw;
    }
}
