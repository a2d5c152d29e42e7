/*
 * Turns the JPEG 2000 enum values declared in J2kInfo.cs into display text. The argument's enum
 * type chooses among four static Convert overloads.
 */
namespace Zenrerio.SDK.Common
{
    public class EnumToStringJ2kDecoder
    {
        public static string Convert(fastJ2kCapabilities_t value)
        {
            switch (value)
            {
                case fastJ2kCapabilities_t.FAST_J2K_CAPABILITY_NONE: return "Part 1 (no restrictions)";
                case fastJ2kCapabilities_t.FAST_J2K_CAPABILITY_PROFILE0: return "Profile 0";
                case fastJ2kCapabilities_t.FAST_J2K_CAPABILITY_PROFILE1: return "Profile 1";
                case fastJ2kCapabilities_t.FAST_J2K_CAPABILITY_CINEMA_2K: return "Digital Cinema 2K";
                case fastJ2kCapabilities_t.FAST_J2K_CAPABILITY_CINEMA_4K: return "Digital Cinema 4K";
                case fastJ2kCapabilities_t.FAST_J2K_CAPABILITY_PART2: return "Part 2 extensions";
                // Only exact values match the cases, so a capability of 0x8001 prints "Unknown
                // (0x8001)", and 5 prints "Unknown (0x0005)" because the format pads to four hex
                // digits.
                default: return string.Format("Unknown (0x{0:X4})", (int)value);
            }
        }

        public static string Convert(fastJ2kDwtType_t value)
        {
            switch (value)
            {
                case fastJ2kDwtType_t.FAST_J2K_DWT_97_IRREVERSIBLE: return "9/7 irreversible";
                case fastJ2kDwtType_t.FAST_J2K_DWT_53_REVERSIBLE: return "5/3 reversible";
                // Unlike the capability overload, the other overloads drop the numeric value for
                // unknown input.
                default: return "Unknown";
            }
        }

        public static string Convert(fastJ2kMctType_t value)
        {
            switch (value)
            {
                case fastJ2kMctType_t.FAST_J2K_MCT_NONE: return "None";
                case fastJ2kMctType_t.FAST_J2K_MCT_REVERSIBLE: return "Reversible (RCT)";
                case fastJ2kMctType_t.FAST_J2K_MCT_IRREVERSIBLE: return "Irreversible (ICT)";
                default: return "Unknown";
            }
        }

        public static string Convert(fastJ2kProgressionType_t value)
        {
            switch (value)
            {
                // The four letters give the JPEG 2000 progression order from the outermost loop:
                // Layer, Resolution, Component, Position.
                case fastJ2kProgressionType_t.FAST_J2K_PROGRESSION_LRCP: return "LRCP";
                case fastJ2kProgressionType_t.FAST_J2K_PROGRESSION_RLCP: return "RLCP";
                case fastJ2kProgressionType_t.FAST_J2K_PROGRESSION_RPCL: return "RPCL";
                case fastJ2kProgressionType_t.FAST_J2K_PROGRESSION_PCRL: return "PCRL";
                case fastJ2kProgressionType_t.FAST_J2K_PROGRESSION_CPRL: return "CPRL";
                default: return "Unknown";
            }
        }
    }
}
