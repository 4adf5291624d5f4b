namespace Plugin.AutoClosing.App.Models.Config
{
    /// <summary>
    /// Класс конфигурации для правила закрытия для самовывоза при режиме закрытия "По статусу".
    /// </summary>
    public class SelfDeliveryStatusCloseRuleConfig : SelfDeliverySessionCloseRuleConfig
    {
        #region Constructors

        #region Public Constructors

        #endregion

        #endregion
    }
}
