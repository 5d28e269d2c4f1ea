/*
 * Reflection-based dependency container keyed by type. Register builds a service through its
 * public constructor with the most parameters, filling each parameter from an already registered
 * instance. It stores the result under its concrete type and under each interface not claimed
 * earlier, and custom dependencies are stored the same way without construction. Each stored
 * object is also recorded against the context that added it, and objects implementing the update
 * interfaces go into per-callback lists. InitializeServices and the per-context
 * DeinitializeServices drive the Service lifecycle, and releasing an instance removes every key
 * that points at it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Utils;
using Cysharp.Threading.Tasks;

namespace Core.LoopSystem
{
    public class ServiceInjector
    {
        /// <summary>
        /// Maps concrete types and interfaces to instances, so several keys can point to one
        /// object.
        /// </summary>
        private readonly Dictionary<Type, object> _dependencies = new Dictionary<Type, object>();
        /// <summary>
        /// Runtime types whose InitializeAsync has completed, so an object stored under many keys
        /// initializes once.
        /// </summary>
        private readonly HashSet<Type> _initializedServices = new HashSet<Type>();
        /// <summary>
        /// Chosen constructor per type, so constructor reflection runs only once for each type.
        /// </summary>
        private readonly Dictionary<Type, ConstructorInfo> _constructorCache = new Dictionary<Type, ConstructorInfo>();
        private readonly Dictionary<ConstructorInfo, ParameterInfo[]> _constructorParametersCache = new Dictionary<ConstructorInfo, ParameterInfo[]>();
        /// <summary>
        /// Context to the objects it registered, in registration order; DeinitializeServices
        /// releases them in that order.
        /// </summary>
        private readonly Dictionary<object, List<object>> _contextServices = new Dictionary<object, List<object>>();
        /// <summary>
        /// Callback lists kept in registration order, which is the order the On* methods call them.
        /// </summary>
        private readonly List<IServiceUpdatable> _updatables = new List<IServiceUpdatable>();
        private readonly List<IServiceLateUpdatable> _lateUpdatables = new List<IServiceLateUpdatable>();
        private readonly List<IServiceFixedUpdatable> _fixedUpdatables = new List<IServiceFixedUpdatable>();

        /// <summary>
        /// The first registration of a type wins: a repeat only warns and returns the stored
        /// instance without constructing anything.
        /// </summary>
        public T Register<T>(object context) where T : class
        {
            Type type = typeof(T);

            if (_dependencies.ContainsKey(type))
            {
                CustomDebug.Warning($"Service of type {type} is already registered.");
                return _dependencies[type] as T;
            }
            
            // Null when there is no public constructor or a parameter type is not yet registered,
            // and in that case nothing is stored.
            object instance = CreateInstanceWithDependencies(type);
            
            if (instance == null)
            {
                CustomDebug.Error($"Failed to create an instance of {type}. Check dependencies.");
                return null;
            }

            _dependencies[type] = instance;
            
            // An interface already mapped keeps its first instance, so if two services implement
            // the same interface, Get on that interface returns the earlier one.
            foreach (var iface in type.GetInterfaces())
            {
                if (!_dependencies.ContainsKey(iface))
                {
                    _dependencies[iface] = instance;
                    CustomDebug.Log($"Registered interface {iface} with implementation {type}");
                }
            }

            // Joins the update lists immediately, so it can receive callbacks before its
            // InitializeAsync has finished.
            CacheServiceForUpdates(instance);

            if (!_contextServices.TryGetValue(context, out var services))
            {
                services = new List<object>();
                _contextServices[context] = services;
            }
            
            services.Add(instance);
            
            return instance as T;
        }
        
        /// <summary>
        /// Keys by T, the compile-time type, not the runtime type, so the Canvas passed by
        /// CoreContext resolves as Canvas. If the object is a Service, InitializeServices will
        /// still initialize it.
        /// </summary>
        public void RegisterCustomDependency<T>(T dependency, object context) where T : class 
        {
            Type type = typeof(T);

            // A duplicate keeps the first object, and the new one is not recorded for the context.
            if (_dependencies.ContainsKey(type))
            {
                CustomDebug.Warning($"Dependency of type {type} is already registered.");
                return;
            }

            _dependencies[type] = dependency;
            
            foreach (var iface in type.GetInterfaces())
            {
                if (!_dependencies.ContainsKey(iface))
                {
                    _dependencies[iface] = dependency;
                    CustomDebug.Log($"Registered interface {iface} with custom dependency {type}");
                }
            }

            CacheServiceForUpdates(dependency);

            if (!_contextServices.TryGetValue(context, out var services))
            {
                services = new List<object>();
                _contextServices[context] = services;
            }

            // Recorded per context so that DeinitializeServices releases it along with the
            // context's services.
            services.Add(dependency);
        }
        
        /// <summary>
        /// An unregistered type is a silent no-op.
        /// </summary>
        public void UnRegister<T>() where T : class
        {
            Type type = typeof(T);
            
            if (!_dependencies.TryGetValue(type, out var instance))
            {
                return;
            }
            
            _dependencies.Remove(type);
            _initializedServices.Remove(type);

            // The context no longer owns it, so destroying the context does not release it again.
            foreach (var services in _contextServices.Values)
            {
                services.Remove(instance);
            }
            
            // Interface keys are removed only while they still point to this same instance.
            foreach (var iface in type.GetInterfaces())
            {
                if (_dependencies.TryGetValue(iface, out var value) && value == instance)
                {
                    _dependencies.Remove(iface);
                }
            }
            
            if (instance is Service service)
            {
                // Deinitialization is started but not awaited, so OnDeinitializeAsync may still be
                // running when this method returns.
                service.DeinitializeAsync().Forget();
            }

            if (instance is IServiceUpdatable updatable)
            {
                _updatables.Remove(updatable);
            }

            if (instance is IServiceLateUpdatable lateUpdatable)
            {
                _lateUpdatables.Remove(lateUpdatable);
            }

            if (instance is IServiceFixedUpdatable fixedUpdatable)
            {
                _fixedUpdatables.Remove(fixedUpdatable);
            }
        }
        
        /// <summary>
        /// Requires the exact object currently stored under T; a different object of that type
        /// stays in place and a warning is logged.
        /// </summary>
        public void UnRegisterCustomDependency<T>(T dependency, object context) where T : class
        {
            Type type = typeof(T);

            if (!_dependencies.TryGetValue(type, out var registeredDependency) || registeredDependency != dependency)
            {
                CustomDebug.Warning($"Dependency of type {type} does not exist or does not match the provided instance.");
                return;
            }

            _dependencies.Remove(type);
            
            foreach (var iface in type.GetInterfaces())
            {
                if (_dependencies.TryGetValue(iface, out var value) && value == dependency)
                {
                    _dependencies.Remove(iface);
                }
            }

            if (dependency is IServiceUpdatable updatable)
            {
                _updatables.Remove(updatable);
            }

            if (dependency is IServiceLateUpdatable lateUpdatable)
            {
                _lateUpdatables.Remove(lateUpdatable);
            }

            if (dependency is IServiceFixedUpdatable fixedUpdatable)
            {
                _fixedUpdatables.Remove(fixedUpdatable);
            }

            if (_contextServices.TryGetValue(context, out var services))
            {
                services.Remove(dependency);
                
                // Drops the context entry once its list is empty.
                if (services.Count == 0)
                {
                    _contextServices.Remove(context);
                }
            }

            CustomDebug.Log($"Removed custom dependency of type {type}");
        }

        /// <summary>
        /// Exact key lookup only: a concrete type or an interface recorded at registration, never a
        /// base class.
        /// </summary>
        public T Get<T>() where T : class
        {
            Type type = typeof(T);
            
            if (_dependencies.TryGetValue(type, out var service))
            {
                return service as T;
            }
            
            CustomDebug.Error($"Dependency of type {type} is not registered.");
            return null;
        }
        
        public async UniTask InitializeServices()
        {
            // Awaits one service at a time, in dictionary enumeration order, over a snapshot, so
            // another context may register while an initialization awaits. An instance stored
            // under several interface keys initializes once because completion is tracked by
            // runtime type. An exception stops the loop, and the remaining services stay
            // uninitialized.
            foreach (var service in _dependencies.Values.ToList())
            {
                Type serviceType = service.GetType();

                if (!_initializedServices.Contains(serviceType))
                {
                    // Objects that are not Service, such as Unity components, are skipped and
                    // never marked.
                    if (service is Service initializableService)
                    {
                        await initializableService.InitializeAsync();
                        // Marked only after the await completes, so a throwing InitializeAsync
                        // leaves the type unmarked and a later call retries it.
                        _initializedServices.Add(serviceType);
                    }
                }
            }
        }
        
        public async UniTask DeinitializeServices(object context)
        {
            // An unknown context is a no-op.
            if (_contextServices.TryGetValue(context, out var services))
            {
                // Iterates a snapshot because the awaits inside can let other code change the
                // list. Each Service is deinitialized before it is disposed, then forgotten, so a
                // later context that registers the same type gets a new instance.
                foreach (var service in services.ToList())
                {
                    if (service is Service initializableService)
                    {
                        await initializableService.DeinitializeAsync();
                    }
                    
                    // For an object that is both a Service and IDisposable, Dispose runs after
                    // DeinitializeAsync has finished.
                    if (service is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }

                    ForgetService(service);
                }
                
                services.Clear();
                _contextServices.Remove(context);
            }
        }

        /// <summary>
        /// Callbacks must not register or unregister updatables, because the list is enumerated
        /// live and List&lt;T&gt; throws if it changes during enumeration.
        /// </summary>
        public void OnUpdate()
        {
            foreach (var updatable in _updatables)
            {
                updatable.Update();
            }
        }

        public void OnLateUpdate()
        {
            foreach (var updatable in _lateUpdatables)
            {
                updatable.LateUpdate();
            }
        }

        public void OnFixedUpdate()
        {
            foreach (var updatable in _fixedUpdatables)
            {
                updatable.FixedUpdate();
            }
        }
        
        /// <summary>
        /// Example: with public constructors (A) and (A, B), the one taking (A, B) is chosen, and
        /// both A and B must already be registered; the shorter constructor is never tried.
        /// </summary>
        private object CreateInstanceWithDependencies(Type type)
        {
            if (!_constructorCache.TryGetValue(type, out var constructor))
            {
                // Ties between equal parameter counts keep the order GetConstructors returns.
                constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault();

                if (constructor == null)
                {
                    CustomDebug.Error($"No public constructor found for type {type}.");
                    return null;
                }

                _constructorCache[type] = constructor;
                _constructorParametersCache[constructor] = constructor.GetParameters();
            }

            var parameters = _constructorParametersCache[constructor];
            var args = new object[parameters.Length];

            for (int i = 0; i < parameters.Length; i++)
            {
                // Exact type match only: a missing parameter type fails the whole build instead of
                // being created on demand.
                if (!_dependencies.TryGetValue(parameters[i].ParameterType, out var dependency))
                {
                    CustomDebug.Error($"Dependency of type {parameters[i].ParameterType} is not registered. Cannot resolve {type}.");
                    return null;
                }

                args[i] = dependency;
            }

            // An exception from the constructor propagates to Register's caller.
            return constructor.Invoke(args);
        }
        
        /// <summary>
        /// Removes every key, concrete or interface, whose value is this same instance, compared by
        /// reference.
        /// </summary>
        private void ForgetService(object service)
        {
            // Keys are copied with ToList first because removing from a dictionary while
            // enumerating it throws.
            foreach (var key in _dependencies.Where(pair => pair.Value == service).Select(pair => pair.Key).ToList())
            {
                _dependencies.Remove(key);
            }

            // Clearing the type lets a later instance of the same type be initialized again.
            _initializedServices.Remove(service.GetType());

            if (service is IServiceUpdatable updatable)
            {
                _updatables.Remove(updatable);
            }

            if (service is IServiceLateUpdatable lateUpdatable)
            {
                _lateUpdatables.Remove(lateUpdatable);
            }

            if (service is IServiceFixedUpdatable fixedUpdatable)
            {
                _fixedUpdatables.Remove(fixedUpdatable);
            }
        }

        /// <summary>
        /// An object that implements several of these interfaces is added to each matching list.
        /// </summary>
        private void CacheServiceForUpdates(object service)
        {
            if (service is IServiceUpdatable updatable)
            {
                _updatables.Add(updatable);
            }

            if (service is IServiceLateUpdatable lateUpdatable)
            {
                _lateUpdatables.Add(lateUpdatable);
            }
            
            if (service is IServiceFixedUpdatable fixedUpdatable)
            {
                _fixedUpdatables.Add(fixedUpdatable);
            }
        }
    }
}
