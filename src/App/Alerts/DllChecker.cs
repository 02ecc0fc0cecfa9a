using System;
using System.Runtime.InteropServices;
using System.IO;

namespace App.Alerts
{
    /// <summary>
    /// Valida se um arquivo possui estrutura de Portable Executable (PE) válida
    /// 
    /// Opera lendo APENAS os cabeçalhos do arquivo (não carrega dados em memória)
    /// sizes típicos: DOS Header = 64 bytes, PE Headers = ~256 bytes
    /// </summary>
    internal class DllChecker
    {
        // Assinatura "MZ" - identifica arquivo executável MS-DOS
        private const ushort ImageDosSignature = 0x5A4D;

        // Assinatura "PE\0\0" - identifica cabeçalho Portable Executable
        private const uint ImageNtSignature = 0x00004550;

        // Tipo de máquina: x86 (32-bit Intel)
        private const ushort MachineI386 = 0x014C;

        // Tipo de máquina: IA64 (Itanium)
        private const ushort MachineIA64 = 0x0200;

        // Tipo de máquina: x64 (AMD64)
        private const ushort MachineAmd64 = 0x8664;

        // Assinatura para formato PE32 (32 bits)
        private const ushort Pe32Magic = 0x10B;

        // Assinatura para formato PE32+ (64 bits)
        private const ushort Pe32PlusMagic = 0x20B;

        // Atributo de arquivo para DLL (Bit 13)
        private const ushort ImageFileDll = 0x2000;

        /// <summary>
        /// The constructor is private because all members are static and the class is used without
        /// an instance.
        /// </summary>
        private DllChecker()
        {
        }

        /// <summary>
        /// Valida se um arquivo possui estrutura PE válida (32 ou 64 bits)
        /// </summary>
        /// <param name="path">Caminho completo do arquivo a validar</param>
        /// <returns>True se arquivo possui DOS Header e PE Header válidos e não é uma DLL</returns>
        internal static bool IsSupportedDllFile(string path)
        {
            // InvalidOperationException, which ReadStruct throws for short reads, and IOException
            // are translated into false.
            try
            {
                // Validação de parâmetro de entrada
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                    return false;

                // Lê cabeçalhos do arquivo em modo read-only
                using (FileStream stream = File.OpenRead(path))
                {
                    // Deslocamentos típicos:
                    // - DOS Header: offset 0x00
                    ImageDosHeader dosHeader = ReadDosHeader(stream);

                    // Valida: MZ Sig
                    if (dosHeader.Magic != ImageDosSignature)
                        return false;

                    // DOS Header indica o offset do PE Header; posiciona o stream nele
                    ImageNtHeadersBase imgNt = ReadNtHeaders(stream, dosHeader);

                    // Valida: PE Sig
                    if (imgNt.Signature != ImageNtSignature)
                        return false;

                    // Verifica se é uma DLL
                    if ((imgNt.FileHeader.Characteristics & ImageFileDll) != 0)
                        return false;

                    // Verifica a arquitetura:
                    // Se 32bits
                    if (imgNt.FileHeader.Machine == MachineI386)
                        return IsValidOptionalHeader(ReadNtHeaders32(stream, dosHeader));

                    // Ou se 64bits
                    if (imgNt.FileHeader.Machine == MachineIA64 || imgNt.FileHeader.Machine == MachineAmd64)
                        return IsValidOptionalHeader(ReadNtHeaders64(stream, dosHeader));

                    // Demais arquiteturas não são verificadas.
                    return true;
                }
            }
            catch (InvalidOperationException)
            {
                // Falha: leitura incompleta ou conversão de estrutura
                return false;
            }
            catch (IOException)
            {
                // A negative header offset fails the seek, and a file locked by another process
                // fails the open.
                return false;
            }
        }

        /// <summary>
        /// Valida se Optional Header está correto
        /// </summary>
        private static bool IsValidOptionalHeader(ImageNtHeaders32 headers)
        {
            // A 32-bit machine type is accepted only when the optional header carries the PE32
            // magic, so a mismatch between Machine and Magic is rejected.
            return headers.OptionalHeader.Magic == Pe32Magic;
        }

        /// <summary>
        /// Valida se Optional Header está correto
        /// </summary>
        private static bool IsValidOptionalHeader(ImageNtHeaders64 headers)
        {
            // A 64-bit machine type is accepted only with the PE32+ magic.
            return headers.OptionalHeader.Magic == Pe32PlusMagic;
        }

        /// <summary>
        /// Extrai DOS Header do arquivo (offset 0x00)
        /// </summary>
        private static ImageDosHeader ReadDosHeader(Stream stream)
        {
            // The DOS header is always read from offset 0, whatever the stream position was
            // before.
            stream.Seek(0, SeekOrigin.Begin);
            return ReadStruct<ImageDosHeader>(stream);
        }

