/*
 * Prints the banner text for the sample programs to standard output. Print and DemoPrint write the
 * same six lines in the same order and differ only in the second line, where DemoPrint uses the
 * name string that carries the SDK version. A sample sets projectName and projectMessage before
 * printing, and Samples.Init calls Print when argument parsing fails or help is requested.
 */
using System;

namespace Zenrerio.SDK.Samples
{
    public class Help
    {
        private const string sdkName = " for Zenrerio Image and Video Processing SDK - Copyright 2012 - 2021 Zenrerio";
        private const string sdkNameAndVersion = " for CUDA, based on Zenrerio SDK v.0.16.4.0 - Copyright 2012-2021 Zenrerio";
        private const string url = "www.vendor.example";
        private const string compiledForWindows = "Compiled for Windows-10 [x64]";
        private const string compiledForOSX = "Compiled for OSX";
        private const string compiledForLinux = "Compiled for Linux";
        /// <summary>
        /// Static rather than const so another platform string could be chosen, but nothing here
        /// assigns anything other than the Windows text.
        /// </summary>
        private static string compiledFor = compiledForWindows;
        private const string commonInfo =

            "\r\n\r\nThis software is prepared for non-commercial use only. " +
            "It is free for personal and educational (including non-profit organization) use. " +
            "Distribution of this software without any permission from Zenrerio is NOT allowed. " +
            "NO warranty and responsibility is provided by the authors for the consequences of using it." +
            "\r\n\t" +
            "\r\nHardware Requirements" +
            "\r\n\t" +
            "- NVIDIA GeForce / Quadro / Tesla GPU with Compute Capability >= 5.0, or NVIDIA Quadro / Tesla, NVIDIA drivers 528.02 or later" +
            "\r\nFor the latest NVIDIA drivers visit http://www.nvidia.com/Download/index.aspx" +
            "\r\n\r\n";

        /// <summary>
        /// Public and mutable so each sample can set its own title; if it does not, the placeholder
        /// text is printed.
        /// </summary>
        public static string projectName = "(project name is undefined)";
        public static string projectMessage = "(project message is undefined)";

        public static void Print()
        {
            Console.WriteLine(projectName);
            Console.WriteLine(sdkName);
            Console.WriteLine(url);
            Console.WriteLine(compiledFor);
            Console.WriteLine(commonInfo);
            Console.WriteLine(projectMessage);
        }

        public static void DemoPrint()
        {
            Console.WriteLine(projectName);
            Console.WriteLine(sdkNameAndVersion);
            Console.WriteLine(url);
            Console.WriteLine(compiledFor);
            Console.WriteLine(commonInfo);
            Console.WriteLine(projectMessage);
        }
    }
}
