using System.Configuration;

namespace time.track.logic
{
    /// <summary>
    /// The brand that the reports show, named by Web.config's BrandName setting.
    /// </summary>
    public class BrandConfig
    {
        public string Name { get; } = ConfigurationManager.AppSettings["BrandName"];
    }
}
