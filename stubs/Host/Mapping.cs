// Stand-in for the host framework's application mapping, which modules fill in at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CALRIBEX.LANVARO.Mapping
{
    /// <summary>
    /// Collects what modules register at start: model types in a list, and icon libraries read as
    /// text from the calling assembly's embedded resources.
    /// </summary>
    public class ApplicationMappingConfiguration
    {
        public BrandingConfiguration Branding { get; } = new BrandingConfiguration();
        public ModelConfiguration Model { get; } = new ModelConfiguration();
    }

    public class BrandingConfiguration
    {
        /// <summary>
        /// The text of each icon library, by library name.
        /// </summary>
        public Dictionary<string, string> IconLibraries { get; } = new Dictionary<string, string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEmbeddedIconLibrary(string name, string path)
        {
            var assembly = Assembly.GetCallingAssembly();
            using (var stream = assembly.GetManifestResourceStream(path)
                ?? throw new InvalidOperationException($"Assembly {assembly.GetName().Name} has no embedded resource '{path}'."))
            using (var reader = new StreamReader(stream))
            {
                IconLibraries[name] = reader.ReadToEnd();
            }
        }
    }

    public class ModelConfiguration
    {
        public List<Type> Types { get; } = new List<Type>();

        public void RegisterType<T>()
        {
            Types.Add(typeof(T));
        }
    }
}
