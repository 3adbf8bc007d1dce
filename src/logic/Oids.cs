namespace time.track.logic
{
    /// <summary>
    /// The ids of the rows that the code refers to by name, as App_Data/schema.sql inserts them.
    /// </summary>
    public static class Oids
    {
        public const string oidFunctionstimetrackPortalReportsMonthResume = "f0000000-0000-0000-0000-000000000001";
        public const string oidSystemAuditTypeAction = "a0000000-0000-0000-0000-000000000001";
        public const string oidReasonsFault = "r0000000-0000-0000-0000-000000000001";
        public const string oidSchedules = "1";
    }
}
