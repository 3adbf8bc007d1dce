namespace time.track.logic
{
    /// <summary>
    /// What sign-in puts in Session: the logic over the database, the brand and the signed-in user.
    /// </summary>
    public class TimeTrackLogic
    {
        public Logic Logic { get; set; }
        public BrandConfig BrandConfig { get; set; }
        public string IdUser { get; set; }
        public string Username { get; set; }
        public string AccountID { get; set; }
        public string IdEmployee { get; set; }
        public bool OnlyIsData { get; set; }
    }
}
