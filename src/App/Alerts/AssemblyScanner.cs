/*
 * Reads a .NET assembly with Mono.Cecil and collects the names in it that AssemblyNameFilter
 * accepts. Two sources feed the set: the names of the assemblies the main module references, and,
 * for each P/Invoke method in every type, a string built from a decoded prefix, the native module
 * name, "!" and the entry point. Any exception while reading prints a console message and yields
 * an empty set, so an unreadable file and an assembly with no matches look the same to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Text;
using Mono.Cecil;

namespace App.Alerts
{
    internal static class AssemblyScanner
    {
        /// <summary>
        /// Results go into a HashSet, so a name produced by several references or several P/Invoke
        /// methods appears once.
        /// </summary>
        internal static HashSet<string> CollectReferencedNames(string path)
        {
            var found = new HashSet<string>();
            try
            {
                var resolver = new DefaultAssemblyResolver();
                // The resolver also searches the assembly's own folder, so Cecil can resolve
                // references that sit beside it when it needs to.
                resolver.AddSearchDirectory(Path.GetDirectoryName(path));
                var parameters = new ReaderParameters { AssemblyResolver = resolver };
                // The using block disposes the AssemblyDefinition, which releases the file before
                // the method returns.
                using (var assembly = AssemblyDefinition.ReadAssembly(path, parameters))
                {
                    var module = assembly.MainModule;

                    // Check referenced assemblies for suspicious names
                    foreach (var reference in module.AssemblyReferences)
                    {
                        var referenceName = reference.Name;
                        if (AssemblyNameFilter.Matches(referenceName)) found.Add(referenceName);
                    }
                    // Check for P/Invoke methods
                    foreach (var type in module.GetTypes()) {
                        foreach (var method in type.Methods.Where(m => m.HasPInvokeInfo)) {
                             // The name that gets tested is the decoded prefix joined to the
                             // DLL and the entry point named in the PInvokeInfo, not the managed
                             // method name, which may be anything.
                             var dllName = StringDecoder.GetString968() + method.PInvokeInfo.Module.Name + "!" + method.PInvokeInfo.EntryPoint;
                             if (AssemblyNameFilter.Matches(dllName)) found.Add(dllName);
                        }
                    }
                }
            }
            catch (BadImageFormatException)
            {
                // Cecil throws BadImageFormatException when the file is not a readable managed
                // image, for example a native binary.
                Console.WriteLine(StringDecoder.GetString969());
                return new HashSet<string>();
            }
            catch (FileNotFoundException ex)
            {
                Console.WriteLine(StringDecoder.GetString970() + ex.Message);
                return new HashSet<string>();
            }
            catch (Exception ex)
            {
                Console.WriteLine(StringDecoder.GetString971() + ex.Message);
                return new HashSet<string>();
            }
            // Reached only when the whole module was read without an exception.
            return found;
        }
    }
}
