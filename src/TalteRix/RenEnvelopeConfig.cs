/*
 * Wraps an Android Java configuration object and forwards typed lookups by name to it. Each lookup
 * passes along a default value for the Java side to return when the name is missing. Unity
 * serialization of this class covers only the public P1, P2 and P3 fields, not the private Java
 * handle.
 */
using System;
using UnityEngine;

namespace TalteRix
{
    [Serializable]
    public class RenEnvelopeConfig
    {
        /// <summary>
        /// Every getter goes to this object, and nothing is cached, so each lookup is a new JNI
        /// call.
        /// </summary>
        private AndroidJavaObject reConfig;

        public int P1;
        public int P2;
        public int P3;

        public RenEnvelopeConfig(AndroidJavaObject config)
        {
            reConfig = config;
        }

        /// <summary>
        /// 获取名称获取布尔值
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <param name="defValue">找不到的话指定返回的值</param>
        public bool GetBoolean(string name, bool defValue)
        {
            return reConfig.Call<bool>("getBoolean", name, defValue);
        }

        /// <summary>
        /// 获取名称获取整数
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <param name="defValue">找不到的话指定返回的值</param>
        public int GetInt(string name, int defValue)
        {
            // The Java method's int result comes back as a primitive, so no unboxing call is
            // needed, unlike the withdrawal record's numbers.
            return reConfig.Call<int>("getInt", name, defValue);
        }

        /// <summary>
        /// 获取名称获取双精度浮点数
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <param name="defValue">找不到的话指定返回的值</param>
        public double GetDouble(string name, double defValue)
        {
            return reConfig.Call<double>("getDouble", name, defValue);
        }

        /// <summary>
        /// 获取名称获取字符串
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <param name="defValue">找不到的话指定返回的值</param>
        public string GetString(string name, string defValue)
        {
            return reConfig.Call<string>("getString", name, defValue);
        }

        /// <summary>
        /// 获取json形式的完整配置
        /// </summary>
        public string GetTotalString()
        {
            // This calls the Java object's own toString, so the returned text has whatever format
            // that class produces.
            return reConfig.Call<string>("toString");
        }
    }
}
