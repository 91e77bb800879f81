/*
 * Calls a public static method of another plug-in assembly that is picked at run time. Call
 * resolves the loaded assembly and the assembly holding the type through Find, which reuses an
 * assembly already in the application domain or else loads the named DLL, looking first beside
 * this library and then beside the caller. The method is matched only by its name and argument
 * count.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace MELMEVEX_Core.ApiCaller
{
    /// <summary>
    /// Runs a public static method of another plug-in assembly by name.
    /// </summary>
    public static class ProxyApiCaller
    {
        /// <summary>
        /// Loads assemblyName (already loaded, or assemblyName.dll beside this library or beside the
        /// calling plug-in), then calls typeName.method(args) in the assembly named proxy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object Call(string assemblyName, string proxy, string typeName, string method, object[] args)
        {
            // NoInlining keeps this frame, so the calling assembly is the plug-in that called
            // Call.
            Assembly caller = Assembly.GetCallingAssembly();
            Assembly loaded = Find(assemblyName, caller);
            // When proxy names the same assembly (case ignored), the assembly already found is
            // reused instead of searched again.
            Assembly home = string.Equals(proxy, assemblyName, StringComparison.OrdinalIgnoreCase) ? loaded : Find(proxy, caller);
            Type type = home.GetType(typeName, true);
            int count = args?.Length ?? 0;
            MethodInfo target = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == count)
                ?? throw new MissingMethodException(typeName, method);
            try
            {
                return target.Invoke(null, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // Rethrows the invoked method's own exception with its original stack trace
                // instead of the reflection wrapper.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static Assembly Find(string name, Assembly caller)
        {
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (loaded != null) return loaded;
            string file = new[] { typeof(ProxyApiCaller).Assembly, caller }
                .Select(a => Path.Combine(Path.GetDirectoryName(a.Location), name + ".dll"))
                .FirstOrDefault(File.Exists)
                ?? throw new FileNotFoundException("The plug-in assembly " + name + " was not found.", name + ".dll");
            return Assembly.LoadFrom(file);
        }
    }
}
