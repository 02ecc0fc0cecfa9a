// Stand-in for the PE-parsing library that PeFeatureExtractor and Scanner use (namespace
// Features): reads a file's bytes and parses its headers, sections and data directories from
// them. Only the members those callers use are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Features.Structures;

namespace Features
{
    public class ImportFunction
    {
        public string Name { get; }
        public string DLL { get; }
        public ushort Hint { get; }

        public ImportFunction(string name, string dll, ushort hint)
        {
            Name = name; DLL = dll; Hint = hint;
        }
    }

    public class ExportFunction
    {
        public string Name { get; }
        public uint Address { get; }
        public ushort Ordinal { get; }

        public ExportFunction(string name, uint address, ushort ordinal)
        {
            Name = name; Address = address; Ordinal = ordinal;
        }
    }

    public class PeFile : IDisposable
    {
        public byte[] Buff { get; private set; }
        public IMAGE_DOS_HEADER ImageDosHeader { get; }
        public IMAGE_NT_HEADERS ImageNtHeaders { get; }
        public IMAGE_SECTION_HEADER[] ImageSectionHeaders { get; }

        private readonly Lazy<List<ImportFunction>> imports;
        private readonly Lazy<List<ExportFunction>> exports;

        /// <summary>Throws on a file that is not a PE image or whose headers run past its end.</summary>
        public PeFile(string path) : this(File.ReadAllBytes(path)) { }

        public PeFile(byte[] buff)
        {
            Buff = buff ?? throw new ArgumentNullException(nameof(buff));
            if (!IsPE(buff)) throw new BadImageFormatException("Not a PE file.");
            ImageDosHeader = new IMAGE_DOS_HEADER(buff);
            int nt = (int)ImageDosHeader.e_lfanew;
            ImageNtHeaders = new IMAGE_NT_HEADERS(buff, nt);
            int first = nt + 24 + ImageNtHeaders.FileHeader.SizeOfOptionalHeader;
            ImageSectionHeaders = Enumerable.Range(0, ImageNtHeaders.FileHeader.NumberOfSections)
                .Select(i => new IMAGE_SECTION_HEADER(buff, first + i * 40)).ToArray();
            imports = new Lazy<List<ImportFunction>>(ReadImports);
            exports = new Lazy<List<ExportFunction>>(ReadExports);
        }

        public static bool IsPEFile(string path)
        {
            try
            {
                using var stream = File.OpenRead(path);
                byte[] head = new byte[Math.Min(stream.Length, 4096)];
                int read = stream.Read(head, 0, head.Length);
                if (read < 64) return false;
                uint nt = BitConverter.ToUInt32(head, 60);
                if (nt + 4 > stream.Length) return false;
                stream.Position = nt;
                byte[] sig = new byte[4];
                return head[0] == 'M' && head[1] == 'Z' && stream.Read(sig, 0, 4) == 4 && BitConverter.ToUInt32(sig, 0) == 0x00004550;
            }
            catch
            {
                return false;
            }
        }

        private static bool IsPE(byte[] b) =>
            b.Length >= 64 && b[0] == 'M' && b[1] == 'Z' && BitConverter.ToUInt32(b, 60) is uint nt && nt + 24 <= b.Length && BitConverter.ToUInt32(b, (int)nt) == 0x00004550;

        public bool Is32Bit => ImageNtHeaders.OptionalHeader.Magic == 0x10B;
        public bool Is64Bit => ImageNtHeaders.OptionalHeader.Magic == 0x20B;

        private IMAGE_OPTIONAL_HEADER Optional => ImageNtHeaders.OptionalHeader;

        private bool HasDirectory(IMAGE_DATA_DIRECTORY dir) => dir.VirtualAddress != 0 && dir.Size != 0 && Offset(dir.VirtualAddress) != null;

        public bool HasValidImportDir => HasDirectory(Optional.ImportTable);
        public bool HasValidExportDir => HasDirectory(Optional.ExportTable);
        public bool HasValidResourceDir => HasDirectory(Optional.ResourceTable);

        /// <summary>The certificate table's address is a file offset, not an RVA.</summary>
        public bool HasValidSecurityDir => Optional.CertificateTable.VirtualAddress != 0 && Optional.CertificateTable.Size != 0
            && Optional.CertificateTable.VirtualAddress + (ulong)Optional.CertificateTable.Size <= (ulong)Buff.Length;

        /// <summary>Maps an RVA to a file offset, or null when no section (nor the headers) holds it.</summary>
        private int? Offset(uint rva)
        {
            uint? mapped = Utility.SafeRVAtoFileMapping(rva, ImageSectionHeaders);
            if (mapped == null && rva < Optional.SizeOfHeaders) mapped = rva;
            return mapped != null && mapped.Value < Buff.Length ? (int)mapped.Value : (int?)null;
        }

