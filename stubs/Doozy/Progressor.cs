// Stand-in for the Doozy UI kit's Progressor (Doozy.Engine.Progress): a value between 0 and a
// maximum, shown as a 0..1 fill. Only the members the project's files call.
using UnityEngine;

namespace Doozy.Engine.Progress
{
    public class Progressor : MonoBehaviour
    {
        public float MaxValue { get; private set; } = 1;
        public float Value { get; private set; }

        /// <summary>The fill, 0..1.</summary>
        public float Progress => MaxValue > 0 ? Value / MaxValue : 0;

        public void SetMax(float max)
        {
            MaxValue = max;
            SetValue(Value);
        }

        public void SetValue(float value) => Value = Mathf.Min(Mathf.Max(value, 0), MaxValue);

        public void SetProgress(float progress) => SetValue(Mathf.Clamp01(progress) * MaxValue);
    }
}
