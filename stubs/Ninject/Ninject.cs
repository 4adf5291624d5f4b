// Stand-in for Ninject, which no registry serves here: only what NinjectController and
// PluginContextModule call. A binding makes its service anew on every Get.
using System;
using System.Collections.Generic;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel : IServiceProvider
    {
        /// <summary>Throws InvalidOperationException when T has no binding.</summary>
        T Get<T>();
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, Func<IContext, object>> bindings = new Dictionary<Type, Func<IContext, object>>();

        public StandardKernel(params NinjectModule[] modules)
        {
            foreach (var module in modules)
                module.OnLoad(this);
        }

        public T Get<T>()
        {
            if (!bindings.ContainsKey(typeof(T)))
                throw new InvalidOperationException($"No binding for {typeof(T)}.");
            return (T)GetService(typeof(T));
        }

        public object GetService(Type serviceType)
            => bindings.TryGetValue(serviceType, out var factory) ? factory(new Context(this)) : null;

        internal void AddBinding(Type service, Func<IContext, object> factory) => bindings[service] = factory;

        private sealed class Context : IContext
        {
            public Context(IKernel kernel) => Kernel = kernel;

            public IKernel Kernel { get; }
        }
    }
}

namespace Ninject.Activation
{
    /// <summary>What a binding's method is given.</summary>
    public interface IContext
    {
        IKernel Kernel { get; }
    }
}

namespace Ninject.Modules
{
    /// <summary>A set of bindings, made by Load when a kernel loads the module.</summary>
    public abstract class NinjectModule
    {
        private StandardKernel kernel;

        public abstract void Load();

        protected BindingBuilder<T> Bind<T>() => new BindingBuilder<T>(kernel);

        internal void OnLoad(StandardKernel target)
        {
            kernel = target;
            Load();
        }
    }
}

namespace Ninject.Syntax
{
    public sealed class BindingBuilder<T>
    {
        private readonly StandardKernel kernel;

        internal BindingBuilder(StandardKernel kernel) => this.kernel = kernel;

        public void ToMethod(Func<IContext, T> method) => kernel.AddBinding(typeof(T), context => method(context));
    }
}
