// Stand-in for the VSTO runtime (Microsoft.Office.Tools, not served): the base of an add-in, the
// factory it is handed, and the host's part in loading it, as PowerPoint does: the add-in is made
// with the factory and the application, its Startup runs, then each ribbon of the add-in is made
// (from the factory that the add-in kept) and its Load is raised.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    public class Factory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory() => ribbonFactory;
    }

    public abstract class AddInBase
    {
        public event EventHandler Startup;

        /// <summary>
        /// Loads the add-in of that assembly into application, as PowerPoint does: its AddInBase type,
        /// made with (Factory, Application), starts; then its ribbons are made and loaded. Returns them.
        /// </summary>
        public static IList<RibbonBase> Load(Assembly addIn, Interop.PowerPoint.Application application)
        {
            Type[] types;
            try
            {
                types = addIn.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            var addInType = types.First(t => Is<AddInBase>(t));
            var instance = (AddInBase)Activator.CreateInstance(addInType, new Factory(), application);
            instance.Startup?.Invoke(instance, EventArgs.Empty);
            var ribbons = types.Where(t => Is<RibbonBase>(t))
                .Select(t => (RibbonBase)Activator.CreateInstance(t)).ToList();
            foreach (RibbonBase ribbon in ribbons)
                ribbon.OnLoad();
            return ribbons;
        }

        /// <summary>Whether type is a T to make. Types that the host can't load (here: WPF windows under Mono) are not.</summary>
        static bool Is<T>(Type type)
        {
            try
            {
                return typeof(T).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }
}
