using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using VideoOS.CommonUtility.Plugin;

namespace VideoOS.Transact.ClientAdmin
{
    internal class FactoryFinder
    {
        #region Private data
        static ICollection _factories;
        #endregion

        private FactoryFinder()
        {
        }

        #region Internal properties
        internal static ICollection Factories
        {
            // Each read scans the Providers folder of the installation, where the server also
            // loads the provider plugins from, for *.dll plugins again, and any exception during
            // loading makes the result null instead of propagating.
            get
            {
                try
                {
                    //Prepare possible admin plugins
                    PluginManager.LoadFromFolder(System.IO.Path.Combine(VideoOS.Transact.Util.TransactGlobals.AdminPathFull, "Providers"),
                                                 @"*.dll", typeof(IConfigUIFactory), false, false, true);
                    _factories = PluginManager.LoadedPlugins;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Loading admin plugins failed: " + ex);
                    _factories = null;
                }

                return _factories;
            }
        }
        #endregion

        #region Internal methods
        internal static IConfigUIFactory FindUIFactory(Guid providerId)
        {
            IConfigUIFactory factory = null;
            // Reading Factories here and again in the loop runs the plugin load twice per lookup.
            if (Factories != null)
            {
                // Items are cast to IConfigUIFactory, so the loaded plugin collection is expected
                // to hold only that type.
                foreach (IConfigUIFactory fac in Factories)
                {
                    if (fac.ProviderId == providerId)
                    {
                        factory = fac;
                        break;
                    }
                }
            }
            // Null when loading failed or no provider id matched; otherwise the first match.
            return factory;
        }
        #endregion
    }

}
