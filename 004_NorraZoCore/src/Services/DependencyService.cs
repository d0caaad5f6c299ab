/*
 * Keeps a static map from interface types to implementation types and builds instances by
 * reflection. RegisterType records a binding and returns a result object. Calling SingleInstance
 * on that result adds the type to shared-instance tables. The type-only Resolve overloads check
 * those tables first and then fall back to the binding. They fill the constructor's parameters by
 * resolving each parameter type through Resolve(Type) again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace NorraZo.Core.Services
{
    public static class DependencyService
    {

        /// <summary>
        /// Registering the same interface again overwrites its entry, so the last registration
        /// wins.
        /// </summary>
        static Dictionary<Type,Type> typeBindings = new Dictionary<Type,Type>();
        public static IRegisterTypeResult RegisterType<T, T2>() where T : class where T2 : class, T
        {
            // Only interfaces may be keys, so a class T throws here even when T2 derives from it.
            if (!typeof(T).IsInterface) throw new Exception("Wrong type exception");
            typeBindings[typeof(T)] = typeof(T2);
            return new RegisterTypeResult { InterfaceName = typeof(T).FullName, InstanceType = typeof(T2) };
        }
        /// <summary>
        /// The object's runtime type becomes the binding. The object itself is reused only if
        /// SingleInstance is called on the returned result; otherwise Resolve builds fresh
        /// instances of that type.
        /// </summary>
        public static IRegisterTypeResult RegisterType<T>(object registerObject) where T : class
        {
            if (!(registerObject is T)) throw new Exception(registerObject.GetType().Name + " should derive from " + typeof(T).Name);
            if (!typeof(T).IsInterface) throw new Exception("Wrong type exception");
            typeBindings[typeof(T)] = registerObject.GetType();
            return new RegisterTypeResult { InterfaceName = typeof(T).FullName, InstanceType = registerObject.GetType(), ActiveInstance = registerObject };
        }

        public static T Resolve<T>()
        {
            // Single-instance lookup is keyed by the full type name, namespace included.
            if (DependencyExtensions.IsSingleInstance(typeof(T)))
                return (T)DependencyExtensions.ResolveSingleInstance(typeof(T).FullName);
            // Example: if IFoo is bound to Foo and Foo's constructor takes an IBar, then Foo
            // receives Resolve(typeof(IBar)), which is null when IBar is unbound.
            if (typeBindings.Any(i => typeof(T).Equals(i.Key)))
            {
                var resolveType = typeBindings.First(i => typeof(T).Equals(i.Key)).Value;
                // Uses whichever constructor reflection lists first.
                var parameters = DependencyExtensions.GetParameters(resolveType.GetConstructors().FirstOrDefault().GetParameters());
                return (T)Convert.ChangeType(Activator.CreateInstance(resolveType, parameters), resolveType);
            }
            return default(T);
        }

        public static object Resolve(Type type)
        {
            if (DependencyExtensions.IsSingleInstance(type))
                return DependencyExtensions.ResolveSingleInstance(type.FullName);
            if (typeBindings.Any(i => type.Equals(i.Key)))
            {
                var resolveType = typeBindings.First(i => type.Equals(i.Key)).Value;
                var parameters = DependencyExtensions.GetParameters(resolveType.GetConstructors().FirstOrDefault().GetParameters());
                return Convert.ChangeType(Activator.CreateInstance(resolveType, parameters), resolveType);
            }
            return null;
        }
        /// <summary>
        /// Bypasses the single-instance tables and parameter resolution. Activator.CreateInstance
        /// chooses the constructor that matches args.
        /// </summary>
        public static T Resolve<T>(params object[] args)
        {
            if (typeBindings.Any(i => typeof(T).Equals(i.Key)))
            {
                var resolveType = typeBindings.First(i => typeof(T).Equals(i.Key)).Value;
                return (T)Convert.ChangeType(Activator.CreateInstance(resolveType, args), resolveType);
            }
            return default(T);
        }
        public static T ConvertObject<T>(object input)
        {
            return (T)Convert.ChangeType(input, typeof(T));
        }

        public interface IRegisterTypeResult
        {
            string InterfaceName { get; set; }
            Type InstanceType { get; set; }
            object ActiveInstance { get; set; }
        }
        public class RegisterTypeResult : IRegisterTypeResult
        {
            public string InterfaceName { get; set; }
            public Type InstanceType { get; set; }
            public object ActiveInstance { get; set; }
        }
    }

    public static class DependencyExtensions
    {
        /// <summary>
        /// Maps each interface FullName to the type to build when that entry is first resolved.
        /// </summary>
        static Dictionary<string, Type> registeredInstances = new Dictionary<string, Type>();
        /// <summary>
        /// Caches the built or registered object under the same key, so each interface gets one
        /// shared instance.
        /// </summary>
        static Dictionary<string, object> activeInstances = new Dictionary<string, object>();

        public static void SingleInstance(this DependencyService.IRegisterTypeResult result)
        {
            // Keyed by interface FullName, matching the lookup in IsSingleInstance.
            registeredInstances[result.InterfaceName] = result.InstanceType;
            if (result.ActiveInstance != null)
                activeInstances[result.InterfaceName] = result.ActiveInstance;
        }

        /// <summary>
        /// The key must already be in registeredInstances or activeInstances, or the dictionary
        /// indexer throws KeyNotFoundException. Resolve checks IsSingleInstance before calling
        /// this.
        /// </summary>
        public static object ResolveSingleInstance(string key)
        {
            if (activeInstances.ContainsKey(key))
            {
                return activeInstances[key];
            }
            else
            {
                var parameters = GetParameters(registeredInstances[key].GetConstructors().FirstOrDefault().GetParameters());
                activeInstances[key] = Activator.CreateInstance(registeredInstances[key], parameters);
                // The recursive call finds the object just stored and returns it, so this call and
                // later calls share one instance.
                return ResolveSingleInstance(key);
            }
        }

        public static bool IsSingleInstance(Type type)
        {
            if (registeredInstances.Any(i => i.Key.Equals(type.FullName)))
                return true;
            return false;
        }

        /// <summary>
        /// Each slot gets Resolve(ParameterType), or null when that type has no binding or
        /// single-instance entry.
        /// </summary>
        internal static object[] GetParameters(System.Reflection.ParameterInfo[] parameterInfos)
        {
            var count = parameterInfos.Count();
            object[] objects = new object[count];
            for (int i = 0; i < count; i++)
            {
                var obj = DependencyService.Resolve(parameterInfos[i].ParameterType);
                objects[i] = obj;
            }
            return objects;
        }
    }
}