        private T ReadDirectory<T>(IMAGE_DATA_DIRECTORY dir, Func<int, T> read) where T : class
        {
            if (!HasDirectory(dir)) return null;
            try
            {
                return read(Offset(dir.VirtualAddress).Value);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public IMAGE_DEBUG_DIRECTORY ImageDebugDirectory => ReadDirectory(Optional.Debug, o => new IMAGE_DEBUG_DIRECTORY(Buff, o));
        public IMAGE_DELAY_IMPORT_DESCRIPTOR ImageDelayImportDescriptor => ReadDirectory(Optional.DelayImportDescriptor, o => new IMAGE_DELAY_IMPORT_DESCRIPTOR(Buff, o));
        public IMAGE_TLS_DIRECTORY ImageTlsDirectory => ReadDirectory(Optional.TLSTable, o => new IMAGE_TLS_DIRECTORY(Buff, o, Is64Bit));
        public IMAGE_LOAD_CONFIG_DIRECTORY ImageLoadConfigDirectory => ReadDirectory(Optional.LoadConfigTable, o => new IMAGE_LOAD_CONFIG_DIRECTORY(Buff, o, Is64Bit));
        public IMAGE_RESOURCE_DIRECTORY ImageResourceDirectory => ReadDirectory(Optional.ResourceTable, o => new IMAGE_RESOURCE_DIRECTORY(Buff, o, o, 0));

        public List<ImportFunction> ImportedFunctions => imports.Value;
        public List<ExportFunction> ExportedFunctions => exports.Value;

        private string ReadAscii(int offset)
        {
            int end = offset;
            while (end < Buff.Length && Buff[end] != 0) end++;
            return Encoding.ASCII.GetString(Buff, offset, end - offset);
        }

        /// <summary>
        /// Walks the import descriptors (20 bytes each, ended by a zero entry) and each module's
        /// lookup table; an entry with the top bit set imports by ordinal and has no name.
        /// </summary>
        private List<ImportFunction> ReadImports()
        {
            if (!HasValidImportDir) return null;
            var list = new List<ImportFunction>();
            int width = Is64Bit ? 8 : 4;
            ulong ordinalFlag = Is64Bit ? 0x8000000000000000UL : 0x80000000UL;
            for (int d = Offset(Optional.ImportTable.VirtualAddress).Value; d + 20 <= Buff.Length; d += 20)
            {
                uint lookup = BitConverter.ToUInt32(Buff, d), nameRva = BitConverter.ToUInt32(Buff, d + 12), iat = BitConverter.ToUInt32(Buff, d + 16);
                if (nameRva == 0 && iat == 0) break;
                int? nameAt = Offset(nameRva);
                int? thunks = Offset(lookup != 0 ? lookup : iat);
                if (nameAt == null || thunks == null) continue;
                string dll = ReadAscii(nameAt.Value);
                for (int t = thunks.Value; t + width <= Buff.Length; t += width)
                {
                    ulong thunk = Is64Bit ? BitConverter.ToUInt64(Buff, t) : BitConverter.ToUInt32(Buff, t);
                    if (thunk == 0) break;
                    if ((thunk & ordinalFlag) != 0)
                    {
                        list.Add(new ImportFunction(null, dll, (ushort)(thunk & 0xFFFF)));
                        continue;
                    }
                    int? hintAt = Offset((uint)(thunk & 0x7FFFFFFF));
                    if (hintAt == null || hintAt.Value + 2 > Buff.Length) break;
                    list.Add(new ImportFunction(ReadAscii(hintAt.Value + 2), dll, BitConverter.ToUInt16(Buff, hintAt.Value)));
                }
            }
            return list;
        }

        private List<ExportFunction> ReadExports()
        {
            if (!HasValidExportDir) return null;
            int dir = Offset(Optional.ExportTable.VirtualAddress).Value;
            uint ordinalBase = BitConverter.ToUInt32(Buff, dir + 16);
            uint functionCount = BitConverter.ToUInt32(Buff, dir + 20), nameCount = BitConverter.ToUInt32(Buff, dir + 24);
            int? functions = Offset(BitConverter.ToUInt32(Buff, dir + 28));
            int? names = Offset(BitConverter.ToUInt32(Buff, dir + 32));
            int? ordinals = Offset(BitConverter.ToUInt32(Buff, dir + 36));
            var list = new List<ExportFunction>();
            if (functions == null) return list;
            var named = new Dictionary<int, string>();
            for (int i = 0; names != null && ordinals != null && i < nameCount; i++)
            {
                int? at = Offset(BitConverter.ToUInt32(Buff, names.Value + i * 4));
                if (at != null) named[BitConverter.ToUInt16(Buff, ordinals.Value + i * 2)] = ReadAscii(at.Value);
            }
            for (int i = 0; i < functionCount && functions.Value + i * 4 + 4 <= Buff.Length; i++)
            {
                uint address = BitConverter.ToUInt32(Buff, functions.Value + i * 4);
                if (address == 0) continue;
                named.TryGetValue(i, out string name);
                list.Add(new ExportFunction(name, address, (ushort)(ordinalBase + i)));
            }
            return list;
        }

        /// <summary>
        /// MD5 over the lower-cased "module.function" list in import order, joined by commas; the
        /// module's .dll, .ocx or .sys extension is dropped and an import by ordinal is written as
        /// "ord" and its number.
        /// </summary>
        public string ImpHash
        {
            get
            {
                if (ImportedFunctions == null || ImportedFunctions.Count == 0) return null;
                var parts = ImportedFunctions.Select(f =>
                {
                    string dll = f.DLL.ToLowerInvariant();
                    foreach (string ext in new[] { ".dll", ".ocx", ".sys" })
                    {
                        if (dll.EndsWith(ext)) { dll = dll.Substring(0, dll.Length - ext.Length); break; }
                    }
                    return dll + "." + (f.Name ?? "ord" + f.Hint).ToLowerInvariant();
                });
                using var md5 = MD5.Create();
                byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes(string.Join(",", parts)));
                return string.Concat(hash.Select(x => x.ToString("x2")));
            }
        }

        public void Dispose()
        {
            Buff = null;
        }
    }
}
