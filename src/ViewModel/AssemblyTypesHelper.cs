using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Quest.PowerGUI.ViewModel
{
    /// <summary>
    /// AssemblyTypesHelper:
    /// Helper class to discover types in an assembly
    ///  to find nth generation subclasses
    /// </summary>
    public static class AssemblyTypesHelper
    {
        public delegate void ProcessAllSubTypesHandler(string strType);

        /// <summary>
        /// ProcessAllSubTypes:
        /// Entry point interface to query for SubTypes from a base class
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="handler"></param>
        // ReSharper disable once InconsistentNaming
        public static void ProcessAllSubTypes(string strType, ProcessAllSubTypesHandler handler)
        {
            // A name with "#" is reported whole first, then again with everything from the first
            // "#" onward removed, and only that prefix is resolved to a type.
            if (strType.Contains("#"))
            {
                handler(strType);
                int nPos = strType.IndexOf("#", 0);
                strType = strType.Substring(0, nPos);
            }
            handler(strType);
            Type objType = FindType(strType);
            // The walk ends after System.Object, whose BaseType is null; an unresolved name
            // reports only the name itself.
            while ((objType != null) && (objType != objType.BaseType))
            {
                // The starting type was already passed to the handler, so it is skipped here,
                // ignoring case.
                if (string.Equals(objType.ToString(), strType, StringComparison.InvariantCultureIgnoreCase) == false)
                {
                    handler(objType.ToString());
                }
                objType = objType.BaseType;
            }
        }

        /// <summary>
        /// Find a Type object from a FullName string
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public static Type FindType(string typeName)
        {
            // The first loaded assembly that resolves the name wins; returns null when none does.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(asm => asm.GetType(typeName))
                .FirstOrDefault(t => t != null);
        }

        /// <summary>
        /// FindInAssemblies:
        /// Helper method to return TypeinAssemblies that match the supplied predicate.
        /// </summary>
        /// <param name="assemblies"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        static IEnumerable<Type> FindInAssemblies(IEnumerable<Assembly> assemblies, Predicate<Type> match)
        {
            return
                Utils.Ensure(assemblies).SelectMany(asm =>
                {
                    try
                    {
                        return asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        // Types that failed to load come back as null entries; keep the ones that
                        // did load.
                        return e.Types.Where(type => type != null).ToArray();
                    }
                })
                .Where(type => match(type));
        }

        /// <summary>
        /// FindInAssembliesAndCreate:
        /// Method to find instances of an Interface via reflection
        /// throughout the full assembly domain.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assemblies"></param>
        /// <returns></returns>
        public static IEnumerable<T> FindInAssembliesAndCreate<T>(IEnumerable<Assembly> assemblies) where T : class
        {
            return FindInAssemblies(assemblies, CheckInterface(typeof(T)))
                .Where(t =>
                {
                    // Activator.CreateInstance(t) needs a public parameterless constructor, so
                    // types without one are dropped.
                    return t.GetConstructor(new Type[] { }) != null;
                }).Select(t => Activator.CreateInstance(t) as T);
        }

        /// <summary>
        /// FindTypesInAssembliesByInterface:
        /// Find all type in assemblies by interface
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assemblies"></param>
        /// <returns></returns>
        public static IEnumerable<Type> FindTypesInAssembliesByInterface<T>(IEnumerable<Assembly> assemblies) where T : class
        {
            return FindInAssemblies(assemblies, CheckInterface(typeof(T)))
                .Where(t =>
                {
                    return t.GetConstructor(new Type[] { }) != null;
                });
        }

        public static IEnumerable<T> FindInAssembliesAndCreateByClass<T>(IEnumerable<Assembly> assemblies) where T : class
        {
            return FindInAssemblies(assemblies, CheckClass(typeof(T))).Where(t =>
            {
                // Abstract types cannot be instantiated; CheckClass also matches the base class
                // itself.
                return t.GetConstructor(new Type[] { }) != null 
                    && t.IsAbstract == false;
            }).Select(t => Activator.CreateInstance(t) as T);
        }

        /// <summary>
        /// CheckInterface:
        /// Helper method to perform a cheeck for existing usage of a NamespaceObject Interface in the specified type
        /// </summary>
        /// <param name="tInterface"></param>
        /// <returns></returns>
        static Predicate<Type> CheckInterface(Type tInterface)
        {
                // FindInterfaces also sees interfaces inherited from base types.
                return f => f.FindInterfaces((tx, o) => tx == (Type)o, tInterface).Length > 0;
        }

        static Predicate<Type> CheckClass(Type baseClass)
        {
            return f => ((f == baseClass) || f.IsSubclassOf(baseClass));
        }

        public static Assembly TryLoadAssemblyFromExecuting(string strAssemblyName)
        {
            try
            {
                // Version, culture and public key token are copied from the executing assembly, so
                // only a neighbour with matching identity loads; any failure yields null.
                AssemblyName asmName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);
                asmName.Name = strAssemblyName;
                return Assembly.Load(asmName);
            }
            catch (Exception){ }
            return null;
        }

        public static IEnumerable<T> GetAllInterfaceFromNeighborAssembly<T>(string strAssemblyName) where T : class
        {
            Assembly asmDummy;
            return GetAllInterfaceFromNeighborAssembly<T>(strAssemblyName, out asmDummy);
        }

        public static IEnumerable<T> GetAllInterfaceFromNeighborAssembly<T>(string strAssemblyName, out Assembly asm) where T : class
        {
            try
            {
                asm = TryLoadAssemblyFromExecuting(strAssemblyName);
                // ToList runs the lazy query and the constructors inside the try, so their
                // exceptions are caught here.
                return FindInAssembliesAndCreate<T>(new Assembly[] { asm }).ToList();
            }
            catch (Exception)
            {
                // On any failure the caller gets a null assembly and an empty list.
                asm = null;
                return new List<T>();
            }
        }
    }

}
