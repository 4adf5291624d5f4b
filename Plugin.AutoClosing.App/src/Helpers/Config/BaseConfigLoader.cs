using System.Reflection;
using System.IO;
using Plugin.AutoClosing.App.Extensions;

namespace Plugin.AutoClosing.App.Helpers.Config
{
    /// <summary>
    /// Базовый класс загрузчика конфигурации (xml-файл).
    /// </summary>
    public abstract class BaseConfigLoader<TConfig>
        where TConfig : class
    {
        #region Abstract Properties

        /// <summary>
        /// Название файла конфигурации с конфигурацией по умолчанию.
        /// </summary>
        protected abstract string BaseConfigFileName { get; }

        /// <summary>
        /// Название файла конфигурации.
        /// </summary>
        protected abstract string ConfigFileName { get; }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Метод возвращает конфигурацию по умолчанию.
        /// </summary>
        protected abstract TConfig GetDefaultConfig();

        #endregion

        #region Protected Methods

        /// <summary>
        /// Save calls ToXml directly, so overriding this method does not change how the config is
        /// written.
        /// </summary>
        protected virtual string GetConfigAsString(TConfig config)
            => config.ToXml();

        protected virtual TConfig GetConfigAsObject(string config)
            => config.FromXml<TConfig>();

        /// <summary>
        /// Метод возвращает путь к файлу конфигурации по умолчанию в папке плагина.
        /// </summary>
        protected virtual string GetBaseConfigFilePath()
        {
            // A blank default file name turns off the bundled-default lookup, and Load falls back
            // to GetDefaultConfig.
            if (string.IsNullOrWhiteSpace(BaseConfigFileName))
                return null;

            // The default file is looked up next to the plugin assembly, not in the configs
            // directory.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseConfigFileName);
        }

        /// <summary>
        /// Метод возвращает путь к файлу конфигурации в папке конфигурации.
        /// </summary>
        protected virtual string GetConfigFilePath()
            => Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);

        #endregion

        #region Public Methods

        /// <summary>
        /// Метод загружает конфигурацию.
        /// </summary>
        public virtual TConfig Load()
        {
            // Precedence is the config file first, then the bundled default, then the built-in
            // default. The last two are written out, so after the first run the config file always
            // exists.
            var config = GetDefaultConfig();

            var path = GetConfigFilePath();
            if (path != null && File.Exists(path))
            {
                var text = File.ReadAllText(path);
                // The file is returned as read, with no merge with the defaults. Rule elements
                // missing from it come back null.
                return GetConfigAsObject(text);
            }

            path = GetBaseConfigFilePath();
            if (path != null && File.Exists(path))
            {
                var text = File.ReadAllText(path);
                config = GetConfigAsObject(text);
                // Copies the bundled default into the configs directory, so the next load reads it
                // from there.
                Save(config);
                return config;
            }

            Save(config);
            return config;
        }

        /// <summary>
        /// Метод сохраняет конфигурацию.
        /// </summary>
        public virtual void Save(TConfig config)
        {
            var data = config.ToXml();

            // Replaces the whole file. The configs directory must already exist.
            File.WriteAllText(GetConfigFilePath(), data);
        }

        #endregion
    }
}
