using System.IO;
using System.Reflection;

/// <summary>
/// Loads an assembly that this library carries as a manifest resource of the given name; null
/// when there is no such resource.
/// </summary>
internal static class AssemblyLoader
{
    internal static Assembly LoadAssembly(string resourceName)
    {
        using (Stream stream = typeof(AssemblyLoader).Assembly.GetManifestResourceStream(resourceName))
        {
            if (stream == null)
            {
                return null;
            }
            MemoryStream bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return Assembly.Load(bytes.ToArray());
        }
    }
}
