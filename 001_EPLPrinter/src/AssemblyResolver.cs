/*
 * Resolves assemblies that this assembly requests but the runtime cannot find, once
 * RegisterResolver has hooked the current AppDomain's AssemblyResolve event. A request that passes
 * the requester and reentrancy checks looks up its name in a map built lazily from one StringTable
 * entry. The matching AssemblyEntry then loads the assembly and caches it, and names that share an
 * entry share that cached result.
 */
using System;

internal static partial class AssemblyResolver
{
    private static readonly System.Reflection.Assembly ThisAssembly;
    /// <summary>
    /// Written once by InitAssemblyDic and only read afterwards; volatile so a thread that sees it
    /// non-null also sees the fully filled dictionary.
    /// </summary>
    private static volatile System.Collections.Generic.Dictionary<string, AssemblyEntry> AssemblyDic;
    /// <summary>
    /// Per-thread guard that is true while ResolveLibrary runs, so a resolve event raised by the
    /// load itself returns null instead of recursing.
    /// </summary>
    [ThreadStatic]
    private static bool Active;

    static AssemblyResolver()
    {
        ThisAssembly = typeof(AssemblyResolver).Assembly;
    }

    internal static void RegisterResolver()
    {
        AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static System.Reflection.Assembly OnAssemblyResolve(
        object sender,
        ResolveEventArgs e
    )
    {
        // Requests from any other assembly return null, leaving them to other handlers or the
        // runtime.
        if ((object)e.RequestingAssembly != (object)ThisAssembly)
        {
            return null;
        }

        if (Active)
        {
            return null;
        }
        return ResolveLibrary(e.Name);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static System.Reflection.Assembly ResolveLibrary(string libraryName)
    {
        Active = true;
        try
        {
            InitAssemblyDic();
            if (!AssemblyDic.TryGetValue(libraryName, out AssemblyEntry data))
            {
                return null;
            }

            return data.Retrieve();
        }
        finally
        {
            // Reset in finally so a load that throws does not leave the guard set and block later
            // resolves on this thread.
            Active = false;
        }
    }

    private static void InitAssemblyDic()
    {
        if (AssemblyDic == null)
        {
            lock (ThisAssembly)
            {
                // Second check under the lock, so a thread that waited on the lock does not
                // rebuild a map another thread already published.
                if (AssemblyDic == null)
                {
                    var raw = StringTable.Get(1869734785);
                    // Entries are split on ':' and fields on '|'; the first field is the load data
                    // and every later field is a name for it, so "X|A|B:Y|C" maps A and B to entry
                    // X and maps C to entry Y.
                    var parts = raw.Split(':');
                    // With the ordinal comparer a name matches only if it is exactly the string
                    // the event supplies, case included.
                    var dic = new System.Collections.Generic.Dictionary<string, AssemblyEntry>(
                        1,
                        StringComparer.Ordinal
                    );

                    for (int i = 0; i < parts.Length; ++i)
                    {
                        var values = parts[i].Split('|');
                        var data = new AssemblyEntry(values[0]);

                        for (int j = 1; j < values.Length; ++j)
                        {
                            // Add throws if a name appears twice anywhere in the table.
                            dic.Add(values[j], data);
                        }
                    }
                    // Published only after it is complete, so readers never see a partly filled
                    // map.
                    AssemblyDic = dic;
                }
            }
        }
    }

    private sealed partial class AssemblyEntry
    {
        private readonly string assDllData;
        private volatile System.Reflection.Assembly assembly;

        internal AssemblyEntry(string dllData)
        {
            assDllData = dllData;
        }

        /// <summary>
        /// Loads the assembly once and keeps it for later requests.
        /// </summary>
        internal System.Reflection.Assembly Retrieve()
        {
            // Not locked, so two threads can both load the assembly and the last write wins.
            if (assembly == null)
            {
                assembly = Retrieve(assDllData);
            }
            return assembly;
        }

        private static System.Reflection.Assembly Retrieve(string dataStr)
        {
            // Assembly.Load is used on the same string when AssemblyLoader returns null.
            return AssemblyLoader.LoadAssembly(dataStr) ?? System.Reflection.Assembly.Load(dataStr);
        }
    }
}