        /// <summary>
        /// Navega para NT Header (posição especificada em DOS Header)
        /// </summary>
        private static ImageNtHeadersBase ReadNtHeaders(Stream stream, ImageDosHeader dosHeader)
        {
            // The stream is repositioned from the DOS header each time, so the reads do not depend
            // on where an earlier read left the stream.
            stream.Seek(dosHeader.NtHeaderOffset, SeekOrigin.Begin);
            return ReadStruct<ImageNtHeadersBase>(stream);
        }

        /// <summary>
        /// Extrai estrutura NT Header para arquivos de 32 bits
        /// Navega para a posição especificada em DOS Header
        /// </summary>
        private static ImageNtHeaders32 ReadNtHeaders32(Stream stream, ImageDosHeader dosHeader)
        {
            // This reads again from the same offset as the base read, because the first 24 bytes
            // are shared and only the optional header that follows differs.
            stream.Seek(dosHeader.NtHeaderOffset, SeekOrigin.Begin);
            return ReadStruct<ImageNtHeaders32>(stream);
        }

        /// <summary>
        /// Extrai estrutura NT Header para arquivos de 64 bits
        /// Navega para a posição especificada em DOS Header
        /// </summary>
        private static ImageNtHeaders64 ReadNtHeaders64(Stream stream, ImageDosHeader dosHeader)
        {
            // This reads again from the same offset as the base read; only the optional header
            // layout that follows differs from the 32-bit case.
            stream.Seek(dosHeader.NtHeaderOffset, SeekOrigin.Begin);
            return ReadStruct<ImageNtHeaders64>(stream);
        }

