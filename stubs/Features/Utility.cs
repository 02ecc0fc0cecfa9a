// Stand-in for the PE-parsing library's helpers (namespace Features): names for header values and
// the RVA-to-file-offset mapping. Only the members PeFeatureExtractor calls are here.
using System.Collections.Generic;
using System.Linq;
using Features.Structures;

namespace Features
{
    public static class Utility
    {
        public static string ResolveTargetMachine(ushort machine)
        {
            switch (machine)
            {
                case 0x014C: return "I386";
                case 0x0200: return "IA64";
                case 0x8664: return "AMD64";
                case 0x01C0: return "ARM";
                case 0x01C4: return "ARMNT";
                case 0xAA64: return "ARM64";
                default: return "unknown";
            }
        }

        /// <summary>
        /// One flag per position, as "True" or "False", in this order: relocs stripped, executable
        /// image, line numbers stripped, local symbols stripped, bytes reversed low, 32-bit
        /// machine, debug stripped, net run from swap, system, DLL, uniprocessor only, removable
        /// run from swap, bytes reversed high, aggressive working-set trim.
        /// </summary>
        public static FileCharacteristics ResolveFileCharacteristics(ushort characteristics) => new FileCharacteristics(characteristics);

        public sealed class FileCharacteristics
        {
            private static readonly ushort[] Order = { 0x0001, 0x0002, 0x0004, 0x0008, 0x0080, 0x0100, 0x0200, 0x0800, 0x1000, 0x2000, 0x4000, 0x0400, 0x8000, 0x0010 };
            private readonly ushort value;

            internal FileCharacteristics(ushort value) => this.value = value;

            public override string ToString() => string.Join(",", Order.Select(flag => ((value & flag) != 0).ToString()));
        }

        public static string ResolveResourceId(uint id)
        {
            switch (id)
            {
                case 1: return "Cursor";
                case 2: return "Bitmap";
                case 3: return "Icon";
                case 4: return "Menu";
                case 5: return "Dialog";
                case 6: return "String";
                case 7: return "FontDirectory";
                case 8: return "Font";
                case 9: return "Accelerator";
                case 10: return "RCData";
                case 11: return "MessageTable";
                case 12: return "GroupCursor";
                case 14: return "GroupIcon";
                case 16: return "Version";
                case 17: return "DlgInclude";
                case 19: return "PlugAndPlay";
                case 20: return "VXD";
                case 21: return "AnimatedCursor";
                case 22: return "AnimatedIcon";
                case 23: return "HTML";
                case 24: return "Manifest";
                default: return "unknown";
            }
        }

        /// <summary>Null when no section's raw data holds the address.</summary>
        public static uint? SafeRVAtoFileMapping(uint rva, IEnumerable<IMAGE_SECTION_HEADER> sections)
        {
            foreach (IMAGE_SECTION_HEADER section in sections ?? Enumerable.Empty<IMAGE_SECTION_HEADER>())
            {
                uint size = System.Math.Max(section.VirtualSize, section.SizeOfRawData);
                if (rva >= section.VirtualAddress && rva - section.VirtualAddress < size)
                {
                    return rva - section.VirtualAddress + section.PointerToRawData;
                }
            }
            return null;
        }
    }
}
