using System;

namespace Zenrerio.SDK.Samples
{
    public class BaseOptions
    {
        public string InputFile;
        public string OutputFile;
        public string LogFile;
        public bool Quality;
        public bool Inplace;
        public bool Limit;
        public bool Idle;
        public bool Help;
        public int DeviceId;
        public bool OpenGl;

        public virtual bool Parse(string[] args, bool requireInputOutput)
        {
            for (int i = 0; i < (args.Length - (requireInputOutput ? 1 : 0)); ++i)
            {
                string pname = args[i];
                if (!pname.StartsWith("-"))
                {
                    continue;
                }
                else if (String.Compare(pname, "-in", true) == 0)
                {
                    InputFile = args[i + 1];
                    i = i + 1;
                    continue;
                }
                else if (String.Compare(pname, "-out", true) == 0)
                {
                    OutputFile = args[i + 1];
                    i = i + 1;
                    continue;
                }
                else if (String.Compare(pname, "-log", true) == 0)
                {
                    LogFile = args[i + 1];
                    i = i + 1;
                    continue;
                }
                else if (String.Compare(pname, "-quality", true) == 0)
                {
                    Quality = true;
                    continue;
                }
                else if(String.Compare(pname, "-inplace", true) == 0)
                {
                    Inplace = true;
                    continue;
                }
                else if (String.Compare(pname, "-limit", true) == 0)
                {
                    Limit = true;
                    continue;
                }
                else if (String.Compare(pname, "-idle", true) == 0)
                {
                    Idle = true;
                    continue;
                }
                else if (String.Compare(pname, "-help", true) == 0)
                {
                    Help = true;
                    continue;
                }
                else if (String.Compare(pname, "-opengl", true) == 0)
                {
                    OpenGl = true;
                    continue;
                }
                else if (String.Compare(pname, "-device_id", true) == 0)
                {
                    DeviceId = args[i + 1] == null ? 0 : int.Parse(args[i + 1]);
                    i = i + 1;
                    continue;
                }
            }
            return true;
        }
    }
}
