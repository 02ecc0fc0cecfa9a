// Stand-in for the PE-parsing library that PeFeatureExtractor and Scanner use (namespace
// Features.Structures): the header and directory records, each read from the file's bytes.
// Only the members those callers read are here.
namespace Features.Structures
{
    public class IMAGE_DOS_HEADER
    {
        public ushort e_magic, e_cblp, e_cp, e_crlc, e_cparhdr, e_minalloc, e_maxalloc, e_ss, e_sp, e_csum, e_ip, e_cs, e_lfarlc, e_ovno, e_oemid, e_oeminfo;
        public uint e_lfanew;

        internal IMAGE_DOS_HEADER(byte[] b)
        {
            ushort W(int o) => Reader.U16(b, o);
            e_magic = W(0); e_cblp = W(2); e_cp = W(4); e_crlc = W(6); e_cparhdr = W(8); e_minalloc = W(10); e_maxalloc = W(12);
            e_ss = W(14); e_sp = W(16); e_csum = W(18); e_ip = W(20); e_cs = W(22); e_lfarlc = W(24); e_ovno = W(26);
            e_oemid = W(36); e_oeminfo = W(38);
            e_lfanew = Reader.U32(b, 60);
        }
    }

    public class IMAGE_FILE_HEADER
    {
        public ushort Machine, NumberOfSections, SizeOfOptionalHeader, Characteristics;
        public uint TimeDateStamp, PointerToSymbolTable, NumberOfSymbols;

        internal IMAGE_FILE_HEADER(byte[] b, int o)
        {
            Machine = Reader.U16(b, o); NumberOfSections = Reader.U16(b, o + 2); TimeDateStamp = Reader.U32(b, o + 4);
            PointerToSymbolTable = Reader.U32(b, o + 8); NumberOfSymbols = Reader.U32(b, o + 12);
            SizeOfOptionalHeader = Reader.U16(b, o + 16); Characteristics = Reader.U16(b, o + 18);
        }
    }

    public class IMAGE_DATA_DIRECTORY
    {
        public uint VirtualAddress, Size;

        internal IMAGE_DATA_DIRECTORY(byte[] b, int o)
        {
            VirtualAddress = Reader.U32(b, o); Size = Reader.U32(b, o + 4);
        }
    }

    public class IMAGE_OPTIONAL_HEADER
    {
        public ushort Magic, MajorOperatingSystemVersion, MinorOperatingSystemVersion, MajorImageVersion, MinorImageVersion, Subsystem, DllCharacteristics;
        public byte MajorLinkerVersion, MinorLinkerVersion;
        public uint SizeOfInitializedData, SizeOfUninitializedData, AddressOfEntryPoint, BaseOfData, SizeOfImage, SizeOfHeaders, CheckSum, NumberOfRvaAndSizes;
        public ulong ImageBase, SizeOfStackReserve, SizeOfStackCommit;
        public IMAGE_DATA_DIRECTORY[] DataDirectory;

        /// <summary>PE32 (0x10B) and PE32+ (0x20B) differ in the width of ImageBase and the stack sizes, and PE32+ has no BaseOfData.</summary>
        internal IMAGE_OPTIONAL_HEADER(byte[] b, int o)
        {
            Magic = Reader.U16(b, o);
            bool wide = Magic == 0x20B;
            MajorLinkerVersion = Reader.U8(b, o + 2); MinorLinkerVersion = Reader.U8(b, o + 3);
            SizeOfInitializedData = Reader.U32(b, o + 8); SizeOfUninitializedData = Reader.U32(b, o + 12);
            AddressOfEntryPoint = Reader.U32(b, o + 16);
            BaseOfData = wide ? 0 : Reader.U32(b, o + 24);
            ImageBase = wide ? Reader.U64(b, o + 24) : Reader.U32(b, o + 28);
            MajorOperatingSystemVersion = Reader.U16(b, o + 40); MinorOperatingSystemVersion = Reader.U16(b, o + 42);
            MajorImageVersion = Reader.U16(b, o + 44); MinorImageVersion = Reader.U16(b, o + 46);
            SizeOfImage = Reader.U32(b, o + 56); SizeOfHeaders = Reader.U32(b, o + 60); CheckSum = Reader.U32(b, o + 64);
            Subsystem = Reader.U16(b, o + 68); DllCharacteristics = Reader.U16(b, o + 70);
            SizeOfStackReserve = wide ? Reader.U64(b, o + 72) : Reader.U32(b, o + 72);
            SizeOfStackCommit = wide ? Reader.U64(b, o + 80) : Reader.U32(b, o + 76);
            NumberOfRvaAndSizes = Reader.U32(b, o + (wide ? 108 : 92));
            int dirs = o + (wide ? 112 : 96);
            // Sixteen entries are always laid out, so the named accessors below never index past the array.
            DataDirectory = new IMAGE_DATA_DIRECTORY[16];
            for (int i = 0; i < 16; i++)
            {
                DataDirectory[i] = i < NumberOfRvaAndSizes ? new IMAGE_DATA_DIRECTORY(b, dirs + i * 8) : new IMAGE_DATA_DIRECTORY(new byte[8], 0);
            }
        }