        /// <summary>
        /// Método genérico para ler estruturas do arquivo
        /// 
        /// - FileStream.Read() → Conversão de pos. do arq. para RAM (byte[])
        /// - Marshal.Copy() → Cópia dos bytes para memória não gerenciada
        /// - Marshal.PtrToStructure() → Conversão de bytes em struct C#
        /// </summary>
        private static T ReadStruct<T>(Stream stream) where T : struct
        {
            // The size comes from the marshalled layout, so adding, removing or resizing a struct
            // field changes how many bytes are consumed.
            int size = Marshal.SizeOf(typeof(T));
            IntPtr ptr = IntPtr.Zero;

            try
            {
                // The unmanaged buffer is needed because PtrToStructure reads from a pointer. It
                // is freed in finally whether or not the read or conversion throws.
                ptr = Marshal.AllocCoTaskMem(size);
                if (ptr == IntPtr.Zero)
                    throw new InvalidOperationException("Falha na alocação de memória");

                // The whole struct must be present in the file. A file shorter than the struct
                // throws instead of returning a partly zeroed header.
                var buffer = new byte[size];

                // Lê bytes do stream
                if (stream.Read(buffer, 0, size) != size)
                    throw new InvalidOperationException("Leitura incompleta da estrutura");

                // Copia bytes para o buffer não gerenciado
                Marshal.Copy(buffer, 0, ptr, size);

                // Converte buffer não gerenciado na estrutura tipada
                var assinatura = Marshal.PtrToStructure<T>(ptr);

                // retorna assinatura
                T? nullableResult = assinatura;
                // T is a non-nullable struct here, so wrapping it in T? always yields HasValue.
                if (!nullableResult.HasValue)
                    throw new InvalidOperationException("Conversão de estrutura falhou");

                return nullableResult.Value;
            }
            finally
            {
                // Garante de liberar buffer da RAM, em formato não gerenciado
                if (ptr != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(ptr);
            }
        }

        /// <summary>
        /// Fields are read in declaration order with sequential layout, so they must stay in
        /// on-disk order and width. The 14 ushorts, 2 uints, 2 ushorts, 5 uints and 1 int add up to
        /// 64 bytes.
        /// </summary>
        internal struct ImageDosHeader
        {
            internal ushort Magic;
            internal ushort CountBytesLastPage;
            internal ushort CountPages;
            internal ushort RelocationCount;
            internal ushort HeaderParagraphs;
            internal ushort MinExtraParagraphs;
            internal ushort MaxExtraParagraphs;
            internal ushort InitialStackSegment;
            internal ushort InitialStackPointer;
            internal ushort Checksum;
            internal ushort InitialInstructionPointer;
            internal ushort InitialCodeSegment;
            internal ushort RelocationTableOffset;
            internal ushort OverlayNumber;
            internal uint ReservedA;
            internal uint ReservedB;
            internal ushort OemId;
            internal ushort OemInfo;
            internal uint ReservedC;
            internal uint ReservedD;
            internal uint ReservedE;
            internal uint ReservedF;
            internal uint ReservedG;
            /// <summary>
            /// This field sits at byte 60 (0x3C), the last four bytes of the 64-byte header. Its
            /// value is the absolute file offset of the "PE\0\0" signature.
            /// </summary>
            internal int NtHeaderOffset;
        }

        // Estrutura de Header genérica (sempre 24 bytes)
        internal struct ImageNtHeadersBase
        {
            internal uint Signature;
            internal ImageFileHeader FileHeader;
        }

        // Estrutura NT Header para arquivos de 64 bits
        internal struct ImageNtHeaders64
        {
            internal uint Signature;
            internal ImageFileHeader FileHeader;
            /// <summary>
            /// This starts at offset 24, which is already 8-aligned, so the ulong fields add no
            /// padding before it.
            /// </summary>
            internal ImageOptionalHeader64 OptionalHeader;
        }

        // Assinatura de Optional Header para estrutura de 64 bits
        internal struct ImageOptionalHeader64
        {
            internal ushort Magic;
            internal byte MajorLinkerVersion;
            internal byte MinorLinkerVersion;
            internal uint SizeOfCode;
            internal uint SizeOfInitializedData;
            internal uint SizeOfUninitializedData;
            internal uint AddressOfEntryPoint;
            internal uint BaseOfCode;
            /// <summary>
            /// ImageBase and the four stack and heap sizes are 8 bytes wide here but 4 bytes in the
            /// 32-bit form. This gives 112 bytes against 96.
            /// </summary>
            internal ulong ImageBase;
            internal uint SectionAlignment;
            internal uint FileAlignment;
            internal ushort MajorOperatingSystemVersion;
            internal ushort MinorOperatingSystemVersion;
            internal ushort MajorImageVersion;
            internal ushort MinorImageVersion;
            internal ushort MajorSubsystemVersion;
            internal ushort MinorSubsystemVersion;
            internal uint Win32VersionValue;
            internal uint SizeOfImage;
            internal uint SizeOfHeaders;
            internal uint CheckSum;
            internal ushort Subsystem;
            internal ushort DllCharacteristics;
            internal ulong SizeOfStackReserve;
            internal ulong SizeOfStackCommit;
            internal ulong SizeOfHeapReserve;
            internal ulong SizeOfHeapCommit;
            internal uint LoaderFlags;
            internal uint NumberOfRvaAndSizes;
        }

        // Assinatura de estrutura de File Header
        internal struct ImageFileHeader
        {
            /// <summary>
            /// 2+2+4+4+4+2+2 gives 20 bytes. Machine and Characteristics are the only fields this
            /// check inspects.
            /// </summary>
            internal ushort Machine;
            internal ushort NumberOfSections;
            internal uint TimeDateStamp;
            internal uint PointerToSymbolTable;
            internal uint NumberOfSymbols;
            internal ushort SizeOfOptionalHeader;
            /// <summary>
            /// Bit 0x2000 marks a DLL. When it is set, the file is rejected before the machine type
            /// is looked at.
            /// </summary>
            internal ushort Characteristics;
        }

        // Estrutura NT Header para arquivos de 32 bits
        internal struct ImageNtHeaders32
        {
            internal uint Signature;
            internal ImageFileHeader FileHeader;
            internal ImageOptionalHeader32 OptionalHeader;
        }

        // Assinatura de Optional Header para estrutura de 32 bits
        internal struct ImageOptionalHeader32
        {
            internal ushort Magic;
            internal byte MajorLinkerVersion;
            internal byte MinorLinkerVersion;
            internal uint SizeOfCode;
            internal uint SizeOfInitializedData;
            internal uint SizeOfUninitializedData;
            internal uint AddressOfEntryPoint;
            internal uint BaseOfCode;
            /// <summary>
            /// BaseOfData exists only in the 32-bit form. Without it every later field would be
            /// misaligned by 4 bytes.
            /// </summary>
            internal uint BaseOfData;
            internal uint ImageBase;
            internal uint SectionAlignment;
            internal uint FileAlignment;
            internal ushort MajorOperatingSystemVersion;
            internal ushort MinorOperatingSystemVersion;
            internal ushort MajorImageVersion;
            internal ushort MinorImageVersion;
            internal ushort MajorSubsystemVersion;
            internal ushort MinorSubsystemVersion;
            internal uint Win32VersionValue;
            internal uint SizeOfImage;
            internal uint SizeOfHeaders;
            internal uint CheckSum;
            internal ushort Subsystem;
            internal ushort DllCharacteristics;
            internal uint SizeOfStackReserve;
            internal uint SizeOfStackCommit;
            internal uint SizeOfHeapReserve;
            internal uint SizeOfHeapCommit;
            internal uint LoaderFlags;
            internal uint NumberOfRvaAndSizes;
        }
    }
}
