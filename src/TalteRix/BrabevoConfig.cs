/*
 * Reads typed configuration values through a Java bridge singleton: each static getter passes the
 * key and a default to the Java getter of the same type and returns its result.
 */
using UnityEngine;

namespace TalteRix
{
    public class BrabevoConfig {
        /// <summary>
        /// Built during type initialization, so the bridge lookup runs once, before the first
        /// getter call completes.
        /// </summary>
        private static BrabevoConfig instance = new BrabevoConfig();

        public readonly AndroidJavaObject javaObject;

        public static int GetInt(string name, int def) {
            return instance.javaObject.Call<int>("getInt", name, def);
        }

        public static double GetDouble(string name, double def) {
            return instance.javaObject.Call<double>("getDouble", name, def);
        }

        public static bool GetBool(string name, bool def) {
            return instance.javaObject.Call<bool>("getBoolean", name, def);
        }

        public static string GetString(string name, string def) {
            return instance.javaObject.Call<string>("getString", name, def);
        }

        private BrabevoConfig()
        {
            AndroidJavaClass sdkClazz = new AndroidJavaClass("com.unity3d.player.BrabevoGameSDKBridge");
            javaObject = sdkClazz.CallStatic<AndroidJavaObject>("getInstance");
        }
    }
}