        public IMAGE_DATA_DIRECTORY ExportTable => DataDirectory[0];
        public IMAGE_DATA_DIRECTORY ImportTable => DataDirectory[1];
        public IMAGE_DATA_DIRECTORY ResourceTable => DataDirectory[2];
        public IMAGE_DATA_DIRECTORY ExceptionTable => DataDirectory[3];
        public IMAGE_DATA_DIRECTORY CertificateTable => DataDirectory[4];
        public IMAGE_DATA_DIRECTORY BaseRelocationTable => DataDirectory[5];
        public IMAGE_DATA_DIRECTORY Debug => DataDirectory[6];
        public IMAGE_DATA_DIRECTORY TLSTable => DataDirectory[9];
        public IMAGE_DATA_DIRECTORY LoadConfigTable => DataDirectory[10];
        public IMAGE_DATA_DIRECTORY BoundImport => DataDirectory[11];
        public IMAGE_DATA_DIRECTORY IAT => DataDirectory[12];
        public IMAGE_DATA_DIRECTORY DelayImportDescriptor => DataDirectory[13];
        public IMAGE_DATA_DIRECTORY CLRRuntimeHeader => DataDirectory[14];
        public IMAGE_DATA_DIRECTORY Reserved => DataDirectory[15];
    }

    public class IMAGE_NT_HEADERS
    {
        public uint Signature;
        public IMAGE_FILE_HEADER FileHeader;
        public IMAGE_OPTIONAL_HEADER OptionalHeader;

        internal IMAGE_NT_HEADERS(byte[] b, int o)
        {
            Signature = Reader.U32(b, o);
            FileHeader = new IMAGE_FILE_HEADER(b, o + 4);
            OptionalHeader = new IMAGE_OPTIONAL_HEADER(b, o + 24);
        }
    }

    public class IMAGE_SECTION_HEADER
    {
        public string Name;
        public uint VirtualSize, VirtualAddress, SizeOfRawData, PointerToRawData, Characteristics;

        /// <summary>The same header field as VirtualSize; object files use it as the physical address.</summary>
        public uint PhysicalAddress => VirtualSize;

        internal IMAGE_SECTION_HEADER(byte[] b, int o)
        {
            Name = System.Text.Encoding.ASCII.GetString(b, o, 8).TrimEnd('\0');
            VirtualSize = Reader.U32(b, o + 8); VirtualAddress = Reader.U32(b, o + 12); SizeOfRawData = Reader.U32(b, o + 16);
            PointerToRawData = Reader.U32(b, o + 20); Characteristics = Reader.U32(b, o + 36);
        }
    }

    public class IMAGE_DEBUG_DIRECTORY
    {
        public uint TimeDateStamp, Type, SizeOfData, AddressOfRawData, PointerToRawData;

        internal IMAGE_DEBUG_DIRECTORY(byte[] b, int o)
        {
            TimeDateStamp = Reader.U32(b, o + 4); Type = Reader.U32(b, o + 12); SizeOfData = Reader.U32(b, o + 16);
            AddressOfRawData = Reader.U32(b, o + 20); PointerToRawData = Reader.U32(b, o + 24);
        }
    }

    public class IMAGE_DELAY_IMPORT_DESCRIPTOR
    {
        public uint grAttr, szName, phmod, pIAT, pINT, pBoundIAT;

        internal IMAGE_DELAY_IMPORT_DESCRIPTOR(byte[] b, int o)
        {
            grAttr = Reader.U32(b, o); szName = Reader.U32(b, o + 4); phmod = Reader.U32(b, o + 8);
            pIAT = Reader.U32(b, o + 12); pINT = Reader.U32(b, o + 16); pBoundIAT = Reader.U32(b, o + 20);
        }
    }

    public class IMAGE_TLS_DIRECTORY
    {
        public ulong StartAddressOfRawData, EndAddressOfRawData, AddressOfIndex, AddressOfCallBacks;

        internal IMAGE_TLS_DIRECTORY(byte[] b, int o, bool wide)
        {
            int w = wide ? 8 : 4;
            StartAddressOfRawData = Reader.Ptr(b, o, wide); EndAddressOfRawData = Reader.Ptr(b, o + w, wide);
            AddressOfIndex = Reader.Ptr(b, o + 2 * w, wide); AddressOfCallBacks = Reader.Ptr(b, o + 3 * w, wide);
        }
    }

