/*
 * Each switch property passes its own name to Get, which looks up that row of the parameters
 * table; a missing row, or a failed read for which Query gives null, counts as false, and the
 * tests' value 1 reads as true.
 */
using System;
using System.Data;

namespace time.track.logic
{
    /// <summary>
    /// The portal's switches, read from the parameters table on each use.
    /// </summary>
    public class Parameters
    {
        private readonly DbMethods dbMethods;

        public Parameters(DbMethods dbMethods)
        {
            this.dbMethods = dbMethods;
        }

        public bool PortalUseDemo
        {
            get { return Get("PortalUseDemo"); }
        }

        public bool HiddeExtraHours
        {
            get { return Get("HiddeExtraHours"); }
        }

        private bool Get(string name)
        {
            DataTable parameter = dbMethods.Query("SELECT value FROM parameters WHERE name = @p0", name);
            return parameter != null && parameter.Rows.Count > 0 && Convert.ToBoolean(parameter.Rows[0]["value"]);
        }
    }
}
