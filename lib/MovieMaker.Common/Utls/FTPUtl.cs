namespace MovieMaker.Common.Utls
{
    /// <summary>
    /// Endpoint of the feedback/report upload. Placeholders: the feedback stand-in sends nothing.
    /// </summary>
    public static class FTPUtl
    {
        public static string Rpt_Url
        {
            get { return "ftp://ftp.vendor.example/report/"; }
        }

        public static string Rpt_User
        {
            get { return "report"; }
        }

        public static string Rpt_Pwd
        {
            get { return string.Empty; }
        }
    }
}
