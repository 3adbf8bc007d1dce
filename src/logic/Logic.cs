using System.Configuration;

namespace time.track.logic
{
    /// <summary>
    /// The logic over the database that Web.config's TimeTrack connection names.
    /// </summary>
    public class Logic
    {
        public Logic()
        {
            DbMethods = new DbMethods(ConfigurationManager.ConnectionStrings["TimeTrack"].ConnectionString);
            Core = new Core(DbMethods);
            Parameters = new Parameters(DbMethods);
        }

        public Core Core { get; private set; }
        public Parameters Parameters { get; private set; }
        public DbMethods DbMethods { get; private set; }
    }
}