    public class IMAGE_LOAD_CONFIG_DIRECTORY
    {
        public uint Size, GuardFlags;
        public ulong SecurityCookie, SEHandlerTable, SEHandlerCount, GuardCFCheckFunctionPointer, Reserved2, GuardCFFunctionTable, GuardCFFunctionCount;

        /// <summary>Fields past the structure's own Size were added by later linkers and read as 0.</summary>
        internal IMAGE_LOAD_CONFIG_DIRECTORY(byte[] b, int o, bool wide)
        {
            Size = Reader.U32(b, o);
            int w = wide ? 8 : 4;
            int cookie = wide ? 88 : 60;
            ulong P(int field) => field + w <= Size ? Reader.Ptr(b, o + field, wide) : 0;
            SecurityCookie = P(cookie); SEHandlerTable = P(cookie + w); SEHandlerCount = P(cookie + 2 * w);
            GuardCFCheckFunctionPointer = P(cookie + 3 * w); Reserved2 = P(cookie + 4 * w);
            GuardCFFunctionTable = P(cookie + 5 * w); GuardCFFunctionCount = P(cookie + 6 * w);
            int flags = cookie + 7 * w;
            GuardFlags = flags + 4 <= Size ? Reader.U32(b, o + flags) : 0;
        }
    }

    public class IMAGE_RESOURCE_DATA_ENTRY
    {
        public uint OffsetToData, Size1, CodePage;

        internal IMAGE_RESOURCE_DATA_ENTRY(byte[] b, int o)
        {
            OffsetToData = Reader.U32(b, o); Size1 = Reader.U32(b, o + 4); CodePage = Reader.U32(b, o + 8);
        }
    }

    public class IMAGE_RESOURCE_DIRECTORY_ENTRY
    {
        public uint ID;
        public string Name;
        public bool IsIdEntry, IsNamedEntry;
        public IMAGE_RESOURCE_DIRECTORY ResourceDirectory;
        public IMAGE_RESOURCE_DATA_ENTRY ResourceDataEntry;
    }

    public class IMAGE_RESOURCE_DIRECTORY
    {
        public ushort NumberOfNamedEntries, NumberOfIdEntries;
        public IMAGE_RESOURCE_DIRECTORY_ENTRY[] DirectoryEntries;

        /// <summary>
        /// Offsets in the tree count from the root of the resource section. The depth limit stops a
        /// malformed file whose entries point back at a parent from recursing without end.
        /// </summary>
        internal IMAGE_RESOURCE_DIRECTORY(byte[] b, int root, int o, int depth)
        {
            NumberOfNamedEntries = Reader.U16(b, o + 12); NumberOfIdEntries = Reader.U16(b, o + 14);
            int count = NumberOfNamedEntries + NumberOfIdEntries;
            var entries = new System.Collections.Generic.List<IMAGE_RESOURCE_DIRECTORY_ENTRY>();
            for (int i = 0; i < count && o + 16 + i * 8 + 8 <= b.Length; i++)
            {
                int e = o + 16 + i * 8;
                uint name = Reader.U32(b, e), target = Reader.U32(b, e + 4);
                var entry = new IMAGE_RESOURCE_DIRECTORY_ENTRY { IsNamedEntry = (name & 0x80000000) != 0 };
                entry.IsIdEntry = !entry.IsNamedEntry;
                if (entry.IsIdEntry)
                {
                    entry.ID = name;
                }
                else
                {
                    int at = root + (int)(name & 0x7FFFFFFF);
                    entry.Name = System.Text.Encoding.Unicode.GetString(b, at + 2, Reader.U16(b, at) * 2);
                }
                int child = root + (int)(target & 0x7FFFFFFF);
                if ((target & 0x80000000) != 0)
                {
                    if (depth < 8) entry.ResourceDirectory = new IMAGE_RESOURCE_DIRECTORY(b, root, child, depth + 1);
                }
                else
                {
                    entry.ResourceDataEntry = new IMAGE_RESOURCE_DATA_ENTRY(b, child);
                }
                entries.Add(entry);
            }
            DirectoryEntries = entries.ToArray();
        }
    }

    /// <summary>Little-endian reads that throw on a read past the buffer, as the callers expect of a malformed file.</summary>
    internal static class Reader
    {
        internal static byte U8(byte[] b, int o) => b[o];
        internal static ushort U16(byte[] b, int o) => System.BitConverter.ToUInt16(b, o);
        internal static uint U32(byte[] b, int o) => System.BitConverter.ToUInt32(b, o);
        internal static ulong U64(byte[] b, int o) => System.BitConverter.ToUInt64(b, o);
        internal static ulong Ptr(byte[] b, int o, bool wide) => wide ? U64(b, o) : U32(b, o);
    }
}
