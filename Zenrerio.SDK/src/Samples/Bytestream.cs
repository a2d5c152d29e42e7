using System;
using System.Collections.Generic;

namespace Zenrerio.SDK.Samples
{
    public class Bytestream
    {
        public string inputFileName;   //имя входного файла
        public string outputFileName;  //имя файла куда писать результат
        public byte[] data;
        public bool encoded;           // является бт последовательность закодированным видео
        public float loadTimeMs;       // время загрузки входного файла в ОЗУ в мсек
        public Bytestream()
        {

        }
        public Bytestream(Bytestream img)
        {
            inputFileName = img.inputFileName;
            outputFileName = img.outputFileName;
            encoded = img.encoded;
            loadTimeMs = img.loadTimeMs;
            data = new byte[img.data.Length];
            img.data.CopyTo(data, 0);
        }
    };
}
