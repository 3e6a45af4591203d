namespace PassengerTransportTycoon
{
    /// <summary>
    /// The game's settings. Channel and UID are filled in at start, and the server's online
    /// parameters (NetworkUtil) may replace CODEID, RATE, TOTAL_GDT_SHOW_COUNT, TIPS, TIP and
    /// LastFacilityID01.
    /// </summary>
    public static class Config
    {
        public static string Pkg = "tycoon";
        public static string Channel = "";
        public static string UID = "";

        //激励视频广告位ID
        public static string CODEID = "reward_video";
        public static string RATE = "";
        public static string TIPS = "";
        public static string TIP = "Bonus videos are used up for today";

        //场景1最后一个设施
        public static int LastFacilityID01 = 6;

        public static bool DEBUG = false;

        //优量汇广告最多展示次数
        public static int TOTAL_GDT_SHOW_COUNT = 10;

        //离线收益最长时间(秒)
        public static int Offline_Award_MaxTime = 2 * 60 * 60;

        //每次双倍收益时长(秒)
        public static int Double_Earn_Interval = 30 * 60;

        public static int Ad_Cost_Diamond = 20;

        //广告位置
        public const string POSITION_OFFLINE = "offline";
        public const string POSITION_TIME_LIMITED = "time_limited";
        public const string POSITION_LEGEND = "legend";
        public const string POSITION_DOUBLE_INCOME = "double_income";
        public const string POSITION_BUS = "bus";
        public const string POSITION_VIP_CAR = "vip_car";
        public const string POSITION_CASH_SPEED = "cash_speed";
        public const string POSITION_TUHAO = "tuhao";
    }
}
