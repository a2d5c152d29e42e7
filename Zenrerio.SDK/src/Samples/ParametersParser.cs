/*
 * Looks up "-name" switches in the argument array and reads the token after one as a string or an
 * integer.
 */
using System;

namespace Zenrerio.SDK.Samples
{
    /// <summary> Reads command line arguments of the form "-name value"; names compare without case </summary>
    public class ParametersParser
    {
        /// <summary>
        /// A linear scan returns the first match, so "-I" matches name "i", a repeated switch
        /// yields its first occurrence, and an absent one gives -1.
        /// </summary>
        private static int FindArgument(string[] args, string name)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (String.Compare(args[i], "-" + name, true) == 0)
                    return i;
            }
            return -1;
        }

        public static bool CheckCmdLineFlag(string[] args, string name)
        {
            return FindArgument(args, name) >= 0;
        }

        public static bool GetCmdLineArgumentString(string[] args, string name, out string value)
        {
            int i = FindArgument(args, name);
            // A switch as the last token gives null; the next token is taken as the value even if
            // it is itself a switch, so "-o -i" reads "-i" for o.
            value = (i >= 0 && i + 1 < args.Length) ? args[i + 1] : null;
            return value != null;
        }

        public static int GetCmdLineArgumentInt(string[] args, string name, int defaultValue)
        {
            string value;
            int result;
            // An absent switch, a missing value or text int.TryParse rejects, such as "abc" or
            // "3000000000", returns the default.
            if (GetCmdLineArgumentString(args, name, out value) && int.TryParse(value, out result))
                return result;
            return defaultValue;
        }

        public static int GetCmdLineArgumentInt(string[] args, string name)
        {
            // With default 0, callers cannot tell an absent switch from an explicit "0".
            return GetCmdLineArgumentInt(args, name, 0);
        }
    }
}
