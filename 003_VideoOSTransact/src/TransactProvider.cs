using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using VideoOS.Transact.Util;

namespace VideoOS.Transact
{
	/// <summary>
    /// A list of providers
	/// </summary>
	public class TransactProviders : MarshalByRefObject, ITransactProviders
	{
        private ArrayList _list = new ArrayList();
        private Hashtable _nameList = CollectionsUtil.CreateCaseInsensitiveHashtable();
        private Hashtable _idList = new Hashtable();
		
        /// <summary>
        /// Default collection indexer
        /// </summary>
        public ITransactProvider this[int index]
        {
            get { return _list[index] as ITransactProvider; }
        }
        /// <summary>
        /// Indexer for a specific Provider by name
        /// </summary>
        public ITransactProvider this[string name]
        {
            get { return _nameList[name] as ITransactProvider; }
        }
        /// <summary>
        /// Indexer for a specific Provider by Id
        /// </summary>
        public ITransactProvider this[System.Guid id]
        {
            get { return _idList[id] as ITransactProvider; }
        }
        /// <summary>
        /// Find a specific provider
        /// </summary>
        /// <param name="provider">The provider to find</param>
        /// <returns>true, if found</returns>
        public Boolean Contains(ITransactProvider provider)
        {
            return _list.Contains(provider);
        }
        /// <summary>
        /// Get the index of a specific provider
        /// </summary>
        /// <param name="provider">The provider to find</param>
        /// <returns>index</returns>
        public int IndexOf(ITransactProvider provider)
        {
            return _list.IndexOf(provider);
        }
        /// <summary>
        /// Get the index of a specific provider
        /// </summary>
        /// <param name="name">Name</param>
        /// <returns>index</returns>
        public int IndexOf(string name)
        {
            return _list.IndexOf(_nameList[name]);
        }
        /// <summary>
        /// Get the index of a specific provider
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>index</returns>
        public int IndexOf(System.Guid id)
        {
            return _list.IndexOf(_idList[id]);
        }
        int IList.Add(object value)
		{
            return Add(value as ITransactProvider);
		}
        internal int Add(ITransactProvider provider)
        {
            if (provider == null || _nameList.ContainsKey(provider.Name) || _idList.ContainsKey(provider.Id))
                throw new ArgumentException();
            _nameList[provider.Name] = provider;
            _idList[provider.Id] = provider;
            return _list.Add(provider);
        }
        void IList.Clear()
        {
            _nameList.Clear();
            _idList.Clear();
            _list.Clear();
        }
        internal void Clear()
        {
            _nameList.Clear();
            _idList.Clear();
            _list.Clear();
        }
        bool IList.Contains(object value)
        {
            return _list.Contains(value);
        }
        int IList.IndexOf(object value)
        {
            throw new System.Exception("The method or operation is not implemented."); 
        }
        void IList.Insert(int index, object value)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
        internal void Insert(int index, ITransactProvider provider)
        {
            if (provider == null || _nameList.ContainsKey(provider.Name) || _idList.ContainsKey(provider.Id))
                throw new ArgumentException();
            _nameList[provider.Name] = provider;
            _idList[provider.Id] = provider;
            _list.Insert(index, provider);
        }
        bool IList.IsFixedSize
        {
            get { return false; }
        }
        bool IList.IsReadOnly
        {
            get { return true; }
        }
        void IList.Remove(object value)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
        internal void Remove(ITransactProvider provider)
        {
            if (provider == null || !_nameList.ContainsKey(provider.Name) || !_idList.ContainsKey(provider.Id))
                throw new ArgumentException();
            _nameList.Remove(provider.Name);
            _idList.Remove(provider.Id);
            _list.Remove(provider);
        }
        void IList.RemoveAt(int index)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
        internal void RemoveAt(int index)
        {
            ITransactProvider provider = (ITransactProvider)_list[index];
            _nameList.Remove(provider.Name);
            _idList.Remove(provider.Id);
            _list.RemoveAt(index);
        }
        object IList.this[int index]
        {
            get { return _list[index]; }
            set { throw new System.Exception("The method or operation is not implemented."); }
        }
        /// <summary>
        /// Copy this list to an array
        /// </summary>
        /// <param name="array">array to copy to</param>
        /// <param name="index">index to start at</param>
        public void CopyTo(Array array, int index)
        {
            _list.CopyTo(array, index);
        }
        /// <summary>
        /// Number of providers
        /// </summary>
        public int Count
        {
            get { return _list.Count; }
        }
        bool ICollection.IsSynchronized
        {
            get { return _list.IsSynchronized; }
        }
        object ICollection.SyncRoot
        {
            get { return _list.SyncRoot; }
        }
        /// <summary>
        /// Collection enumerator
        /// </summary>
        /// <returns>Enumerator</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }

