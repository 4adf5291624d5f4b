namespace Plugin.AutoClosing.App.Models.Config
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Класс конфигурации для правила закрытия самовывоза по истечению времени.
    /// </summary>
    public class SelfDeliveryTimeCloseRuleConfig : SelfDeliverySessionCloseRuleConfig
    {
        #region Public Properties

        /// <summary>
        /// Время, по истечению которого действует правило
        /// </summary>
        [XmlIgnore]
        public TimeSpan Time { get; set; }

        /// <summary>
        /// Строковое представление времени для сериализации
        /// </summary>
        [Browsable(false)]
        [XmlElement(DataType = "duration", ElementName = "Time")]
        public string TimeString
        {
            // TimeSpan is not written by XmlSerializer, so Time is ignored and saved through this
            // string. For example, 24 hours is written as "1.00:00:00".
            get => Time.ToString();
            // An empty or missing element becomes zero. Text that TimeSpan.Parse cannot read
            // throws while the config is loading.
            set => Time = string.IsNullOrEmpty(value) ? TimeSpan.Zero : TimeSpan.Parse(value);
        }

        #endregion
    }
}
