using log4net;
using log4net.Config;

namespace time.track.utils
{
    public static class Shared
    {
        /// <summary>
        /// The portal's log, set up by the log4net section of Web.config.
        /// </summary>
        public static readonly ILog Log = CreateLog();

        private static ILog CreateLog()
        {
            XmlConfigurator.Configure();
            return LogManager.GetLogger(typeof(Shared));
        }
    }
}