    /// <summary>
	/// Provider Factory class for all provider handling and initializing
	/// </summary>
    public class TransactProviderFactory
	{
        private TransactProviderFactory(){}

        /// <summary>
        /// Create a provider from a type name
        /// </summary>
        /// <param name="server">Server the provider should attach to as parent</param>
        /// <param name="assemblyQualifiedName">Type name</param>
        /// <returns>The created provider or null</returns>
        public static ITransactProvider CreateProvider(ITransactServer server, string assemblyQualifiedName)
        {
            ITransactProvider provider = null;
            try
            {
                Type tp = Type.GetType(assemblyQualifiedName, true);
                provider = CreateSingletonProviderFromType(server, tp);
            }
            catch (Exception ex)
            {
                string logMsg = string.Format("Failed to create provider for '{0}'", assemblyQualifiedName);
                TransactLogger.LogException(logMsg, ex);
                provider = null;
            }
            return provider;
        }
        /// <summary>
        /// Create a provider from a type name and assembly
        /// </summary>
        /// <param name="server">Server the provider should attach to as parent</param>
        /// <param name="assembly">Assembly to search for type name</param>
        /// <param name="className">Type name</param>
        /// <returns>The created provider or null</returns>
        public static ITransactProvider CreateProvider(ITransactServer server, System.Reflection.Assembly assembly, string className)
        {
            ITransactProvider provider = null;

            try
            {
                Type tp = assembly.GetType(className);
                provider = CreateSingletonProviderFromType(server, tp);
            }
            catch (Exception ex)
            {
                string logMsg = string.Format("Failed to create provider for '{0}'", className);
                TransactLogger.LogException(logMsg, ex);
                provider = null;
            }
            return provider;
        }
        /// <summary>
        /// Get all providers
        /// </summary>
        /// <param name="server">Server the provider should attach to as parent</param>
        /// <param name="path">Path where all dll's can be found</param>
        /// <param name="includeSubFolders">Include subfolders</param>
        /// <returns>list of providers</returns>
        public static ITransactProviders GetProviders(ITransactServer server, string path, bool includeSubFolders)
        {   //include subfolders
            ITransactProviders all = GetProvidersFromOneFolder(server, path);
            if (includeSubFolders)
            {
                string[] subFolders = System.IO.Directory.GetDirectories(path);
                foreach (string subFolder in subFolders)
                {
                    ITransactProviders providers = GetProviders(server,subFolder, true);
                    foreach (ITransactProvider provider in providers)
                    {
                        try
                        {
                            all.Add(provider);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return all;
        }
        /// <summary>
        /// Get providers including subfolders
        /// </summary>
        /// <param name="server">Server the provider should attach to as parent</param>
        /// <param name="path">Path where all dll's can be found</param>
        /// <returns>list of providers</returns>
        public static ITransactProviders GetProviders(ITransactServer server, string path)
        {
            return GetProviders(server, path, true);
        }

        /// <summary>
        /// Get the ID from a provider class, if defined with the attribute
        /// </summary>
        /// <param name="tp">Type to find ID for</param>
        /// <returns>Id as a Guid, or zero</returns>
        public static Guid GetProviderId(Type tp)
        {
            Guid id = Guid.Empty;
            try
            {
                object[] attributes = tp.GetCustomAttributes(typeof (TransactProviderAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    TransactProviderAttribute spa = (TransactProviderAttribute) attributes[0];
                    id = spa.Id;
                }
            }
            catch (Exception ex)
            {
                TransactLogger.LogException(ex);
                id = Guid.Empty;
            }
            return id;
        }
        /// <summary>
        /// Is a provider type possible to handle by the server?
        /// </summary>
        /// <param name="tp">The type to test</param>
        /// <returns>true = provider could be added</returns>
        public static Boolean IsValidProvider(Type tp)
        {
            return (GetProviderId(tp) != Guid.Empty);
        }

        private static ITransactProviders GetProvidersFromOneFolder(ITransactServer server, string path)
        {
            ITransactProviders providers = new TransactProviders();
            try
            {   //find files in this folder only ("*.dll")
                string[] list = Directory.GetFiles(path, "*.dll");
                if (list != null && list.Length > 0)
                {   //append current private path to include this folder
                    AppDomain domain = AppDomain.CurrentDomain;
                    domain.AppendPrivatePath(path);
                    //create all providers from the current dll
                    foreach (string sDll in list)
                    {
                        ITransactProviders dllProviders = CreateProvidersFromDll(server,sDll);
                        if (dllProviders != null)
                        {
                            foreach (ITransactProvider provider in dllProviders)
                            {   //add all new providers
                                try
                                {
                                    providers.Add(provider);
                                }
                                catch (ArgumentException ex)
                                {
                                    TransactLogger.LogException("Failed to add provider from file " + sDll, ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Failed to create provider from file", ex);
            }
            return providers;
        }

        //create provider with a standard constructor
        private static ITransactProvider CreateSingletonProviderFromType(ITransactServer server, Type providerType)
        {
            ITransactProvider provider = null;
            try
            {   //create instance
                provider = null;
                System.Reflection.MethodInfo submd = providerType.GetMethod("GetInstance", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, null, new Type[] { typeof(ITransactServer) }, null);
                object obj = submd.Invoke(null, new Object[] { server});
                provider = (ITransactProvider) obj;
                
                return provider;
            }
            catch (Exception ex)
            {
                string logMsg = string.Format("Failed to create singleton from type '{0}'", providerType.ToString());
                TransactLogger.LogException(logMsg, ex);
                return null;
            }
        }
        //get the names of all providers in an assembly (dll)
        private static string[] GetProviderNames(Assembly assm)
        {
            ArrayList providerList = new ArrayList();
            Type[] tps = assm.GetTypes();
            foreach (Type tp in tps)
            {
                if (tp.IsClass && !tp.IsAbstract)
                {   // Is this a class that implements the ITransactProvider interface?
                    Type intf = tp.GetInterface(typeof(ITransactProvider).Name);
                    if (intf != null)
                    {   //add provider
                        string providerName = tp.AssemblyQualifiedName;
                        providerList.Add(providerName);
                    }
                }
            }
            if (providerList.Count > 0)
            {
                string[] names = (string[])providerList.ToArray(typeof(string));
                return names;
            }
            return null;
        }
        //create all providers from an assembly (dll)
        private static ITransactProviders CreateProvidersFromDll(ITransactServer server, string sDll)
        {
            ITransactProviders providers = new TransactProviders();
            string[] providerNames = null;
            try
            {
                Assembly assm = Assembly.LoadFrom(sDll);
                TransactLogger.LogDebug("Creating Provider from file: " + sDll);
                providerNames = GetProviderNames(assm);
                if (providerNames != null)
                {
                    foreach (string pn in providerNames)
                    {
                        ITransactProvider provider = CreateProvider(server, pn);
                        if (provider != null)
                        {
                            try
                            {
                                providers.Add(provider);
                            }
                            catch (ArgumentException ex)
                            {
                                TransactLogger.LogException("Failed to add provider " + pn, ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Failed to create providers from file " + sDll, ex);
            }
            return providers;
        }
    }
}
