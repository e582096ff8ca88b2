// Stand-in for the assembly browser: reads an assembly's name and the types it defines from its
// metadata, without loading it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;

namespace Alachisoft.NCache.Common.AssemblyBrowser
{
    /// <summary>
    /// An assembly's full name and types.
    /// </summary>
    public class AssemblyDef
    {
        public string FullName { get; private set; }

        /// <summary>
        /// The full names of the types it defines (nested types as Outer+Inner).
        /// </summary>
        public string[] Types { get; private set; }

        /// <summary>
        /// Throws when the file is missing or is no .NET assembly.
        /// </summary>
        public static AssemblyDef LoadAssembly(string path)
        {
            using (PEReader pe = new PEReader(File.OpenRead(path)))
            {
                if (!pe.HasMetadata)
                {
                    throw new BadImageFormatException("'" + path + "' is not a .NET assembly.");
                }
                MetadataReader reader = pe.GetMetadataReader();
                return new AssemblyDef
                {
                    FullName = AssemblyName.GetAssemblyName(path).FullName,
                    Types = reader.TypeDefinitions.Select(h => Name(reader, reader.GetTypeDefinition(h))).ToArray()
                };
            }
        }

        private static string Name(MetadataReader reader, TypeDefinition type)
        {
            string name = reader.GetString(type.Name);
            if (type.GetDeclaringType().IsNil)
            {
                string ns = reader.GetString(type.Namespace);
                return ns.Length == 0 ? name : ns + "." + name;
            }
            return Name(reader, reader.GetTypeDefinition(type.GetDeclaringType())) + "+" + name;
        }
    }
}
