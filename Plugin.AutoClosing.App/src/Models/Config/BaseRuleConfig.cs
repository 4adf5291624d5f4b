namespace Plugin.AutoClosing.App.Models.Config
{
    /// <summary>
    /// Базовый класс конфигурации для правила закрытия
    /// </summary>
    public class BaseRuleConfig
    {
        #region Public Properties

        /// <summary>
        /// Значение определяющее будет ли действовать правило
        /// </summary>
        public bool IsActive { get; set; }

        #endregion
    }
}
