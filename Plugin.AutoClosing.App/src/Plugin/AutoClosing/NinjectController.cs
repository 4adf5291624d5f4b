namespace Plugin.AutoClosing
{
    using Ninject;
    using Ninject.Modules;

    /// <summary>
    /// Управление правилами внедрения зависимостей
    /// </summary>
    public class NinjectController
    {
        /// <summary>
        /// Правило, с которым создан контроллер
        /// </summary>
        private readonly NinjectModule defaultModule;

        public NinjectController(NinjectModule module)
        {
            defaultModule = module;
            SetModule(module);
        }

        /// <summary>
        /// Ядро с привязками текущего правила
        /// </summary>
        public IKernel Kernel { get; private set; }

        /// <summary>
        /// Применение нового правила зависимостей
        /// </summary>
        public void SetModule(NinjectModule module) => Kernel = new StandardKernel(module);

        /// <summary>
        /// Возврат к правилу, с которым создан контроллер
        /// </summary>
        public void ResetModule() => SetModule(defaultModule);
    }
}
