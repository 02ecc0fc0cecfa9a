/*
 * Reads a Portable Executable file through the Features library and turns its headers, sections,
 * data directories, imports, exports, resources and version info into a list of labelled report
 * lines. The constructor stores its arguments and runs Analyze, which copies values from the
 * parsed PeFile into many private fields and then calls BuildRecords to format a chosen subset of
 * them into the static records list that GetReport hands out. Helpers compute byte entropy over
 * file ranges, pick strings that differ by edit distance, inspect one resource type's data and map
 * subsystem codes to names. PeStructErrors counts parse problems met along the way, and a
 * structure that could not be read leaves MaxValue markers in its fields. Dispose releases the
 * wait handle and the PeFile reference and empties the instance lists, but leaves the static
 * report in place.
 */
using App.Text;
using Features;
using Features.Structures;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace App.Alerts
{
    /// <summary>
    /// Each instance analyses one file, once, during construction. Analyze is private and only the
    /// constructor calls it, so a new instance is needed for each file.
    /// </summary>
    internal class PeFeatureExtractor : IDisposable
    {
        /// <summary>
        /// Used to open the PeFile, to read FileVersionInfo, and in BuildRecords for the extension,
        /// the path line and the CLR reference scan.
        /// </summary>
        private string filePath;
        /// <summary>
        /// Receives the _name argument unchanged and is written to the report after its label;
        /// nothing here computes it.
        /// </summary>
        private string md5;
        /// <summary>
        /// The caller's figure, not measured from the file. Analyze stops before parsing when it is
        /// 0 or less, and BuildRecords prints it twice.
        /// </summary>
        private long size;

        private int returnPaths = 1;
        /// <summary>
        /// returnStrings decides the strings block: 0 skips extraction and the block, 1 allows up
        /// to 100 strings, 2 up to 500, and any other positive value prints the block's heading
        /// with no strings.
        /// </summary>
        private int returnStrings = 1;
        private int returnDetections = 1;

        /// <summary>
        /// Returns the static list itself, not a copy. Because records is static, this is the
        /// report of the most recent analysis on any instance, empty when that analysis failed.
        /// </summary>
        internal List<string> GetReport()
        {
            return records;
        }

        /// <summary>
        /// Is32Bit and Is64Bit come from the PeFile bitness flags; the next eight are set from
        /// DllCharacteristics mask bits in SetDllCharacteristics.
        /// </summary>
        private bool Is32Bit;
        private bool Is64Bit;
        private bool HasDynamicBase;
        private bool ForceIntegrity;
        private bool NXBit;
        private bool AppContainer;
        private bool SEH;
        private bool NoBind;
        private bool IsDriver;
        private bool OnlyAddressesBelow2GB;
        private bool ImportTableExists;
        private bool ExportTableExists;
        private bool ResourcesExists;
        private bool SecurityExists;
        /// <summary>
        /// Incremented when an entropy range is empty or out of bounds, a checked sum overflows, or
        /// a directory read throws. It is not written to the report.
        /// </summary>
        private int PeStructErrors;

        /// <summary>
        /// Copies of the DOS header fields; they stay 0 if Analyze throws before reaching them.
        /// </summary>
        private ushort S_DOS_e_cblp;
        private ushort S_DOS_e_cp;
        private ushort S_DOS_e_crlc;
        private ushort S_DOS_e_cparhdr;
        private ushort S_DOS_e_minalloc;
        private ushort S_DOS_e_maxalloc;
        private ushort S_DOS_e_ss;
        private ushort S_DOS_e_sp;
        private ushort S_DOS_e_csum;
        private ushort S_DOS_e_ip;
        private ushort S_DOS_e_cs;
        private ushort S_DOS_e_lfarlc;
        private ushort S_DOS_e_ovno;
        private ushort S_DOS_e_oemid;
        private ushort S_DOS_e_oeminfo;
        private uint S_DOS_e_lfanew_SignatureOffset;

        /// <summary>
        /// Starts as a StringDecoder default and is replaced by the resolved machine name once the
        /// file header is read.
        /// </summary>
        private string Machine = StringDecoder.GetString1057();
        private ushort S_Header_NumberOfSections;
        private uint S_Header_TimeDateStamp;
        private uint S_Header_PointerToSymbolTable;
        private uint S_Header_NumberOfSymbols;
        private ushort S_Header_SizeOfOptionalHeader;
        private ushort S_Header_Characteristics;

        /// <summary>
        /// One flag per position of the comma list built from the file header Characteristics;
        /// positions 11 and 13 of that list have no field.
        /// </summary>
        private bool Characteristics_IMAGE_FILE_RELOCS_STRIPPED;
        private bool Characteristics_IMAGE_FILE_EXECUTABLE_IMAGE;
        private bool Characteristics_IMAGE_FILE_LINE_NUMS_STRIPPED;
        private bool Characteristics_IMAGE_FILE_LOCAL_SYMS_STRIPPED;
        private bool Characteristics_IMAGE_FILE_BYTES_REVERSED_LO;
        private bool Characteristics_IMAGE_FILE_32BIT_MACHINE;
        private bool Characteristics_IMAGE_FILE_DEBUG_STRIPPED;
        private bool Characteristics_IMAGE_FILE_NET_RUN_FROM_SWAP;
        private bool Characteristics_IMAGE_FILE_SYSTEM;
        private bool Characteristics_IMAGE_FILE_DLL;
        private bool Characteristics_IMAGE_FILE_UP_SYSTEM_ONLY;
        private bool Characteristics_IMAGE_FILE_BYTES_REVERSED_HI;
        private bool Characteristics_IMAGE_FILE_DEBUG_DID_FIXUP;

        /// <summary>
        /// Taken from the single entry PeFile.ImageDebugDirectory exposes. They stay 0 when it is
        /// null and all become uint.MaxValue when reading it throws, so 0 means absent and MaxValue
        /// means a failed read.
        /// </summary>
        private uint DebugDirectoryEntry0_TimeDateStamp;
        private uint DebugDirectoryEntry0_Type;
        private uint DebugDirectoryEntry0_SizeOfData;
        private uint DebugDirectoryEntry0_AddressOfRawData;
        private uint DebugDirectoryEntry0_PointerToRawData;

        /// <summary>
        /// Only the first eleven section headers are kept. Sections past the eleventh are ignored,
        /// and an image with fewer leaves the unused slots at 0. Entropy is in bits per byte,
        /// rounded to two decimals.
        /// </summary>
        private uint Sec1_VirtualSize, Sec1_VirtualAddress, Sec1_SizeOfRawData, Sec1_PhysicalAddress, Sec1_Characteristics;
        private float Sec1_Entropy;
        private uint Sec2_VirtualSize, Sec2_VirtualAddress, Sec2_SizeOfRawData, Sec2_PhysicalAddress, Sec2_Characteristics;
        private float Sec2_Entropy;
        private uint Sec3_VirtualSize, Sec3_VirtualAddress, Sec3_SizeOfRawData, Sec3_PhysicalAddress, Sec3_Characteristics;
        private float Sec3_Entropy;
        private uint Sec4_VirtualSize, Sec4_VirtualAddress, Sec4_SizeOfRawData, Sec4_PhysicalAddress, Sec4_Characteristics;
        private float Sec4_Entropy;
        private uint Sec5_VirtualSize, Sec5_VirtualAddress, Sec5_SizeOfRawData, Sec5_PhysicalAddress, Sec5_Characteristics;
        private float Sec5_Entropy;
        private uint Sec6_VirtualSize, Sec6_VirtualAddress, Sec6_SizeOfRawData, Sec6_PhysicalAddress, Sec6_Characteristics;
        private float Sec6_Entropy;
        private uint Sec7_VirtualSize, Sec7_VirtualAddress, Sec7_SizeOfRawData, Sec7_PhysicalAddress, Sec7_Characteristics;
        private float Sec7_Entropy;
        private uint Sec8_VirtualSize, Sec8_VirtualAddress, Sec8_SizeOfRawData, Sec8_PhysicalAddress, Sec8_Characteristics;
        private float Sec8_Entropy;
        private uint Sec9_VirtualSize, Sec9_VirtualAddress, Sec9_SizeOfRawData, Sec9_PhysicalAddress, Sec9_Characteristics;
        private float Sec9_Entropy;
        private uint Sec10_VirtualSize, Sec10_VirtualAddress, Sec10_SizeOfRawData, Sec10_PhysicalAddress, Sec10_Characteristics;
        private float Sec10_Entropy;
        private uint Sec11_VirtualSize, Sec11_VirtualAddress, Sec11_SizeOfRawData, Sec11_PhysicalAddress, Sec11_Characteristics;
        private float Sec11_Entropy;

        /// <summary>
        /// Holds PointerToRawData + SizeOfRawData of the last section header, the file offset just
        /// past its raw data, or uint.MaxValue when that sum overflows.
        /// </summary>
        private uint LastSectionStart;
        /// <summary>
        /// Number of buffer bytes after LastSectionStart, or ulong.MaxValue when the subtraction
        /// would go below zero.
        /// </summary>
        private ulong FreeSpace;
        /// <summary>
        /// Entropy of the bytes after LastSectionStart. A failure stores 10, a value ComputeEntropy
        /// cannot return since its result is at most 8.
        /// </summary>
        private float LastSectionEntropy;
        /// <summary>
        /// Filled only when returnStrings is above 0; otherwise it stays the empty list created
        /// here.
        /// </summary>
        private List<string> AllImportPaths = new List<string>();

        /// <summary>
        /// The first min(16, NumberOfRvaAndSizes) data directory entries by index; entries past
        /// that count stay 0.
        /// </summary>
        private uint DataDir0_VirtualAddress, DataDir0_Size;
        private uint DataDir1_VirtualAddress, DataDir1_Size;
        private uint DataDir2_VirtualAddress, DataDir2_Size;
        private uint DataDir3_VirtualAddress, DataDir3_Size;
        private uint DataDir4_VirtualAddress, DataDir4_Size;
        private uint DataDir5_VirtualAddress, DataDir5_Size;
        private uint DataDir6_VirtualAddress, DataDir6_Size;
        private uint DataDir7_VirtualAddress, DataDir7_Size;
        private uint DataDir8_VirtualAddress, DataDir8_Size;
        private uint DataDir9_VirtualAddress, DataDir9_Size;
        private uint DataDir10_VirtualAddress, DataDir10_Size;
        private uint DataDir11_VirtualAddress, DataDir11_Size;
        private uint DataDir12_VirtualAddress, DataDir12_Size;
        private uint DataDir13_VirtualAddress, DataDir13_Size;
        private uint DataDir14_VirtualAddress, DataDir14_Size;
        private uint DataDir15_VirtualAddress, DataDir15_Size;

        /// <summary>
        /// Optional header copies. ImageBase and the stack sizes are ulong so the PE32+ 64-bit
        /// forms fit.
        /// </summary>
        private ushort S_OH_Magic;
        private byte S_OH_major_linker_ver;
        private byte S_OH_minor_linker_ver;
        private uint S_OH_size_init_data;
        private uint S_OH_size_uninit_data;
        private uint S_OH_ep;
        private uint S_OH_base_of_data;
        private ulong S_OH_image_base;
        private ushort S_OH_os_ver_major;
        private ushort S_OH_os_ver_minor;
        private ushort S_OH_img_ver_major;
        private ushort S_OH_img_ver_minor;
        private uint S_OH_size_image;
        private uint S_OH_size_headers;
        private uint S_OH_checksum;
        private ushort S_OH_subsystem;
        private ushort S_OH_dllcharacteristics;
        private ulong S_OH_stack_reserv_size;
        private ulong S_OH_stack_commit_size;
        private uint S_OH_rva_and_size;
        private uint S_OH_ExportTable_Size;
        private uint S_OH_ExportTable_RVA;
        private uint S_OH_ImportTable_Size;
        private uint S_OH_ImportTable_RVA;
        private uint S_OH_ResourceTable_Size;
        private uint S_OH_ResourceTable_RVA;
        private uint S_OH_ExceptionTable_Size;
        private uint S_OH_ExceptionTable_RVA;
        private uint S_OH_CertificateTable_Size;
        private uint S_OH_CertificateTable_RVA;
        private uint S_OH_BaseRelocationTable_Size;
        private uint S_OH_BaseRelocationTable_RVA;
        private uint S_OH_Debug_Size;
        private uint S_OH_Debug_RVA;
        private uint S_OH_TLSTable_Size;
        private uint S_OH_TLSTable_RVA;
        private uint S_OH_LoadConfigTable_Size;
        private uint S_OH_LoadConfigTable_RVA;
        private uint S_OH_BoundImport_Size;
        private uint S_OH_BoundImport_VirtAddr;
        private uint S_OH_IAT_Size;
        private uint S_OH_IAT_VirtAddr;
        private uint S_OH_DelayImportDescriptor_Size;
        private uint S_OH_DelayImportDescriptor_VirtAddr;
        private uint S_OH_CLRRuntimeHeader_Size;
        private uint S_OH_CLRRuntimeHeader_VirtAddr;
        private uint S_OH_Reserved_Size;
        private uint S_OH_Reserved_VirtAddr;

        /// <summary>
        /// Counts only imports whose Name is non-null; null entries and unnamed imports are
        /// skipped.
        /// </summary>
        private int ImportedFunctionsCount;
        /// <summary>
        /// Import names accepted by AssemblyNameFilter.Matches, in import order, duplicates kept.
        /// </summary>
        private List<string> AllSuspiciousApiPaths = new List<string>();
        /// <summary>
        /// Weighted match percentage of the import name table; stays 0 when ImportedFunctions is
        /// null.
        /// </summary>
        private double ImportsCheck;
        /// <summary>
        /// Copied from PeFile.ImpHash when imports exist. BuildRecords substitutes a StringDecoder
        /// default when it is null or empty.
        /// </summary>
        private string ImpHash = string.Empty;
        private long OverlayOffset;
        /// <summary>
        /// Count of named exports, and the subset of those names that AssemblyNameFilter.Matches
        /// accepts.
        /// </summary>
        private int ExportedFunctionsCount;
        private List<string> ExportedFunctionsSigsFound = new List<string>();
        /// <summary>
        /// Result of the resource scan, possibly overridden by the missing-directory and
        /// file-extension checks in Analyze.
        /// </summary>
        private string ResourcesName = StringDecoder.GetString1057();

        /// <summary>
        /// Delay import descriptor fields: 0 when there is no descriptor, uint.MaxValue after a
        /// failed read.
        /// </summary>
        private uint grAttr;
        private uint szName;
        private uint phmod;
        private uint pIAT;
        private uint pINT;
        private uint pBoundIAT;

        /// <summary>
        /// TLS directory addresses, ulong so the 64-bit PE32+ form fits; ulong.MaxValue marks a
        /// failed read.
        /// </summary>
        private ulong StartAddressOfRawData;
        private ulong EndAddressOfRawData;
        private ulong AddressOfIndex;
        private ulong AddressOfCallBacks;

        /// <summary>
        /// Load config values; Size and GuardFlags keep uint width, the rest are ulong, and each
        /// takes its type's MaxValue on a failed read.
        /// </summary>
        private uint Size;
        private ulong SecurityCookie;
        private ulong SEHandlerTable;
        private ulong SEHandlerCount;
        private ulong GuardCFCheckFunctionPointer;
        private ulong Reserved2;
        private ulong GuardCFFunctionTable;
        private ulong GuardCFFunctionCount;
        private uint GuardFlags;

        /// <summary>
        /// Each starts as a StringDecoder default and is replaced only by a non-null value from
        /// FileVersionInfo.
        /// </summary>
        private string VersionFileDescription = StringDecoder.GetString1057();
        private string VersionFileVersion = StringDecoder.GetString1057();
        private string VersionProductName = StringDecoder.GetString1057();
        private string VersionProductVersion = StringDecoder.GetString1057();
        private string VersionLegalCopyright = StringDecoder.GetString1057();
        private string VersionLanguage = StringDecoder.GetString1057();
        private string VersionOriginalFilename = StringDecoder.GetString1057();
        /// <summary>
        /// Number of the seven version fields found non-null, so 0 to 7.
        /// </summary>
        private int HighestMetaConfidenceScore;

        /// <summary>
        /// Set in Analyze and disposed at the end of its using block; only Dispose clears the
        /// reference.
        /// </summary>
        private PeFile peFile;
        private bool disposed;
        /// <summary>
        /// Starts unset. Analyze sets it on every path that returns, before the constructor would
        /// wait on it.
        /// </summary>
        private ManualResetEvent doneEvent = new ManualResetEvent(false);

        /// <summary>
        /// Static, so every instance shares it. Analyze empties it and BuildRecords replaces it with
        /// a new list, and GetReport returns whatever list is current.
        /// </summary>
        private static List<string> records = new List<string>();

        /// <summary>
        /// All analysis runs inside the constructor. Exceptions are swallowed, so a caller learns
        /// of a failure only through an empty report.
        /// </summary>
        internal PeFeatureExtractor(string _targetPath, string _name, long _fileSize, int _returnPaths, int _returnStrings, int _returnDetections)
        {
            // The try also covers the argument copies and the wait, so nothing thrown inside
            // leaves the constructor.
            try
            {                
                filePath = _targetPath;
                md5 = _name;
                size = _fileSize;

                returnPaths = _returnPaths;
                returnStrings = _returnStrings;
                returnDetections = _returnDetections;

                // A false result means the file was missing, size was not positive, or something
                // threw; the event has already been set in each case, so the wait is skipped.
                if (!Analyze()) { return; }
                // Analyze runs on this same thread and sets the event before returning true, so
                // this wait returns at once.
                doneEvent.WaitOne();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true only after BuildRecords has run and the event is set. Any exception from
        /// parsing, the weight table, FileVersionInfo or BuildRecords lands in the outer catch and
        /// returns false; one thrown inside BuildRecords after it replaced records leaves the lines
        /// it had already added.
        /// </summary>
        private bool Analyze()
        {
            try
            {
                // Cleared first, so a file that fails gives an empty report, not the last file's.
                records = new List<string>();
                // File.Exists returns false for a null or empty path too, so those also end here.
                // A file that exists but is passed with size 0 is not analysed either.
                if (!System.IO.File.Exists(filePath) || size <= 0) { doneEvent.Set(); return false; }
                // If construction throws, the outer catch returns false and the report stays the
                // empty list made above.
                peFile = new PeFile(filePath);

                    // Disposing here ends the PeFile's lifetime inside Analyze. The later null
                    // check in Dispose therefore only guards the field reference.
                    using (peFile)
                    {
                        Is32Bit = peFile.Is32Bit;
                        Is64Bit = peFile.Is64Bit;

                        // Read straight from the optional header at the start, separately from the
                        // S_OH_dllcharacteristics copy taken further down.
                        SetDllCharacteristics(peFile.ImageNtHeaders.OptionalHeader.DllCharacteristics);

                        // These four flags come from PeFile's own validity properties, not from
                        // the data directory sizes copied later.
                        ImportTableExists = peFile.HasValidImportDir; 
                        ExportTableExists = peFile.HasValidExportDir;
                        ResourcesExists = peFile.HasValidResourceDir;
                        SecurityExists = peFile.HasValidSecurityDir; 

                        IMAGE_DOS_HEADER getDOS = peFile.ImageDosHeader;
                        S_DOS_e_cblp = Clamp(getDOS.e_cblp);
                        S_DOS_e_cp = Clamp(getDOS.e_cp);
                        S_DOS_e_crlc = Clamp(getDOS.e_crlc);
                        S_DOS_e_cparhdr = Clamp(getDOS.e_cparhdr);
                        S_DOS_e_minalloc = Clamp(getDOS.e_minalloc);
                        S_DOS_e_maxalloc = Clamp(getDOS.e_maxalloc);
                        S_DOS_e_ss = Clamp(getDOS.e_ss);
                        S_DOS_e_sp = Clamp(getDOS.e_sp);
                        S_DOS_e_csum = Clamp(getDOS.e_csum);
                        S_DOS_e_ip = Clamp(getDOS.e_ip);
                        S_DOS_e_cs = Clamp(getDOS.e_cs);
                        S_DOS_e_lfarlc = Clamp(getDOS.e_lfarlc);
                        S_DOS_e_ovno = Clamp(getDOS.e_ovno);
                        S_DOS_e_oemid = Clamp(getDOS.e_oemid);
                        S_DOS_e_oeminfo = Clamp(getDOS.e_oeminfo);
                        S_DOS_e_lfanew_SignatureOffset = Clamp(getDOS.e_lfanew);

                        IMAGE_FILE_HEADER getHeader = peFile.ImageNtHeaders.FileHeader;
                        // Utility turns the numeric machine code into text; the raw code is not
                        // kept.
                        Machine = Utility.ResolveTargetMachine(getHeader.Machine);
                        S_Header_NumberOfSections = Clamp(getHeader.NumberOfSections);
                        S_Header_TimeDateStamp = Clamp(getHeader.TimeDateStamp);
                        S_Header_PointerToSymbolTable = Clamp(getHeader.PointerToSymbolTable);
                        S_Header_NumberOfSymbols = Clamp(getHeader.NumberOfSymbols);
                        S_Header_SizeOfOptionalHeader = Clamp(getHeader.SizeOfOptionalHeader);
                        S_Header_Characteristics = Clamp(getHeader.Characteristics);
                        // The resolver result is turned into text and split on commas below, so
                        // its element order decides which flag each entry lands in.
                        string Characteristics = Utility.ResolveFileCharacteristics(getHeader.Characteristics).ToString();

                        if (Characteristics != null)
                        {
                            // Split on ',' without trimming. Convert.ToBoolean accepts True or
                            // False in any case with surrounding white space, but any other token
                            // throws FormatException, which ends Analyze through the outer catch
                            // with no report.
                            string[] attribArray = Characteristics.Split(',');

                            // Each Length guard lets a shorter list leave the later flags false.
                            // Example: a list of 10 entries fills indexes 0 to 9 and leaves
                            // UP_SYSTEM_ONLY, BYTES_REVERSED_HI and DEBUG_DID_FIXUP false.
                            if (attribArray.Length > 0) { Characteristics_IMAGE_FILE_RELOCS_STRIPPED = Convert.ToBoolean(attribArray[0]); }
                            if (attribArray.Length > 1) { Characteristics_IMAGE_FILE_EXECUTABLE_IMAGE = Convert.ToBoolean(attribArray[1]); }
                            if (attribArray.Length > 2) { Characteristics_IMAGE_FILE_LINE_NUMS_STRIPPED = Convert.ToBoolean(attribArray[2]); }
                            if (attribArray.Length > 3) { Characteristics_IMAGE_FILE_LOCAL_SYMS_STRIPPED = Convert.ToBoolean(attribArray[3]); }
                            if (attribArray.Length > 4) { Characteristics_IMAGE_FILE_BYTES_REVERSED_LO = Convert.ToBoolean(attribArray[4]); }
                            if (attribArray.Length > 5) { Characteristics_IMAGE_FILE_32BIT_MACHINE = Convert.ToBoolean(attribArray[5]); }
                            if (attribArray.Length > 6) { Characteristics_IMAGE_FILE_DEBUG_STRIPPED = Convert.ToBoolean(attribArray[6]); }
                            if (attribArray.Length > 7) { Characteristics_IMAGE_FILE_NET_RUN_FROM_SWAP = Convert.ToBoolean(attribArray[7]); }
                            if (attribArray.Length > 8) { Characteristics_IMAGE_FILE_SYSTEM = Convert.ToBoolean(attribArray[8]); }
                            if (attribArray.Length > 9) { Characteristics_IMAGE_FILE_DLL = Convert.ToBoolean(attribArray[9]); }
                            if (attribArray.Length > 10) { Characteristics_IMAGE_FILE_UP_SYSTEM_ONLY = Convert.ToBoolean(attribArray[10]); }
                            if (attribArray.Length > 12) { Characteristics_IMAGE_FILE_BYTES_REVERSED_HI = Convert.ToBoolean(attribArray[12]); }
                            if (attribArray.Length > 14) { Characteristics_IMAGE_FILE_DEBUG_DID_FIXUP = Convert.ToBoolean(attribArray[14]); }
                        }

                        IMAGE_DEBUG_DIRECTORY getDebugDir = peFile.ImageDebugDirectory;

                    if (getDebugDir != null)
                    {
                        try
                        {
                            DebugDirectoryEntry0_TimeDateStamp = Clamp(getDebugDir.TimeDateStamp);
                            DebugDirectoryEntry0_Type = Clamp(getDebugDir.Type);
                            DebugDirectoryEntry0_SizeOfData = Clamp(getDebugDir.SizeOfData);
                            DebugDirectoryEntry0_AddressOfRawData = Clamp(getDebugDir.AddressOfRawData);
                            DebugDirectoryEntry0_PointerToRawData = Clamp(getDebugDir.PointerToRawData);
                        }
                        catch (Exception)
                        {
                            // A throw while reading any one field replaces all five, including
                            // those already copied, and counts one error.
                            DebugDirectoryEntry0_TimeDateStamp = uint.MaxValue; DebugDirectoryEntry0_Type = uint.MaxValue;
                            DebugDirectoryEntry0_SizeOfData = uint.MaxValue; DebugDirectoryEntry0_AddressOfRawData = uint.MaxValue;
                            DebugDirectoryEntry0_PointerToRawData = uint.MaxValue; PeStructErrors++;
                        }
                    }

                    // The header's declared count is the gate, but the loop walks the parsed
                    // ImageSectionHeaders, so the slots filled follow the parsed list, capped at
                    // eleven. With a count of 0 all section fields, LastSectionStart, FreeSpace
                    // and LastSectionEntropy stay 0.
                    if (getHeader.NumberOfSections > 0)
                        {
                            // Starts at 1 to line up with the Sec1 to Sec11 field names.
                            int counter = 1;                            
                            foreach (IMAGE_SECTION_HEADER sectionHeader in peFile.ImageSectionHeaders)
                            {
                                if (counter == 1)
                                {
                                    Sec1_VirtualSize = Clamp(sectionHeader.VirtualSize); Sec1_VirtualAddress = Clamp(sectionHeader.VirtualAddress); Sec1_SizeOfRawData = Clamp(sectionHeader.SizeOfRawData);
                                    Sec1_PhysicalAddress = Clamp(sectionHeader.PhysicalAddress); Sec1_Characteristics = Clamp(sectionHeader.Characteristics);
                                    // Entropy is taken over raw file bytes, not the mapped image.
                                    // Example: PointerToRawData 0x400 and SizeOfRawData 0x200 in a
                                    // 0x1000-byte buffer measure bytes 0x400 to 0x5FF; a range
                                    // starting past the buffer gives 0 and counts an error.
                                    Sec1_Entropy = (float)(Math.Round(CalculateEntropy(peFile.Buff, sectionHeader.PointerToRawData, sectionHeader.SizeOfRawData), 2));
                                }
                                else if (counter == 2)
                                {
                                    Sec2_VirtualSize = Clamp(sectionHeader.VirtualSize); Sec2_VirtualAddress = Clamp(sectionHeader.VirtualAddress); Sec2_SizeOfRawData = Clamp(sectionHeader.SizeOfRawData);
                                    Sec2_PhysicalAddress = Clamp(sectionHeader.PhysicalAddress); Sec2_Characteristics = Clamp(sectionHeader.Characteristics);
                                    Sec2_Entropy = (float)(Math.Round(CalculateEntropy(peFile.Buff, sectionHeader.PointerToRawData, sectionHeader.SizeOfRawData), 2));
                                }
                                else if (counter == 3)
                                {
                                    Sec3_VirtualSize = Clamp(sectionHeader.VirtualSize); Sec3_VirtualAddress = Clamp(sectionHeader.VirtualAddress); Sec3_SizeOfRawData = Clamp(sectionHeader.SizeOfRawData);
                                    Sec3_PhysicalAddress = Clamp(sectionHeader.PhysicalAddress); Sec3_Characteristics = Clamp(sectionHeader.Characteristics);
                                    Sec3_Entropy = (float)(Math.Round(CalculateEntropy(peFile.Buff, sectionHeader.PointerToRawData, sectionHeader.SizeOfRawData), 2));
                                }
                                else if (counter == 4)
                                {
                                    Sec4_VirtualSize = Clamp(sectionHeader.VirtualSize); Sec4_VirtualAddress = Clamp(sectionHeader.VirtualAddress); Sec4_SizeOfRawData = Clamp(sectionHeader.SizeOfRawData);
                                    Sec4_PhysicalAddress = Clamp(sectionHeader.PhysicalAddress); Sec4_Characteristics = Clamp(sectionHeader.Characteristics);
                                    Sec4_Entropy = (float)(Math.Round(CalculateEntropy(peFile.Buff, sectionHeader.PointerToRawData, sectionHeader.SizeOfRawData), 2));
                                }
                                else if (counter == 5)
                                {
                                    Sec5_VirtualSize = Clamp(sectionHeader.VirtualSize); Sec5_VirtualAddress = Clamp(sectionHeader.VirtualAddress); Sec5_SizeOfRawData = Clamp(sectionHeader.SizeOfRawData);
                                    Sec5_PhysicalAddress = Clamp(sectionHeader.PhysicalAddress); Sec5_Characteristics = Clamp(sectionHeader.Characteristics);
                                    Sec5_Entropy = (float)(Math.Round(CalculateEntropy(peFile.Buff, sectionHeader.PointerToRawData, sectionHeader.SizeOfRawData), 2));
                                }
                                else if (counter == 6)
                                {
                                    Sec6_VirtualSize = Clamp(sectionHeader.VirtualSize); Sec6_VirtualAddress = Clamp(sectionHeader.VirtualAddress); Sec6_SizeOfRawData = Clamp(sectionHeader.SizeOfRawData);
                                    Sec6_PhysicalAddress = Clamp(sectionHeader.PhysicalAddress); Sec6_Characteristics = Clamp(sectionHeader.Characteristics);
                                    Sec6_Entropy = (float)(Math.Round(CalculateEntropy(peFile.Buff, sectionHeader.PointerToRawData, sectionHeader.SizeOfRawData), 2));
                                }
                                else if (counter == 7)
                                {
                                    Sec7_VirtualSize = Clamp(sectionHeader.VirtualSize); Sec7_VirtualAddress = Clamp(sectionHeader.VirtualAddress); Sec7_SizeOfRawData = Clamp(sectionHeader.SizeOfRawData);
                                    Sec7_PhysicalAddress = Clamp(sectionHeader.PhysicalAddress); Sec7_Characteristics = Clamp(sectionHeader.Characteristics);
                                    Sec7_Entropy = (float)(Math.Round(CalculateEntropy(peFile.Buff, sectionHeader.PointerToRawData, sectionHeader.SizeOfRawData), 2));
                                }
                                else if (counter == 8)
                                {
                                    Sec8_VirtualSize = Clamp(sectionHeader.VirtualSize); Sec8_VirtualAddress = Clamp(sectionHeader.VirtualAddress); Sec8_SizeOfRawData = Clamp(sectionHeader.SizeOfRawData);
                                    Sec8_PhysicalAddress = Clamp(sectionHeader.PhysicalAddress); Sec8_Characteristics = Clamp(sectionHeader.Characteristics);
                                    Sec8_Entropy = (float)(Math.Round(CalculateEntropy(peFile.Buff, sectionHeader.PointerToRawData, sectionHeader.SizeOfRawData), 2));
                                }
                                else if (counter == 9)
                                {
                                    Sec9_VirtualSize = Clamp(sectionHeader.VirtualSize); Sec9_VirtualAddress = Clamp(sectionHeader.VirtualAddress); Sec9_SizeOfRawData = Clamp(sectionHeader.SizeOfRawData);
                                    Sec9_PhysicalAddress = Clamp(sectionHeader.PhysicalAddress); Sec9_Characteristics = Clamp(sectionHeader.Characteristics);
                                    Sec9_Entropy = (float)(Math.Round(CalculateEntropy(peFile.Buff, sectionHeader.PointerToRawData, sectionHeader.SizeOfRawData), 2));
                                }
                                else if (counter == 10)
                                {
                                    Sec10_VirtualSize = Clamp(sectionHeader.VirtualSize); Sec10_VirtualAddress = Clamp(sectionHeader.VirtualAddress); Sec10_SizeOfRawData = Clamp(sectionHeader.SizeOfRawData);
                                    Sec10_PhysicalAddress = Clamp(sectionHeader.PhysicalAddress); Sec10_Characteristics = Clamp(sectionHeader.Characteristics);
                                    Sec10_Entropy = (float)(Math.Round(CalculateEntropy(peFile.Buff, sectionHeader.PointerToRawData, sectionHeader.SizeOfRawData), 2));
                                }
                                else if (counter == 11)
                                {
                                    Sec11_VirtualSize = Clamp(sectionHeader.VirtualSize); Sec11_VirtualAddress = Clamp(sectionHeader.VirtualAddress); Sec11_SizeOfRawData = Clamp(sectionHeader.SizeOfRawData);
                                    Sec11_PhysicalAddress = Clamp(sectionHeader.PhysicalAddress); Sec11_Characteristics = Clamp(sectionHeader.Characteristics);
                                    Sec11_Entropy = (float)(Math.Round(CalculateEntropy(peFile.Buff, sectionHeader.PointerToRawData, sectionHeader.SizeOfRawData), 2));
                                }
                                // Stops after the eleventh header, so later sections are never
                                // read.
                                if (counter == 11) { break; } else { counter++; }
                            }

                            // Last() throws InvalidOperationException on an empty sequence, which
                            // reaches the outer catch and ends the analysis with no report.
                            IMAGE_SECTION_HEADER cfgArea = peFile.ImageSectionHeaders.Last();
                            // Both sums are checked, so a last section ending past the buffer, as in
                            // a truncated file, gives the MaxValue markers instead of a wrapped value.
                            try { LastSectionStart = checked(cfgArea.PointerToRawData + cfgArea.SizeOfRawData); } catch (Exception) { LastSectionStart = uint.MaxValue; PeStructErrors++; }
                            // Example: a 0x3000-byte buffer whose last section ends at 0x2800
                            // gives FreeSpace 0x800, while one ending at 0x3400 throws and stores
                            // ulong.MaxValue.
                            try { FreeSpace = checked((ulong)peFile.Buff.Length - LastSectionStart); } catch (Exception) { FreeSpace = ulong.MaxValue; PeStructErrors++; }

                            // After an overflow FreeSpace is MaxValue, not 0, so that case also
                            // reaches the entropy call, where a start at or past the buffer end
                            // returns 0 and counts another error. A last section ending exactly at
                            // the buffer end skips the call and keeps 0.
                            if (FreeSpace > 0)
                            {
                                // A length of uint.MaxValue means up to the end of the buffer, so
                                // this measures every byte after the last section.
                                try { LastSectionEntropy = (float)Math.Round(CalculateEntropy(peFile.Buff, LastSectionStart, uint.MaxValue), 2); } catch (Exception) { LastSectionEntropy = 10.0f; PeStructErrors++; }
                            }                            
                        }

                    // Extraction is skipped entirely when no strings will be reported, saving a
                    // pass over all section data.
                    if (returnStrings > 0)
                    {
                        AllImportPaths = ExtractSectionStrings(peFile);
                    }

                    // Read once and reused for the directory loop and the header copies below.
                    IMAGE_OPTIONAL_HEADER oh = peFile.ImageNtHeaders.OptionalHeader;
                        // Capped at 16 because only sixteen DataDir field pairs exist. Example:
                        // NumberOfRvaAndSizes 10 fills DataDir0 to DataDir9 and leaves 10 to 15 at
                        // 0; a header claiming 0x100 still fills only the first 16.
                        uint totalDataDirs = Math.Min(16, peFile.ImageNtHeaders.OptionalHeader.NumberOfRvaAndSizes);

                        // i is long and cast to int for indexing; the switch routes each index to
                        // its own field pair.
                        for (long i = 0; i < totalDataDirs; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    DataDir0_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir0_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 1:
                                    DataDir1_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir1_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 2:
                                    DataDir2_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir2_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 3:
                                    DataDir3_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir3_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 4:
                                    DataDir4_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir4_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 5:
                                    DataDir5_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir5_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 6:
                                    DataDir6_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir6_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 7:
                                    DataDir7_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir7_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 8:
                                    DataDir8_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir8_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 9:
                                    DataDir9_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir9_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 10:
                                    DataDir10_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir10_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 11:
                                    DataDir11_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir11_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 12:
                                    DataDir12_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir12_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 13:
                                    DataDir13_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir13_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 14:
                                    DataDir14_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir14_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                                case 15:
                                    DataDir15_VirtualAddress = Clamp(oh.DataDirectory[(int)i].VirtualAddress);
                                    DataDir15_Size = Clamp(oh.DataDirectory[(int)i].Size);
                                    break;
                            }
                        }

                        S_OH_Magic = Clamp(oh.Magic);
                        S_OH_major_linker_ver = oh.MajorLinkerVersion;
                        S_OH_minor_linker_ver = oh.MinorLinkerVersion;
                        S_OH_size_init_data = Clamp(oh.SizeOfInitializedData);
                        S_OH_size_uninit_data = Clamp(oh.SizeOfUninitializedData);
                        S_OH_ep = Clamp(oh.AddressOfEntryPoint);
                        S_OH_base_of_data = Clamp(oh.BaseOfData);
                        S_OH_image_base = Clamp(oh.ImageBase);
                        S_OH_os_ver_major = Clamp(oh.MajorOperatingSystemVersion);
                        S_OH_os_ver_minor = Clamp(oh.MinorOperatingSystemVersion);
                        S_OH_img_ver_major = Clamp(oh.MajorImageVersion);
                        S_OH_img_ver_minor = Clamp(oh.MinorImageVersion);
                        S_OH_size_image = Clamp(oh.SizeOfImage);
                        S_OH_size_headers = Clamp(oh.SizeOfHeaders);
                        S_OH_checksum = Clamp(oh.CheckSum);
                        S_OH_subsystem = Clamp(oh.Subsystem);
                        S_OH_dllcharacteristics = Clamp(oh.DllCharacteristics);
                        S_OH_stack_reserv_size = Clamp(oh.SizeOfStackReserve);
                        S_OH_stack_commit_size = Clamp(oh.SizeOfStackCommit);
                        S_OH_rva_and_size = Clamp(oh.NumberOfRvaAndSizes);
                        // The named directory properties are copied apart from the indexed loop
                        // above, and BuildRecords prints these named copies rather than the
                        // DataDir fields.
                        S_OH_ExportTable_Size = Clamp(oh.ExportTable.Size);
                        S_OH_ExportTable_RVA = Clamp(oh.ExportTable.VirtualAddress);
                        S_OH_ImportTable_Size = Clamp(oh.ImportTable.Size);
                        S_OH_ImportTable_RVA = Clamp(oh.ImportTable.VirtualAddress);
                        S_OH_ResourceTable_Size = Clamp(oh.ResourceTable.Size);
                        S_OH_ResourceTable_RVA = Clamp(oh.ResourceTable.VirtualAddress);
                        S_OH_ExceptionTable_Size = Clamp(oh.ExceptionTable.Size);
                        S_OH_ExceptionTable_RVA = Clamp(oh.ExceptionTable.VirtualAddress);
                        S_OH_CertificateTable_Size = Clamp(oh.CertificateTable.Size);
                        S_OH_CertificateTable_RVA = Clamp(oh.CertificateTable.VirtualAddress);
                        S_OH_BaseRelocationTable_Size = Clamp(oh.BaseRelocationTable.Size);
                        S_OH_BaseRelocationTable_RVA = Clamp(oh.BaseRelocationTable.VirtualAddress);
                        S_OH_Debug_Size = Clamp(oh.Debug.Size);
                        S_OH_Debug_RVA = Clamp(oh.Debug.VirtualAddress);
                        S_OH_TLSTable_Size = Clamp(oh.TLSTable.Size);
                        S_OH_TLSTable_RVA = Clamp(oh.TLSTable.VirtualAddress);
                        S_OH_LoadConfigTable_Size = Clamp(oh.LoadConfigTable.Size);
                        S_OH_LoadConfigTable_RVA = Clamp(oh.LoadConfigTable.VirtualAddress);
                        S_OH_BoundImport_Size = Clamp(oh.BoundImport.Size);
                        S_OH_BoundImport_VirtAddr = Clamp(oh.BoundImport.VirtualAddress);
                        S_OH_IAT_Size = Clamp(oh.IAT.Size);
                        S_OH_IAT_VirtAddr = Clamp(oh.IAT.VirtualAddress);
                        S_OH_DelayImportDescriptor_Size = Clamp(oh.DelayImportDescriptor.Size);
                        S_OH_DelayImportDescriptor_VirtAddr = Clamp(oh.DelayImportDescriptor.VirtualAddress);
                        S_OH_CLRRuntimeHeader_Size = Clamp(oh.CLRRuntimeHeader.Size);
                        S_OH_CLRRuntimeHeader_VirtAddr = Clamp(oh.CLRRuntimeHeader.VirtualAddress);
                        S_OH_Reserved_Size = Clamp(oh.Reserved.Size);
                        S_OH_Reserved_VirtAddr = Clamp(oh.Reserved.VirtualAddress);
                       
                        // Import scoring runs only when PeFile exposes an import list; otherwise
                        // ImpHash stays empty and ImportsCheck stays 0.
                        if (peFile.ImportedFunctions != null)
                        {
                            ImpHash = peFile.ImpHash;

                            // Keys compare case-insensitively. Two keys that came out equal would
                            // make this initializer throw ArgumentException and end the analysis.
                            // The weights written here add up to 5,415.
                            Dictionary<string, long> imports65pc = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase)
                            {
                                {StringDecoder.GetString1058(), 90},
                                {StringDecoder.GetString1059(), 95},
                                {StringDecoder.GetString1060(), 98},
                                {StringDecoder.GetString1061(), 85},
                                {StringDecoder.GetString1062(), 100},
                                {StringDecoder.GetString1063(), 80},
                                {StringDecoder.GetString1064(), 90},
                                {StringDecoder.GetString1065(), 90},
                                {StringDecoder.GetString1066(), 98},
                                {StringDecoder.GetString1067(), 88},
                                {StringDecoder.GetString1068(), 80},
                                {StringDecoder.GetString1069(), 80},
                                {StringDecoder.GetString1070(), 96},
                                {StringDecoder.GetString1071(), 40},                            
                                {StringDecoder.GetString1072(), 70},
                                {StringDecoder.GetString1073(), 70},
                                {StringDecoder.GetString1074(), 60},
                                {StringDecoder.GetString1075(), 60},
                                {StringDecoder.GetString1076(), 90},
                                {StringDecoder.GetString1077(), 75},
                                {StringDecoder.GetString1078(), 60},
                                {StringDecoder.GetString1079(), 60},
                                {StringDecoder.GetString1080(), 95},
                                {StringDecoder.GetString1081(), 95},
                                {StringDecoder.GetString1082(), 85},
                                {StringDecoder.GetString1083(), 85},
                                {StringDecoder.GetString1084(), 85},
                                {StringDecoder.GetString1085(), 95},
                                {StringDecoder.GetString1086(), 95},
                                {StringDecoder.GetString1087(), 90},
                                {StringDecoder.GetString1088(), 90},
                                {StringDecoder.GetString1089(), 60},
                                {StringDecoder.GetString1090(), 60},
                                {StringDecoder.GetString1091(), 80},
                                {StringDecoder.GetString1092(), 50},
                                {StringDecoder.GetString1093(), 65},
                                {StringDecoder.GetString1094(), 65},
                                {StringDecoder.GetString1095(), 75},
                                {StringDecoder.GetString1096(), 75},
                                {StringDecoder.GetString1097(), 70},
                                {StringDecoder.GetString1098(), 70},
                                {StringDecoder.GetString1099(), 70},
                                {StringDecoder.GetString1100(), 70},
                                {StringDecoder.GetString1101(), 70},
                                {StringDecoder.GetString1102(), 80},
                                {StringDecoder.GetString1103(), 85},
                                {StringDecoder.GetString1104(), 70},
                                {StringDecoder.GetString1105(), 70},
                                {StringDecoder.GetString1106(), 60},
                                {StringDecoder.GetString1107(), 60},
                                {StringDecoder.GetString1108(), 65},
                                {StringDecoder.GetString1109(), 65},
                                {StringDecoder.GetString1110(), 65},
                                {StringDecoder.GetString1111(), 65},
                                {StringDecoder.GetString1112(), 65},
                                {StringDecoder.GetString1113(), 65},
                                {StringDecoder.GetString1114(), 65},
                                {StringDecoder.GetString1115(), 65},
                                {StringDecoder.GetString1116(), 79},
                                {StringDecoder.GetString1117(), 88},
                                {StringDecoder.GetString1118(), 88},
                                {StringDecoder.GetString1119(), 70},
                                {StringDecoder.GetString1120(), 70},
                                {StringDecoder.GetString1121(), 60},
                                {StringDecoder.GetString1122(), 60},
                                {StringDecoder.GetString1123(), 90},
                                {StringDecoder.GetString1124(), 90},
                                {StringDecoder.GetString1125(), 60},
                                {StringDecoder.GetString1126(), 60},
                                {StringDecoder.GetString1127(), 60},
                                {StringDecoder.GetString1128(), 60},
                                {StringDecoder.GetString1129(), 85}
                            };

                            // total65 is therefore 5,415 whenever this line is reached; the check
                            // on it below matters only if the table is emptied.
                            long total65 = imports65pc.Values.Sum();
                            long found65 = 0;

                            // Each import entry is scored on its own, so a name that appears twice
                            // adds its weight twice and ImportsCheck can pass 100.
                            foreach (ImportFunction importFunction in peFile.ImportedFunctions)
                            {
                                // Null entries and entries with a null Name are skipped and not
                                // counted.
                                string functionName = importFunction?.Name;
                                if (functionName != null)
                                {
                                    ImportedFunctionsCount++;

                                    // Collection here does not depend on the weight table; a name
                                    // can land in both, either or neither.
                                    if (AssemblyNameFilter.Matches(functionName))
                                    {
                                        AllSuspiciousApiPaths.Add(functionName);
                                    }

                                    // Example: imports matching two keys weighted 100 and 85 give
                                    // found65 185, and 185 / 5,415 × 100 gives about 3.42.
                                    if (imports65pc.TryGetValue(functionName, out var weight))
                                    {
                                        found65 += weight;
                                    }
                                }
                            }
                            // Guards the division so an empty table leaves ImportsCheck at 0
                            // rather than NaN.
                            if (total65 > 0)
                                ImportsCheck = ((double)found65 / total65) * 100.0;
                        }

                        // Exports are only counted and filtered; no weights apply to them.
                        if (peFile.ExportedFunctions != null)
                        {
                            foreach (ExportFunction exportFunction in peFile.ExportedFunctions)
                            {
                                string functionName = exportFunction?.Name;
                                if (functionName != null)
                                {
                                    ExportedFunctionsCount++;

                                    if (AssemblyNameFilter.Matches(functionName))
                                    {
                                        ExportedFunctionsSigsFound.Add(functionName);
                                    }
                                }
                            }
                        }

                        // Only tested for null here; GetResourcesName reads the same directory
                        // again on its own.
                        IMAGE_RESOURCE_DIRECTORY getResources = peFile.ImageResourceDirectory;
                        ResourcesName = GetResourcesName(peFile);

                        // GetResourcesName already returns this same string when the directory is
                        // missing, so this line changes nothing in that case.
                        if (getResources == null) { ResourcesName = StringDecoder.GetString1130(); }

                        // The lowercased path is compared with a StringDecoder suffix; a match
                        // overrides whatever the resource scan produced.
                        if (filePath.ToLower().EndsWith(StringDecoder.GetString91())) { ResourcesName = StringDecoder.GetString1131();}

                        // Null when there is no delay import descriptor; the six fields then stay
                        // 0.
                        IMAGE_DELAY_IMPORT_DESCRIPTOR getDirData = peFile.ImageDelayImportDescriptor;

                        if (getDirData != null)
                        {
                            try
                            {
                                 grAttr = Clamp(getDirData.grAttr);
                                 szName = Clamp(getDirData.szName);
                                 phmod = Clamp(getDirData.phmod);
                                 pIAT = Clamp(getDirData.pIAT);
                                 pINT = Clamp(getDirData.pINT);
                                 pBoundIAT = Clamp(getDirData.pBoundIAT);
                            }
                            catch (Exception)
                            {
                                // MaxValue in all six marks a failed read, kept apart from 0 for
                                // an absent descriptor.
                                grAttr = uint.MaxValue; szName = uint.MaxValue;
                                phmod = uint.MaxValue; pIAT = uint.MaxValue;
                                pINT = uint.MaxValue; pBoundIAT = uint.MaxValue;
                                PeStructErrors++;
                            }                            
                        }

                        // Null when there is no TLS directory; the four fields then stay 0.
                        IMAGE_TLS_DIRECTORY getTlsData = peFile.ImageTlsDirectory;

                        if (getTlsData != null)
                        {
                            try
                            {
                                 StartAddressOfRawData = Clamp(getTlsData.StartAddressOfRawData);
                                 EndAddressOfRawData = Clamp(getTlsData.EndAddressOfRawData);
                                 AddressOfIndex = Clamp(getTlsData.AddressOfIndex);
                                 AddressOfCallBacks = Clamp(getTlsData.AddressOfCallBacks);
                            }
                            catch (Exception)
                            {
                                StartAddressOfRawData = ulong.MaxValue; EndAddressOfRawData = ulong.MaxValue;
                                AddressOfIndex = ulong.MaxValue; AddressOfCallBacks = ulong.MaxValue;                                
                                PeStructErrors++;
                            }
                        }

                        // Null when there is no load config directory; its fields then stay 0.
                        IMAGE_LOAD_CONFIG_DIRECTORY getLoadconfigData = peFile.ImageLoadConfigDirectory;

                        if (getLoadconfigData != null)
                        {
                            try
                            {
                                  Size = Clamp(getLoadconfigData.Size);
                                  SecurityCookie = Clamp(getLoadconfigData.SecurityCookie);
                                  SEHandlerTable = Clamp(getLoadconfigData.SEHandlerTable);
                                  SEHandlerCount = Clamp(getLoadconfigData.SEHandlerCount);
                                  GuardCFCheckFunctionPointer = Clamp(getLoadconfigData.GuardCFCheckFunctionPointer);
                                  Reserved2 = Clamp(getLoadconfigData.Reserved2);
                                  GuardCFFunctionTable = Clamp(getLoadconfigData.GuardCFFunctionTable);
                                  GuardCFFunctionCount = Clamp(getLoadconfigData.GuardCFFunctionCount);
                                  GuardFlags = Clamp(getLoadconfigData.GuardFlags);
                            }
                            catch (Exception)
                            {
                                // Each field takes the MaxValue of its own type, so Size and
                                // GuardFlags get uint.MaxValue and the rest ulong.MaxValue.
                                Size = uint.MaxValue; SecurityCookie = ulong.MaxValue; SEHandlerTable = ulong.MaxValue; SEHandlerCount = ulong.MaxValue;
                                GuardCFCheckFunctionPointer = ulong.MaxValue; Reserved2 = ulong.MaxValue; GuardCFFunctionTable = ulong.MaxValue;
                                GuardCFFunctionCount = ulong.MaxValue; GuardFlags = uint.MaxValue; PeStructErrors++;                                
                            }
                        }

                // Reads the version resource from the path, separately from the PeFile parse. A
                // throw here reaches the outer catch and the report is never built.
                FileVersionInfo VersionInfoResult = FileVersionInfo.GetVersionInfo(filePath);

                // Each non-null field replaces its default and adds one to
                // HighestMetaConfidenceScore; an empty but non-null string still counts.
                if (VersionInfoResult.FileDescription != null)
                {
                    VersionFileDescription = VersionInfoResult.FileDescription;
                    HighestMetaConfidenceScore++;
                }

                if (VersionInfoResult.FileVersion != null)
                {
                    VersionFileVersion = VersionInfoResult.FileVersion;
                    HighestMetaConfidenceScore++;
                }

                if (VersionInfoResult.ProductName != null)
                {
                    VersionProductName = VersionInfoResult.ProductName;
                    HighestMetaConfidenceScore++;
                }

                if (VersionInfoResult.ProductVersion != null)
                {
                    VersionProductVersion = VersionInfoResult.ProductVersion;
                    HighestMetaConfidenceScore++;
                }

                if (VersionInfoResult.LegalCopyright != null)
                {
                    VersionLegalCopyright = VersionInfoResult.LegalCopyright;
                    HighestMetaConfidenceScore++;
                }

                if (VersionInfoResult.Language != null)
                {
                    VersionLanguage = VersionInfoResult.Language;
                    HighestMetaConfidenceScore++;
                }

                if (VersionInfoResult.OriginalFilename != null)
                {
                    VersionOriginalFilename = VersionInfoResult.OriginalFilename;
                    HighestMetaConfidenceScore++;
                }

                    // The report is only built when the parse reached this point. On an earlier
                    // exception, records stays empty.
                    BuildRecords();
                    // Set inside the using block once records is filled, so a waiting constructor
                    // never resumes before the report exists.
                    doneEvent.Set();
                }

                return true;
            }
            catch (Exception)
            {
                // Set on failure too, though the constructor skips its wait on a false result.
                doneEvent.Set();
                return false;
            }
        }

        /// <summary>
        /// Rebuilds records as a fixed block of label-plus-value lines, then a section of
        /// suspicious imports or CLR references, a section of filtered exports, and optionally
        /// sampled strings. Each section has a StringDecoder heading and GetString515 entries
        /// around it.
        /// </summary>
        private void BuildRecords()
        {
            // A null or empty filePath returns before records is replaced.
            if (string.IsNullOrEmpty(filePath)) { return; }

            // The user profile folder is replaced by a StringDecoder token in the path line.
            // String.Replace matches ordinally, so a path whose profile part differs only in
            // letter case stays as it is, and an empty profile path makes Replace throw
            // ArgumentException, which Analyze's catch absorbs.
            string targetPath_userName = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string targetPath_Anonym = filePath.Replace(targetPath_userName, StringDecoder.GetString733());

            // Applied before formatting so the hash line always has a value.
            if (string.IsNullOrEmpty(ImpHash)) { ImpHash = StringDecoder.GetString1132(); }

            // Replaced rather than cleared, so a list a caller already got from GetReport is not
            // changed by this call.
            records = new List<string>();
            // The order of this list is the report layout, so inserting or moving an entry shifts
            // every later line. Values are appended to their labels with ToString or string.Format
            // using StringDecoder format strings, and section slots with no header print 0.
            records.AddRange(new List<string>() {StringDecoder.GetString1133(),
                StringDecoder.GetString515(), StringDecoder.GetString1134()+targetPath_Anonym, StringDecoder.GetString1135()+Path.GetExtension(filePath).ToLower(), StringDecoder.GetString1136()+md5, StringDecoder.GetString1137()+size.ToString(), StringDecoder.GetString515(), StringDecoder.GetString1138(), StringDecoder.GetString515(),
                StringDecoder.GetString1139()+ImportsCheck.ToString(StringDecoder.GetString1140())+StringDecoder.GetString1141(), StringDecoder.GetString1142()+LastSectionEntropy.ToString(StringDecoder.GetString1140()), StringDecoder.GetString1143()+string.Format(StringDecoder.GetString1144(), S_OH_IAT_VirtAddr),
                StringDecoder.GetString1145()+ImpHash, StringDecoder.GetString1146()+ImportedFunctionsCount.ToString(), StringDecoder.GetString1147()+Sec1_Entropy.ToString(StringDecoder.GetString1140()), StringDecoder.GetString1148()+Sec2_Entropy.ToString(StringDecoder.GetString1140()), StringDecoder.GetString1149()+Sec3_Entropy.ToString(StringDecoder.GetString1140()),
                StringDecoder.LookupString1150()+Sec4_Entropy.ToString(StringDecoder.GetString1140()), StringDecoder.LookupString1151()+Sec5_Entropy.ToString(StringDecoder.GetString1140()), StringDecoder.LookupString1152()+Sec6_Entropy.ToString(StringDecoder.GetString1140()), StringDecoder.LookupString1153()+Sec7_Entropy.ToString(StringDecoder.GetString1140()), StringDecoder.LookupString1154()+Sec8_Entropy.ToString(StringDecoder.GetString1140()),
                StringDecoder.LookupString1155()+Sec9_Entropy.ToString(StringDecoder.GetString1140()), StringDecoder.LookupString1156()+Sec10_Entropy.ToString(StringDecoder.GetString1140()), StringDecoder.LookupString1157()+Sec11_Entropy.ToString(StringDecoder.GetString1140()), StringDecoder.LookupString1158()+FreeSpace.ToString(), StringDecoder.LookupString1159()+OverlayOffset.ToString(),
                StringDecoder.LookupString1160()+DebugDirectoryEntry0_SizeOfData.ToString(), StringDecoder.LookupString1161()+HasDynamicBase.ToString(), StringDecoder.LookupString1162()+NXBit.ToString(), StringDecoder.LookupString1163()+string.Format(StringDecoder.GetString1144(), Sec1_Characteristics), StringDecoder.LookupString1164()+string.Format(StringDecoder.GetString1144(), Sec2_Characteristics), StringDecoder.LookupString1165()+string.Format(StringDecoder.GetString1144(), Sec3_Characteristics),
                StringDecoder.LookupString1166()+string.Format(StringDecoder.GetString1144(), Sec4_Characteristics), StringDecoder.LookupString1167()+string.Format(StringDecoder.GetString1144(), Sec5_Characteristics), StringDecoder.LookupString1168()+string.Format(StringDecoder.GetString1144(), Sec6_Characteristics), StringDecoder.LookupString1169()+string.Format(StringDecoder.GetString1144(), Sec7_Characteristics), StringDecoder.LookupString1170()+string.Format(StringDecoder.GetString1144(), Sec8_Characteristics),
                StringDecoder.LookupString1171()+string.Format(StringDecoder.GetString1144(), Sec9_Characteristics), StringDecoder.LookupString1172()+string.Format(StringDecoder.GetString1144(), Sec10_Characteristics), StringDecoder.LookupString1173()+string.Format(StringDecoder.GetString1144(), Sec11_Characteristics), StringDecoder.LookupString1174()+S_OH_Debug_Size.ToString(),
                StringDecoder.LookupString1175()+string.Format(StringDecoder.GetString1144(), DebugDirectoryEntry0_Type), StringDecoder.LookupString1176()+string.Format(StringDecoder.GetString1144(), S_OH_ep), StringDecoder.LookupString1177()+string.Format(StringDecoder.LookupString1178(), S_OH_dllcharacteristics), StringDecoder.LookupString1179()+S_OH_ImportTable_Size.ToString(),
                StringDecoder.LookupString1180()+ResourcesName, StringDecoder.LookupString1181()+string.Format(StringDecoder.GetString1144(), S_OH_Debug_RVA), StringDecoder.LookupString1182()+S_OH_CertificateTable_Size.ToString(), StringDecoder.LookupString1183()+Sec1_VirtualSize.ToString(), StringDecoder.LookupString1184()+Sec1_SizeOfRawData.ToString(), StringDecoder.LookupString1185()+Sec2_VirtualSize.ToString(), StringDecoder.LookupString1186()+Sec2_SizeOfRawData.ToString(),
                StringDecoder.LookupString1187()+Sec3_VirtualSize.ToString(), StringDecoder.LookupString1188()+Sec3_SizeOfRawData.ToString(), StringDecoder.LookupString1189()+Sec4_VirtualSize.ToString(), StringDecoder.LookupString1190()+Sec4_SizeOfRawData.ToString(), StringDecoder.LookupString1191()+string.Format(StringDecoder.GetString1144(), S_OH_ImportTable_RVA), StringDecoder.LookupString1192()+Sec5_VirtualSize.ToString(), StringDecoder.LookupString1193()+Sec5_SizeOfRawData.ToString(),
                StringDecoder.LookupString1194()+Sec6_VirtualSize.ToString(), StringDecoder.LookupString1195()+Sec6_SizeOfRawData.ToString(), StringDecoder.LookupString1196()+SecurityExists.ToString(), StringDecoder.LookupString1197()+Sec7_VirtualSize.ToString(), StringDecoder.LookupString1198()+Sec7_SizeOfRawData.ToString(), StringDecoder.LookupString1199()+Sec8_VirtualSize.ToString(), StringDecoder.LookupString1200()+Sec8_SizeOfRawData.ToString(),
                StringDecoder.LookupString1201()+Sec9_VirtualSize.ToString(), StringDecoder.LookupString1202()+Sec9_SizeOfRawData.ToString(), StringDecoder.LookupString1203()+Sec10_VirtualSize.ToString(), StringDecoder.LookupString1204()+Sec10_SizeOfRawData.ToString(), StringDecoder.LookupString1205()+Sec11_VirtualSize.ToString(), StringDecoder.LookupString1206()+Sec11_SizeOfRawData.ToString(), StringDecoder.LookupString1207()+S_OH_ResourceTable_Size.ToString(),
                StringDecoder.LookupString1208()+FormatTimeStamp(S_Header_TimeDateStamp), StringDecoder.LookupString1209()+size.ToString(), StringDecoder.LookupString1210()+S_OH_TLSTable_Size.ToString(), StringDecoder.LookupString1211()+Size.ToString(), StringDecoder.LookupString1212()+S_Header_NumberOfSections.ToString(), StringDecoder.LookupString1213()+S_OH_ExceptionTable_Size.ToString(),
                StringDecoder.LookupString1214()+S_OH_BaseRelocationTable_Size.ToString(), StringDecoder.LookupString1215()+S_OH_ExportTable_Size.ToString(), StringDecoder.LookupString1216()+ExportedFunctionsCount.ToString(), StringDecoder.LookupString1217()+string.Format(StringDecoder.GetString1144(), S_OH_ResourceTable_RVA), StringDecoder.LookupString1218()+string.Format(StringDecoder.GetString1144(), S_OH_ExportTable_RVA),
                StringDecoder.LookupString1219()+string.Format(StringDecoder.GetString1144(), S_OH_TLSTable_RVA), StringDecoder.LookupString1220()+string.Format(StringDecoder.LookupString1178(), S_Header_Characteristics), StringDecoder.LookupString1221()+Characteristics_IMAGE_FILE_BYTES_REVERSED_HI.ToString(), StringDecoder.LookupString1222()+S_OH_size_image.ToString(), StringDecoder.LookupString1223()+string.Format(StringDecoder.GetString1144(), GuardFlags),
                StringDecoder.LookupString1224()+S_OH_size_headers.ToString(), StringDecoder.LookupString1225()+HighestMetaConfidenceScore.ToString(), StringDecoder.LookupString1226()+VersionFileDescription, StringDecoder.LookupString1227()+VersionOriginalFilename, StringDecoder.LookupString1228()+VersionProductName, StringDecoder.LookupString1229()+VersionLegalCopyright, StringDecoder.LookupString1230()+VersionLanguage, StringDecoder.LookupString1231()+S_OH_CLRRuntimeHeader_Size.ToString(),
                StringDecoder.LookupString1232()+string.Format(StringDecoder.GetString1144(), S_OH_checksum), StringDecoder.LookupString1233()+GetSubsystemName(S_OH_subsystem), StringDecoder.LookupString1234()+string.Format(StringDecoder.LookupString1235(), S_OH_image_base), StringDecoder.LookupString1236()+S_OH_img_ver_major.ToString(), StringDecoder.LookupString1237()+S_OH_img_ver_minor.ToString(), StringDecoder.LookupString1238()+S_OH_major_linker_ver.ToString(),
                StringDecoder.LookupString1239()+S_OH_minor_linker_ver.ToString(), StringDecoder.GetString515(), StringDecoder.LookupString1240(), StringDecoder.GetString515()});

            // Marks where the import section begins, so the check below can tell whether anything
            // was appended.
            int Export_PE_records_count = records.Count;

            // Suspicious import names are written in import order, duplicates included.
            if (AllSuspiciousApiPaths.Count > 0)
            { foreach (string suspiciousApi in AllSuspiciousApiPaths) { records.Add(suspiciousApi); } }

            // Only images whose CLR runtime header size is exactly 72 get their referenced names
            // from AssemblyScanner, which is given the path rather than the parsed PeFile.
            if (S_OH_CLRRuntimeHeader_Size == 72)
            { foreach (string import_full_path in AssemblyScanner.CollectReferencedNames(filePath)) { records.Add(import_full_path); } }

            // When neither list added a line, one StringDecoder line is written so the section is
            // never empty.
            if (records.Count == Export_PE_records_count) { records.Add(StringDecoder.LookupString1241()); }

            records.Add(StringDecoder.GetString515()); records.Add(StringDecoder.LookupString1242()); records.Add(StringDecoder.GetString515());

            // Filtered export names, or a single StringDecoder line when none matched.
            if (ExportedFunctionsSigsFound.Count > 0)
            {
                foreach (string exportName in ExportedFunctionsSigsFound) { records.Add(exportName); }
            }
            else { records.Add(StringDecoder.LookupString1243()); }

            records.Add(StringDecoder.GetString515());

            // The strings block appears only for a positive returnStrings; levels other than 1 and
            // 2 get the heading and closing entry with nothing between.
            if (returnStrings > 0)
            {
                records.Add(StringDecoder.LookupString1244()); records.Add(StringDecoder.GetString515());
                // SelectDistinct keeps the first of each group of near-identical strings, up to
                // 100 here and 500 for level 2, using an edit distance of 5 as the closeness
                // limit.
                if (returnStrings == 1) { records.AddRange(SelectDistinct(AllImportPaths, 100, 5)); }
                if (returnStrings == 2) { records.AddRange(SelectDistinct(AllImportPaths, 500, 5)); }
                records.Add(StringDecoder.GetString515());
            }
        }

        /// <summary>
        /// Maps null to DBNull.Value, the value ADO.NET uses for a database NULL, and passes any
        /// other object through unchanged.
        /// </summary>
        internal static object ToDbValue(object value)
        {
            if (value != null) { return value; } else { return DBNull.Value; }
        }

        /// <summary>
        /// Bounds-checks a byte range for ComputeEntropy: uint.MaxValue as length means up to the
        /// end, other lengths are trimmed to the bytes left, and an empty buffer, a start at or
        /// past the end, or a zero length return 0 and count an error. Example: a 0x1000-byte
        /// buffer with start 0xF00 and length 0x400 measures the last 0x100 bytes.
        /// </summary>
        private float CalculateEntropy(byte[] data, uint start = 0, uint length = uint.MaxValue)
        {
            if (data == null || data.Length == 0) { PeStructErrors++; return 0f; }
            if (start >= data.Length) { PeStructErrors++; return 0f; }

            // The subtraction cannot go negative because start < data.Length was checked just
            // above.
            uint total = (uint)(data.Length - start);
            uint len = (length == uint.MaxValue) ? total : Math.Min(length, total);
            if (len == 0) { PeStructErrors++; return 0f; }

            return ComputeEntropy(data, start, len);
        }

        /// <summary>
        /// Shannon entropy in bits per byte: a 256-slot histogram of the range, then the sum of
        /// -p·log2(p) over byte values that occur. It runs from 0 for one repeated value to 8 when
        /// all 256 values are equally common. Example: the bytes 41 41 42 42 give p = 0.5 twice and
        /// an entropy of 1.
        /// </summary>
        private float ComputeEntropy(byte[] data, uint start, uint length)
        {
            // The int cast holds because CalculateEntropy never passes more bytes than the array
            // has.
            int len = (int)length;
            long[] counts = new long[256];

            for (int i = 0; i < len; i++)
            {
                byte b = data[start + i];
                counts[b]++;
            }

            double entropy = 0.0;
            for (int i = 0; i < 256; i++)
            {
                // Skipping zero counts avoids 0 × log2(0), which evaluates to NaN in double
                // arithmetic.
                if (counts[i] == 0) { continue; }
                double p = (double)counts[i] / len;
                entropy -= p * Math.Log(p, 2);
            }

            return (float)entropy;
        }

        /// <summary>
        /// Greedy, in source order: a candidate is dropped when any kept string is fewer than
        /// maxDistance edits away, and the scan stops once maxResults strings are kept. Example
        /// with maxDistance 5: after keeping "GetModuleHandleA", "GetModuleHandleW" at distance 1
        /// is dropped while "CreateFileW" is kept.
        /// </summary>
        private List<string> SelectDistinct(List<string> sourceApis, int maxResults, int maxDistance = 5)
        {
            List<string> picked = new List<string>();

            foreach (string candidate in sourceApis)
            {
                if (picked.Count >= maxResults) { break; }
                // Each candidate is compared with every kept string, so the cost grows with the
                // kept count times the product of the string lengths.
                if (picked.Any(p => LevenshteinDistance(p, candidate) < maxDistance)) { continue; }
                picked.Add(candidate);
            }

            return picked;
        }

        /// <summary>
        /// Edit distance: dist[i, j] is the fewest single-character inserts, deletes or
        /// substitutions turning the first i characters of source into the first j of target.
        /// Example: "kitten" to "sitting" gives 3.
        /// </summary>
        private int LevenshteinDistance(string source, string target)
        {
            // Equal text, including two nulls, gives 0 without building the table.
            if (source == target) { return 0; }

            // A null or empty side costs the other side's length; an empty source against a null
            // target gives 0 through the ?? fallback.
            if (string.IsNullOrEmpty(source)) { return target?.Length ?? 0; }
            if (string.IsNullOrEmpty(target)) { return source.Length; }

            int[,] dist = new int[source.Length + 1, target.Length + 1];
            // The first column and row are the cost of building a prefix from nothing, one edit
            // per character.
            for (int i = 0; i <= source.Length; i++) { dist[i, 0] = i; }
            for (int j = 0; j <= target.Length; j++) { dist[0, j] = j; }

            for (int i = 1; i <= source.Length; i++)
            {
                for (int j = 1; j <= target.Length; j++)
                {
                    int cost = (source[i - 1] == target[j - 1]) ? 0 : 1;
                    // Takes the cheapest of deletion, insertion and substitution, the last being
                    // free when the two characters match.
                    dist[i, j] = Math.Min(Math.Min(dist[i - 1, j] + 1, dist[i, j - 1] + 1), dist[i - 1, j - 1] + cost);
                }
            }

            return dist[source.Length, target.Length];
        }

        /// <summary>
        /// Each flag is true when its mask bit is set in the value. Example: 0x0140 sets
        /// HasDynamicBase and NXBit and leaves the other six false.
        /// </summary>
        private void SetDllCharacteristics(int dllcharacteristics)
        {
            try
            {
                HasDynamicBase = ((dllcharacteristics & 0x0040) != 0);
                ForceIntegrity = ((dllcharacteristics & 0x0080) != 0);
                NXBit = ((dllcharacteristics & 0x0100) != 0);
                AppContainer = ((dllcharacteristics & 0x0200) != 0);
                SEH = ((dllcharacteristics & 0x0400) != 0);
                NoBind = ((dllcharacteristics & 0x0800) != 0);
                IsDriver = ((dllcharacteristics & 0x2000) != 0);
                OnlyAddressesBelow2GB = ((dllcharacteristics & 0x8000) != 0);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Searches the top-level resource entries for the first ID entry whose resolved name
        /// equals a StringDecoder string and hands it to ParseResourceEntry; named entries are
        /// skipped. Separate StringDecoder strings are returned when no entry matches and when the
        /// directory is missing.
        /// </summary>
        private string GetResourcesName(PeFile getData)
        {
            IMAGE_RESOURCE_DIRECTORY rsrcSectStruct = getData.ImageResourceDirectory;

            if (rsrcSectStruct != null)
            {
                foreach (IMAGE_RESOURCE_DIRECTORY_ENTRY entry in rsrcSectStruct.DirectoryEntries)
                {
                    if (((entry.IsIdEntry) && (Utility.ResolveResourceId(entry.ID).Equals(StringDecoder.LookupString1245())))) { return ParseResourceEntry(entry, getData); }
                }
                return StringDecoder.LookupString1246();
            }
            else { return StringDecoder.GetString1130(); }
        }

        /// <summary>
        /// Walks one resource subtree depth first. A data entry at this level ends the walk with
        /// its result, while a subdirectory's result is stored and the loop goes on, so the last
        /// subdirectory walked decides unless a data entry at this level returns first.
        /// </summary>
        private string ParseResourceEntry(IMAGE_RESOURCE_DIRECTORY_ENTRY entry, PeFile getData)
        {
            // Returned when the entry has no children, or when nothing below changes it.
            string resIcon = StringDecoder.LookupString1247();
           
            if (entry.ResourceDirectory.DirectoryEntries != null)
            {
                foreach (IMAGE_RESOURCE_DIRECTORY_ENTRY e1 in entry.ResourceDirectory.DirectoryEntries)
                {
                    if (e1.ResourceDirectory != null)
                    {
                        // Recursion depth follows the nesting of resource directories in the file.
                        resIcon = ParseResourceEntry(e1, getData);
                    }
                    else if (e1.ResourceDataEntry != null)
                    {
                        byte[] sectionDataDump;

                        uint? rawOffset;
                        try
                        {
                            // Turns the data entry's RVA into a file offset using the section
                            // table; null means no section covers it.
                            rawOffset = Utility.SafeRVAtoFileMapping(
                                e1.ResourceDataEntry.OffsetToData,
                                getData.ImageSectionHeaders);

                            // Both this null case and the catch below return the same string, so
                            // the result does not tell an unmapped RVA from a failed copy.
                            if (rawOffset == null) { return StringDecoder.LookupString1248(); }

                            sectionDataDump = new byte[e1.ResourceDataEntry.Size1 - 1 + 1];
                            // Array.Copy throws when the offset plus the entry's size runs past
                            // the end of Buff, which the catch below turns into the read-failure
                            // string.
                            Array.Copy(getData.Buff, rawOffset.Value, sectionDataDump, 0, sectionDataDump.Length);
                        }
                        catch
                        {
                            return StringDecoder.LookupString1248();
                        }

                        // Decoded as UTF-8 whatever the data holds; invalid byte runs become
                        // U+FFFD, so the substring tests below only see text that survives that
                        // decoding.
                        string resource = Encoding.UTF8.GetString(sectionDataDump);

                        // Counting runs only when the marker string is present; otherwise a
                        // different StringDecoder string is returned.
                        if (resource.Contains(StringDecoder.LookupString1249()))
                        {
                            resIcon = StringDecoder.LookupString1250();
                            string chkDisk01 = StringDecoder.LookupString1251();
                            // Counts occurrences by length difference: removing every match
                            // shortens the text by count × pattern length. Example: 100 characters
                            // shrinking to 85 after removing a 5-character pattern gives 3.
                            int chkDisk01_Num1 = (int)(((double)(resource.Length - resource.Replace(chkDisk01, string.Empty).Length) / chkDisk01.Length));
                            string chkDisk02 = StringDecoder.LookupString1250();
                            int chkDisk02_Num1 = (int)(((double)(resource.Length - resource.Replace(chkDisk02, string.Empty).Length) / chkDisk02.Length));
                            string chkDisk03 = StringDecoder.LookupString1252();
                            int chkDisk03_Num1 = (int)(((double)(resource.Length - resource.Replace(chkDisk03, string.Empty).Length) / chkDisk03.Length));

                            // The second pattern is the default. The third wins if it occurs more
                            // often than the second, and the first then wins over both if it also
                            // beats the second, even when the third is higher still. Example:
                            // counts 4, 2 and 6 for the first, second and third give the first.
                            if (chkDisk03_Num1 > chkDisk02_Num1) { resIcon = StringDecoder.LookupString1252(); }
                            if (chkDisk01_Num1 > chkDisk02_Num1) { resIcon = StringDecoder.LookupString1251(); }
                        }
                        else { resIcon = StringDecoder.LookupString1253(); }

                        // Returns on the first data entry, so later siblings at this level are
                        // never read.
                        return resIcon;
                    }
                }
            }

            // Reached when no data entry sits at this level: the default or the last
            // subdirectory's result.
            return resIcon;
        }

        /// <summary>
        /// Collects printable strings from every section's raw bytes into one list in section
        /// order. The same pattern list and uniq set are handed to every collector call across all
        /// sections.
        /// </summary>
        private static List<string> ExtractSectionStrings(PeFile peFyle)
        {
            // A PeFile with no buffer or section table gives an empty list instead of throwing.
            if (peFyle?.Buff == null || peFyle.ImageSectionHeaders == null)
            {
                return new List<string>();
            }

            List<string> pattern = new List<string>();
            HashSet<string> uniq = new HashSet<string>();

            foreach (IMAGE_SECTION_HEADER imSecHdr in peFyle.ImageSectionHeaders)
            {
                // Sections with no raw data, or whose data starts at offset 0, exist only in
                // memory and are skipped, as are sections that start past the end of a truncated
                // file. A section running past the end is read up to the end.
                if (imSecHdr.SizeOfRawData == 0u || imSecHdr.PointerToRawData == 0u || imSecHdr.PointerToRawData >= peFyle.Buff.Length) { continue; }

                // Example: Buff.Length 0x1000, PointerToRawData 0xE00 and SizeOfRawData 0x400 give
                // 0x200 bytes, the part that exists in the file.
                long available = Math.Min((long)imSecHdr.SizeOfRawData, peFyle.Buff.Length - (long)imSecHdr.PointerToRawData);
                // available is at most Buff.Length, so the allocation is never larger than the
                // file buffer.
                byte[] sectionDataDump = new byte[available];

                Array.Copy(peFyle.Buff, (long)imSecHdr.PointerToRawData, sectionDataDump, 0, available);

                // Both collectors append to pattern, so a section's ASCII strings precede its
                // UTF-16 ones.
                AssemblyNameFilter.CollectAsciiStrings(sectionDataDump, pattern, uniq);
                AssemblyNameFilter.CollectUnicodeStrings(sectionDataDump, pattern, uniq);
            }
           
            return pattern;
        }

        /// <summary>
        /// Treats the file header stamp as seconds since the Unix epoch in UTC. Every uint value
        /// lies within DateTimeOffset's range, so the catch is reached only if formatting with the
        /// StringDecoder format string throws.
        /// </summary>
        private string FormatTimeStamp(uint timeDateStamp)
        {
                try
                {
                    DateTimeOffset unixDate = DateTimeOffset.FromUnixTimeSeconds(timeDateStamp);
                    return unixDate.ToString(StringDecoder.GetString5());
                }
                catch { return StringDecoder.LookupString1254(); }
        }

        private short Clamp(short num) { if (num > short.MaxValue) { PeStructErrors++; return short.MaxValue; } else { return num; } }
        private ushort Clamp(ushort num) { if (num > ushort.MaxValue) { PeStructErrors++; return ushort.MaxValue; } else { return num; } }
        private int Clamp(int num) { if (num > int.MaxValue) { PeStructErrors++; return int.MaxValue; } else { return num; } }
        private uint Clamp(uint num) { if (num > uint.MaxValue) { PeStructErrors++; return uint.MaxValue; } else { return num; } }
        private long Clamp(long num) { if (num > long.MaxValue) { PeStructErrors++; return long.MaxValue; } else { return num; } }
        private ulong Clamp(ulong num) { if (num > ulong.MaxValue) { PeStructErrors++; return ulong.MaxValue; } else { return num; } }

        /// <summary>
        /// Maps optional header Subsystem codes to StringDecoder names. Codes not listed, such as
        /// 4, 6, 8 and 15, fall to the default, which returns the same string as code 0.
        /// </summary>
        private string GetSubsystemName(ushort subsystem)
        {
            switch (subsystem)
            {
                case (0): return StringDecoder.LookupString1255();
                case (1): return StringDecoder.LookupString1256();
                case (2): return StringDecoder.LookupString1257();
                case (3): return StringDecoder.LookupString1258();
                case (5): return StringDecoder.LookupString1259();
                case (7): return StringDecoder.LookupString1260();
                case (9): return StringDecoder.LookupString1261();
                case (10): return StringDecoder.LookupString1262();
                case (11): return StringDecoder.LookupString1263();
                case (12): return StringDecoder.LookupString1264();
                case (13): return StringDecoder.LookupString1265();
                case (14): return StringDecoder.LookupString1266();
                case (16): return StringDecoder.LookupString1267();
                default: return StringDecoder.LookupString1255();
            }
        }

        /// <summary>
        /// There is no finalizer, so cleanup happens only when Dispose is called.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call returns at once.
            if (disposed)
                return;

            if (disposing)
            {
                // The report lives in the static records list, which Dispose does not touch, so
                // GetReport still returns it afterwards.
                doneEvent?.Close();

                // Clearing the field lets the parsed buffer be collected even while this instance
                // stays referenced.
                if (peFile != null)
                {
                    peFile.Dispose();
                    peFile = null;
                }

                // BuildRecords copied these items into records, so emptying the lists does not
                // shorten the report.
                AllImportPaths?.Clear();
                AllSuspiciousApiPaths?.Clear();
                ExportedFunctionsSigsFound?.Clear();
            }

            // Set even when disposing is false, so a later Dispose(true) does no cleanup.
            disposed = true;
        }
    }
}
