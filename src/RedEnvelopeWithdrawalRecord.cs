/*
 * Wraps an Android Java withdrawal record and reads each field through JNI calls on demand, so it
 * caches no copy of the values. Numeric getters take a boxed Java number and unbox it with a
 * second call. The status is mapped from the Java enum's ordinal position.
 */
using UnityEngine;

public class RedEnvelopeWithdrawalRecord
{
    /// <summary>
    /// The Java-side record that every getter calls into; it is set once by the constructor.
    /// </summary>
    private AndroidJavaObject androidRecord;
    public RedEnvelopeWithdrawalRecord(AndroidJavaObject record)
    {
        this.androidRecord = record;
    }

    /// <summary>
    /// 获取提现订单ID
    /// </summary>
    public string GetOrderId()
    {
        return androidRecord.Call<string>("getOrderId");
    }

    /// <summary>
    /// 获取提现金额
    /// </summary>
    public int GetAmount()
    {
        // getAmount yields a boxed Java object rather than a primitive, so intValue is called on
        // it to get the int.
        return this.androidRecord.Call<AndroidJavaObject>("getAmount").Call<int>("intValue");
    }

    /// <summary>
    /// 获取提现时间
    /// </summary>
    public long GetTimestamp()
    {
        return this.androidRecord.Call<AndroidJavaObject>("getTimestamp").Call<long>("longValue");
    }

    /// <summary>
    /// 获取提现状态
    /// </summary>
    public Status GetStatus()
    {
        // This maps by ordinal, not by constant name, so the result follows the declaration order
        // of the Java constants. For example, ordinal 1 gives Rejected, and any ordinal other than
        // 0, 1 or 2 gives Unknown.
        int statusValue = this.androidRecord.Call<AndroidJavaObject>("getStatus").Call<int>("ordinal");
        if (statusValue == 0)
        {
            return Status.Accepted;
        } 
        else if (statusValue == 1)
        {
            return Status.Rejected;
        } 
        else if (statusValue == 2)
        {
            return Status.Paid;
        }
        else
        {
            return Status.Unknown;
        }
    }

    /// <summary>
    /// 获取提现状态更新时间
    /// </summary>
    public long GetStatusUpdateTimestamp()
    {
        return this.androidRecord.Call<AndroidJavaObject>("getStatusUpdateTimestamp").Call<long>("longValue");
    }

    /// <summary>
    /// 获取失败描述
    /// </summary>
    /// <returns>
    /// GetStatus() == Accepted 时为空字符串
    /// GetStatus() == Rejected 时返回为失败描述
    /// GetStatus() == Paid 时返回为空字符串
    /// </returns>
    public string GetDescribe()
    {
        return this.androidRecord.Call<string>("getDescribe");
    }

    /// <summary>
    /// The first three values equal the Java ordinals that GetStatus checks. Unknown is returned
    /// only for an unmatched ordinal.
    /// </summary>
    public enum Status
    {
        Accepted = 0,
        Rejected = 1,
        Paid = 2,
        Unknown = 3
    }
}
