/*
 * Option fields that derived sample option classes, such as J2kDecoderOptions, inherit.
 */
using System;

namespace Zenrerio.SDK.Samples
{
    public partial class BaseOptions
    {
        public string InputFile;
        public string OutputFile;
        public bool Quality;
        public bool Inplace;
        public bool Limit;
        public bool Idle;
        public bool OpenGl;
    }
}
