// log4net reads its configuration from App.config.
[assembly: log4net.Config.XmlConfigurator]
