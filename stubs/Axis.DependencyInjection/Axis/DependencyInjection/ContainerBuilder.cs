// Stand-in for the maker's Axis.DependencyInjection library: ContainerBuilder, written from its callers, handing on to Autofac.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autofac;

namespace Axis.DependencyInjection
{
    public class ContainerBuilder
    {
        private readonly Autofac.ContainerBuilder builder = new Autofac.ContainerBuilder();
        private readonly List<Type> excludedTypes = new List<Type>();
        private readonly List<Func<Type, bool>> isExcluded = new List<Func<Type, bool>>();
        private readonly List<string> assemblyNames = new List<string>();

        public void ExcludedTypes(params Type[] types) => excludedTypes.AddRange(types);

        public void AddIsExcluded(Func<Type, bool> predicate) => isExcluded.Add(predicate);

        /// <summary>All classes of the named assemblies, internal ones included, as themselves and their interfaces.</summary>
        public void RegisterAllTypesInAssemblies(params string[] names) => assemblyNames.AddRange(names);

        public void Register<T>() => builder.RegisterType<T>().AsSelf().AsImplementedInterfaces();

        public void RegisterAsSingleInstance<T>() => builder.RegisterType<T>().AsSelf().AsImplementedInterfaces().SingleInstance();

        public void RegisterAsSingleInstance<T>(T instance) where T : class => builder.RegisterInstance(instance).AsSelf().AsImplementedInterfaces();

        public IResolver Build()
        {
            Assembly[] assemblies = assemblyNames.Select(TryLoad).Where(a => a != null).ToArray();
            builder.RegisterAssemblyTypes(assemblies)
                .Where(t => !t.IsDefined(typeof(CompilerGeneratedAttribute), false) && !IsExcluded(t) && !IsSingleInstance(t))
                .AsSelf()
                .AsImplementedInterfaces();
            builder.RegisterAssemblyTypes(assemblies)
                .Where(t => !t.IsDefined(typeof(CompilerGeneratedAttribute), false) && !IsExcluded(t) && IsSingleInstance(t))
                .AsSelf()
                .AsImplementedInterfaces()
                .SingleInstance();
            return new Resolver(builder.Build());
        }

        /// <summary>A named assembly that is not present is skipped.</summary>
        private static Assembly TryLoad(string name)
        {
            try { return Assembly.Load(name); }
            catch (System.IO.FileNotFoundException) { return null; }
        }

        private static bool IsSingleInstance(Type type) => type.IsDefined(typeof(Axis.Core.DependencyInjection.SingleInstanceAttribute), false);

        private bool IsExcluded(Type type)
        {
            IEnumerable<Type> related = new[] { type }.Concat(type.GetInterfaces())
                .Select(t => t.IsGenericType ? t.GetGenericTypeDefinition() : t);
            return related.Any(excludedTypes.Contains) || isExcluded.Any(predicate => predicate(type));
        }

        private sealed class Resolver : IResolver
        {
            private readonly IContainer container;

            public Resolver(IContainer container) => this.container = container;

            public T Resolve<T>() => container.Resolve<T>();

            public void Dispose() => container.Dispose();
        }
    }
}
