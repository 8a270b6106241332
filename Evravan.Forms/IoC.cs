/*
 * A self-made dependency container that plays Prism's IContainerExtension role, with one shared
 * instance reached through static Get and Set helpers. Unnamed registrations live in two
 * dictionaries: transient factories called on each resolve, and singletons kept either as finished
 * objects or as lazy constructors that are replaced by their result on first use. Named
 * registrations are keyed by a name-and-type pair. Constructor-based factories resolve their
 * parameters through the same container. OnResolve lets callers wait for a type that is not
 * registered yet: a Subject per key fires once when the matching registration arrives and is then
 * discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using Prism.Ioc;
using Xamarin.Forms;

namespace Evravan.Forms
{
    public partial class IoC : IContainerExtension
    {
        /// <summary>
        /// Each value is either a finished instance or a Func&lt;object&gt; lazy constructor; the
        /// first Resolve runs the Func and stores its result under the same key, so later resolves
        /// return that one object.
        /// </summary>
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();

        /// <summary>
        /// Called on every Resolve, so constructor-based entries yield a new object each time.
        /// </summary>
        private readonly Dictionary<Type, Func<object>> _typeRegistrations = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<NamedType, Func<object>> _namedRegistrations = new Dictionary<NamedType, Func<object>>();
        /// <summary>
        /// Pending OnResolve waiters per key; each Subject fires once, then is completed, disposed
        /// and removed when a matching registration arrives.
        /// </summary>
        private readonly Dictionary<NamedType, Subject<Unit>> _namedResolvePromises = new Dictionary<NamedType, Subject<Unit>>();
        private readonly Dictionary<Type, Subject<Unit>> _resolvePromises = new Dictionary<Type, Subject<Unit>>();
        private static IoC _singleton;

        /// <summary>
        /// Static members forward to Singleton, while instance members act on the container they
        /// are called on, including a scope's own container.
        /// </summary>
        public static TInterface Get<TInterface>() =>
            Singleton.Resolve<TInterface>();


        public TInterface Resolve<TInterface>() =>
            (TInterface)Resolve(typeof(TInterface));


        public static object Get(Type interfaceType) =>
            Singleton.Resolve(interfaceType);


        /// <summary>
        /// Transient registrations are checked first, then singletons, and an unknown type throws.
        /// Example: after RegisterSingleton&lt;IFoo, Foo&gt;(), the first call runs the constructor
        /// closure and overwrites the entry with the new Foo, and a second call returns that same
        /// Foo. A singleton instance that is itself a Func&lt;object&gt; is run as a lazy
        /// constructor as well.
        /// </summary>
        public object Resolve(Type interfaceType)
        {
            var created = false;
            if (_typeRegistrations.ContainsKey(interfaceType)) {
                return _typeRegistrations[interfaceType]();
            }
            else {
                if (_singletons.ContainsKey(interfaceType) && _singletons[interfaceType] is Func<object>) {
                    _singletons[interfaceType] = ((Func<object>)_singletons[interfaceType])();
                    created = true;
                }
                if (created || _singletons.ContainsKey(interfaceType))
                    return _singletons[interfaceType];
            }
            throw new KeyNotFoundException("unknown interface: " + interfaceType.FullName);
        }


        public static TInterface GetOrDefault<TInterface>() =>
            Singleton.ResolveOrDefault<TInterface>();


        public TInterface ResolveOrDefault<TInterface>() =>
            (TInterface)ResolveOrDefault(typeof(TInterface));


        /// <summary>
        /// Same lookup and lazy construction as Resolve, but an unknown type gives a default value
        /// instead of an exception.
        /// </summary>
        public object ResolveOrDefault(Type interfaceType)
        {
            var created = false;
            if (_typeRegistrations.ContainsKey(interfaceType)) {
                return _typeRegistrations[interfaceType]();
            }
            else {
                if (_singletons.ContainsKey(interfaceType) && _singletons[interfaceType] is Func<object>) {
                    _singletons[interfaceType] = ((Func<object>)_singletons[interfaceType])();
                    created = true;
                }
                if (created || _singletons.ContainsKey(interfaceType))
                    return _singletons[interfaceType];
            }

            // A value type gets a zeroed instance (for int a boxed 0), which is never null, so
            // OnResolve treats unregistered value types as already available.
            return interfaceType.IsValueType ? Activator.CreateInstance(interfaceType) : null;
        }

        private Func<object> CreateConstructor<TImplementation>() => 
            CreateConstructor(typeof(TImplementation));


        /// <summary>
        /// The constructor is chosen once, at registration, but its parameters are resolved through
        /// Resolve each time the returned closure runs. Dependencies therefore only have to be
        /// registered by the time the object is built. A type with no public constructor, or with
        /// more than one, fails at registration.
        /// </summary>
        private Func<object> CreateConstructor(Type implementationType)
        {
            var ctors = implementationType.GetConstructors();
            var defaultCtor = implementationType.GetConstructor(Type.EmptyTypes);

            if (ctors.Length == 0 && defaultCtor == null) {
                throw new NotImplementedException(implementationType.FullName + " has no public constructor!");
            }
            
            if (ctors.Length > 1) {
                throw new Exception($"{implementationType.FullName} implements more than 1 constructor, it has {ctors.Length}. Which one should IoC use?");
            }

            var ctor = ctors.Length > 0 ? ctors[0] : defaultCtor;
            return () => ctor?.Invoke(
                ctor.GetParameters().Select(x => Resolve(x.ParameterType)).ToArray());
        }


        public static void SetType<TInterface, TImplementation>() 
            where TImplementation : TInterface => Singleton.RegisterType<TInterface, TImplementation>();

        public void RegisterType<TInterface, TImplementation>() 
            where TImplementation : TInterface
        {
            RegisterType(typeof(TInterface), typeof(TImplementation));
        }

        public static void SetType(Type interfaceType, Type implementationType) => 
            Singleton.RegisterType(interfaceType, implementationType);


        public static void SetSingleton<TInterface, TImplementation>()
            where TImplementation : TInterface => Singleton.RegisterSingleton<TInterface, TImplementation>();

        public void RegisterSingleton<TInterface, TImplementation>()
            where TImplementation : TInterface
        {
            RegisterSingleton<TInterface>(CreateConstructor<TImplementation>());
        }


        public static void SetSingleton<TSingleton>(TSingleton singletonObject) => 
            Singleton.RegisterSingleton(singletonObject);


        public void RegisterSingleton<TSingleton>(TSingleton singletonObject)
        {
            RegisterSingleton(typeof(TSingleton), singletonObject);
        }


        public static void SetSingleton(Type interfaceType, object instance) =>
            Singleton.RegisterSingleton(interfaceType, instance);


        public static void SetSingleton<TSingleton>(Func<object> lazyConstructor) => 
            Singleton.RegisterSingleton<TSingleton>(lazyConstructor);


        public void RegisterSingleton<TSingleton>(Func<object> lazyConstructor) 
        {
            RegisterSingleton(typeof(TSingleton), lazyConstructor);
        }
       
        public static void SetSingleton(Type interfaceType, Func<object> lazyConstructor) => 
            Singleton.RegisterSingleton(interfaceType, lazyConstructor);


        public static IoC Singleton => _singleton ?? (_singleton = new IoC());

        public bool SupportsModules => true;

        /// <summary>
        /// Registrations go straight into the dictionaries, so there is nothing left to finalize.
        /// </summary>
        public void FinalizeExtension()
        {
        }

        /// <summary>
        /// A type already held as a singleton is refused, while an earlier transient registration
        /// is simply replaced. RegisterSingleton does not check the transient dictionary, and
        /// Resolve looks there first, so a transient registration wins over a singleton for the
        /// same type.
        /// </summary>
        public IContainerRegistry RegisterType(Type interfaceType, Type implementationType)
        {
            if (_singletons.ContainsKey(interfaceType)) {
                throw new Exception(interfaceType.FullName + " already registered as Singleton");
            }

            if (_typeRegistrations.ContainsKey(interfaceType)) {
                _typeRegistrations[interfaceType] = CreateConstructor(implementationType);
            }
            else {
                _typeRegistrations.Add(interfaceType, CreateConstructor(implementationType));
            }
            RaiseRegisteredType(interfaceType);
            return this;
        }

        /// <summary>
        /// Lazy singletons replace any earlier entry and, like the instance overload, notify
        /// OnResolve waiters.
        /// </summary>
        public IContainerRegistry RegisterSingleton(Type interfaceType, Func<object> lazyConstructor)
        {
            // Replacing the entry also drops an instance already built from an earlier
            // constructor, so the next Resolve runs the new constructor.
            if (_singletons.ContainsKey(interfaceType))
            {
                _singletons[interfaceType] = lazyConstructor;
            }
            else
            {
                _singletons.Add(interfaceType, lazyConstructor);
            }
            RaiseRegisteredType(interfaceType);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type interfaceType, Type implementationType) => 
            RegisterSingleton(interfaceType, CreateConstructor(implementationType));

        public IContainerRegistry Register(Type from, Type to) => 
            RegisterType(from, to);


        /// <summary>
        /// Key for named registrations: two keys match only when both the name (string equality)
        /// and the Type are equal. A null name makes GetHashCode throw NullReferenceException, so
        /// any dictionary operation with such a key fails.
        /// </summary>
        private struct NamedType
        {
            private readonly string _name;
            private readonly Type _interfaceType;

            public NamedType(string name, Type type)
            {
                _name = name;
                _interfaceType = type;
            }

            public override bool Equals(object obj)
            {
                return (obj is NamedType type) &&
                       (_name == type._name) &&
                       _interfaceType == type._interfaceType;
            }

            public override int GetHashCode()
            {
                return _name.GetHashCode() ^ _interfaceType.GetHashCode();
            }
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            var key = new NamedType(name, from);
            if (_namedRegistrations.ContainsKey(key)) {
                _namedRegistrations[key] = CreateConstructor(to);
            }
            else {
                _namedRegistrations.Add(key, CreateConstructor(to));
            }

            // The registration is stored before the waiting Subject fires, because the sequence
            // built in OnResolve calls Resolve(type, name) inside its Select when it gets this
            // signal.
            var promise = GetResolveSubject(key, false);
            if (promise == null) return this;

            promise.OnNext(Unit.Default);
            promise.OnCompleted();
            promise.Dispose();
            _namedResolvePromises.Remove(key);
            return this;
        }

        /// <summary>
        /// The factory becomes a transient entry and is called on every Resolve, with the same
        /// singleton guard as RegisterType.
        /// </summary>
        public IContainerRegistry Register(Type type, Func<object> factoryMethod)
        {
            if (_singletons.ContainsKey(type)) {
                throw new Exception(type.FullName + " already registered as Singleton");
            }
            if (_typeRegistrations.ContainsKey(type)) {
                _typeRegistrations[type] = factoryMethod;
            }
            else {
                _typeRegistrations.Add(type, factoryMethod);
            }
            RaiseRegisteredType(type);
            return this;
        }

        /// <summary>
        /// There is no separate scoped lifetime here: scoped registrations behave exactly like
        /// transient ones.
        /// </summary>
        public IContainerRegistry RegisterScoped(Type from, Type to) => 
            Register(from, to);

        public IContainerRegistry RegisterScoped(Type type, Func<object> factoryMethod) =>
            Register(type, factoryMethod);

        /// <summary>
        /// Covers unnamed registrations only; named ones are checked by the overload below.
        /// </summary>
        public bool IsRegistered(Type type) => _typeRegistrations.ContainsKey(type) || _singletons.ContainsKey(type);

        public bool IsRegistered(Type type, string name) => 
            _namedRegistrations.ContainsKey(new NamedType(name, type));

        /// <summary>
        /// Replaces whatever was stored before, whether a finished instance or a pending lazy
        /// constructor, then wakes OnResolve waiters.
        /// </summary>
        public IContainerRegistry RegisterSingleton(Type interfaceType, object instance)
        {
            if (_singletons.ContainsKey(interfaceType)) {
                _singletons[interfaceType] = instance;
            }
            else
            {
                _singletons.Add(interfaceType, instance);
            }
            RaiseRegisteredType(interfaceType);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance) => 
            RegisterSingleton(type, instance);

        public IContainerRegistry RegisterInstance(Type type, object instance, string name)
        {
            var key = new NamedType(name, type);
            if (_namedRegistrations.ContainsKey(key)) {
                // The closure returns the same object on every named resolve, so a named instance
                // acts as a singleton.
                _namedRegistrations[key] = () => instance;
            }
            else {
                _namedRegistrations.Add(key, () => instance);
            }

            var promise = GetResolveSubject(key, false);
            if (promise == null) return this;

            promise.OnNext(Unit.Default);
            promise.OnCompleted();
            promise.Dispose();
            _namedResolvePromises.Remove(key);
            return this;
        }

        public object Resolve(Type type, string name)
        {
            var key = new NamedType(name, type);
            if (!_namedRegistrations.ContainsKey(key))
                throw new KeyNotFoundException($"nothing registered for Name={name} + Type={type.FullName}");
            return _namedRegistrations[key]();
        }

        /// <summary>
        /// The new container starts empty, with nothing copied from this one. Each call replaces
        /// _currentScope, so CurrentScope only reports the most recent scope.
        /// </summary>
        public IScopedProvider CreateScope()
        {
            var scopedContainer = new IoC();
            _currentScope = new IocScopedProvider(scopedContainer);
            return _currentScope;
        }

        public IScopedProvider CurrentScope => _currentScope;

        private IScopedProvider _currentScope;

        /// <summary>
        /// Forwards every resolve to its own container. CreateScope and CurrentScope return the
        /// provider itself, so nested scopes share one container. After Dispose the container
        /// reference is null, and any further Resolve call throws NullReferenceException.
        /// </summary>
        class IocScopedProvider : IScopedProvider
        {
            public IoC Container { get; private set; }

            public IocScopedProvider(IoC ioc)
            {
                Container = ioc;
            }

            public object Resolve(Type type) => Container.Resolve(type);

            public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
            {
                return Container.Resolve(type, parameters);
            }

            public object Resolve(Type type, string name)
            {
                return Container.Resolve(type, name);
            }

            public object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters)
            {
                return Container.Resolve(type, name, parameters);
            }

            public IScopedProvider CreateScope() => this;

            public IScopedProvider CurrentScope  => this;

            public void Dispose()
            {
                Container = null;
            }

            public bool IsAttached { get; set; }
        }

        /// <summary>
        /// Uses ResolveOrDefault, so an unknown view-model type yields null instead of throwing.
        /// BindingContext is set only when the view is a Page.
        /// </summary>
        public object ResolveViewModelForView(object view, Type viewModelType)
        {
            var viewmodel = ResolveOrDefault(viewModelType);
            if (viewmodel != null && view is Page page)
                page.BindingContext = viewmodel;
            return viewmodel;
        }

        public static void LinkViewModelToView<TView, TViewModel>(string name)
            where TView : Page
            where TViewModel : class
            => Singleton.RegisterForNavigation<TView, TViewModel>(name);

        public static IObservable<object> GetWhenAvailable(Type type, string name) => 
            Singleton.OnResolve(type, name);

        /// <summary>
        /// When nothing is registered yet, the result waits for the registration and then resolves
        /// once (Take(1)). Otherwise any leftover Subject is dropped, and Defer runs the stored
        /// factory again for each subscriber, so a constructor-based named entry gives every
        /// subscriber its own object.
        /// </summary>
        public IObservable<object> OnResolve(Type type, string name)
        {
            var key = new NamedType(name, type);
            if (!_namedRegistrations.ContainsKey(key)) {
                // Subject does not replay, so the returned sequence yields a value only if it is
                // subscribed before the matching registration arrives.
                return GetResolveSubject(key, true).Select(_ => Resolve(type,name)).Take(1);
            }
            _namedResolvePromises.Remove(key);
            return Observable.Defer(() => Observable.Return(_namedRegistrations[key]()));
        }

        private Subject<Unit> GetResolveSubject(NamedType key, bool createIfNotExist)
        {
            if (!_namedResolvePromises.ContainsKey(key))
            {
                if (createIfNotExist)
                    _namedResolvePromises.Add(key, new Subject<Unit>());
                else
                    return null;
            }
            return _namedResolvePromises[key];
        }

        private Subject<Unit> GetResolveSubject<TInterface>(bool createIfNotExist) =>
            GetResolveSubject(typeof(TInterface), createIfNotExist);

        private Subject<Unit> GetResolveSubject(Type interfaceType, bool createIfNotExist)
        {
            if (!_resolvePromises.ContainsKey(interfaceType)) {
                if (createIfNotExist)
                    _resolvePromises.Add(interfaceType, new Subject<Unit>());
                else
                    return null;
            }

            return _resolvePromises[interfaceType];
        }

        public static IObservable<TInterface> GetWhenAvailable<TInterface>() => Singleton.OnResolve<TInterface >();

        public IObservable<TInterface> OnResolve<TInterface>() =>
            OnResolve(typeof(TInterface)).Select(x => (TInterface)x);

        public static IObservable<object> GetWhenAvailable(Type type) => Singleton.OnResolve(type);
        
        /// <summary>
        /// ResolveOrDefault already runs here: it builds a lazy singleton or a fresh transient
        /// object. Observable.Return then hands that one object to every subscriber, unlike the
        /// named overload, which builds per subscription.
        /// </summary>
        public IObservable<object> OnResolve(Type interfaceType)
        {
            var resolved = ResolveOrDefault(interfaceType);
            if (resolved == null) {
                return GetResolveSubject(interfaceType, true).Select(_ => Resolve(interfaceType)).Take(1);
            }
            _resolvePromises.Remove(interfaceType);
            return Observable.Return(resolved);
        }

        /// <summary>
        /// Sends a single signal, then completes, disposes and removes the Subject, so a later
        /// OnResolve for the same type starts with a fresh one.
        /// </summary>
        private void RaiseRegisteredType(Type interfaceType)
        {
            var promise = GetResolveSubject(interfaceType, false);
            if (promise != null) {
                promise.OnNext(Unit.Default);
                promise.OnCompleted();
                promise.Dispose();
                _resolvePromises.Remove(interfaceType);
            }
        }

        /// <summary>
        /// Pending Subjects are dropped without being completed, so sequences from earlier
        /// OnResolve calls never emit. _currentScope and the shared Singleton are left as they are.
        /// </summary>
        public void Reset()
        {
            _singletons.Clear();
            _resolvePromises.Clear();
            _typeRegistrations.Clear();
            _namedRegistrations.Clear();
            _namedResolvePromises.Clear();
        }
    }
}
