/*
 * Stand-in for PluginManager of the maker's shared library VideoOS.CommonUtility.Plugin: loads the
 * assemblies of a folder and creates an instance of each public class that implements a given
 * interface.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace VideoOS.CommonUtility.Plugin
{
    /// <summary>
    /// Finds and creates plug-ins: the public, non-abstract classes with a public parameterless
    /// constructor that implement a given interface.
    /// </summary>
    public static class PluginManager
    {
        private static readonly ArrayList _loadedPlugins = new ArrayList();

        /// <summary>
        /// The plug-in instances created so far.
        /// </summary>
        public static ICollection LoadedPlugins
        {
            get { lock (_loadedPlugins) return (ICollection)_loadedPlugins.Clone(); }
        }

        /// <summary>
        /// Loads the files of a folder that match a pattern (e.g. "*.dll") and creates the plug-ins
        /// of the given interface type they hold.
        /// </summary>
        /// <param name="folder">The folder to search.</param>
        /// <param name="pattern">The file name pattern.</param>
        /// <param name="pluginType">The interface (or base class) that plug-ins implement.</param>
        /// <param name="includeSubfolders">Whether the subfolders are searched too.</param>
        /// <param name="throwOnError">Whether a file that fails to load, or a plug-in that fails to
        /// be created, stops the search with its exception; otherwise it is skipped.</param>
        /// <param name="clearLoaded">Whether the plug-ins loaded before are dropped first.</param>
        public static void LoadFromFolder(string folder, string pattern, Type pluginType, bool includeSubfolders, bool throwOnError, bool clearLoaded)
        {
            ArrayList found = new ArrayList();
            SearchOption option = includeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            foreach (string file in Directory.GetFiles(folder, pattern, option))
            {
                Type[] types;
                try
                {
                    types = GetTypes(Assembly.LoadFrom(file));
                }
                catch
                {
                    if (throwOnError)
                        throw;
                    continue;
                }
                foreach (Type type in types)
                {
                    if (type == null || !type.IsClass || !type.IsPublic || type.IsAbstract
                        || !pluginType.IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    try
                    {
                        found.Add(Activator.CreateInstance(type));
                    }
                    catch
                    {
                        if (throwOnError)
                            throw;
                    }
                }
            }
            lock (_loadedPlugins)
            {
                if (clearLoaded)
                    _loadedPlugins.Clear();
                _loadedPlugins.AddRange(found);
            }
        }

        private static Type[] GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // The types that did load are still usable.
                return e.Types;
            }
        }
    }
}
