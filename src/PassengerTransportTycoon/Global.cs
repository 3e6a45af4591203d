using System;
using System.Numerics;

namespace PassengerTransportTycoon
{
    public static class Global
    {
        static readonly string[] Units = { "", "K", "M", "B", "T" };

        /// <summary>
        /// The income of interval seconds, capped at the offline limit: Offline_Award_MaxTime plus
        /// the legends' extra hours.
        /// </summary>
        public static BigInteger GetOfflineMoney(long interval)
        {
            long max = Config.Offline_Award_MaxTime + GameDataManager.instance.GetTotalOfflineTime() * 60L * 60;
            return GameDataManager.instance.Domain.currency.Income * Math.Min(interval, max);
        }

        /// <summary>
        /// The passengers a second the facility seats, from the facility config.
        /// </summary>
        public static float FacilitySeatPerS(int id)
        {
            return GameConfigManager.instance.GetFacilityById(id).seatPerS;
        }

        /// <summary>
        /// Short form with at most two decimals, cut rather than rounded: 1500 gives 1.5K and
        /// 1234567 gives 1.23M; past T the units run aa, ab, ...
        /// </summary>
        public static string serializeNumber(BigInteger num)
        {
            if (num < 1000)
            {
                return num.ToString();
            }
            int unit = (num.ToString().Length - 1) / 3;
            BigInteger hundredths = num * 100 / BigInteger.Pow(1000, unit);
            string text = (hundredths / 100) + "." + (hundredths % 100).ToString("00");
            text = text.TrimEnd('0').TrimEnd('.');
            if (unit < Units.Length)
            {
                return text + Units[unit];
            }
            int n = unit - Units.Length;
            return text + (char)('a' + n / 26) + (char)('a' + n % 26);
        }

        /// <summary>
        /// For example 3725 gives "1h 2m 5s" and 65 gives "1m 5s".
        /// </summary>
        public static string TimeFormat(long seconds)
        {
            long h = seconds / 3600, m = seconds % 3600 / 60, s = seconds % 60;
            if (h > 0) return h + "h " + m + "m " + s + "s";
            if (m > 0) return m + "m " + s + "s";
            return s + "s";
        }

        /// <summary>
        /// For example 3725 gives "01:02:05".
        /// </summary>
        public static string TimeFormatNoWord(long seconds)
        {
            return (seconds / 3600).ToString("00") + ":" + (seconds % 3600 / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
        }

        /// <summary>
        /// Each task asks its base times its number, so every task asks more than the one before.
        /// </summary>
        public static int GetTimeLimitedTargetValue(int id, int targetBase)
        {
            return targetBase * id;
        }

        public static BigInteger GetTimeLimitedAward(int id, long awardBase)
        {
            return awardBase * (BigInteger)id;
        }
    }
}
