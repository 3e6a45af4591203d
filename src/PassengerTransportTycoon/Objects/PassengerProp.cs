using System;

namespace PassengerTransportTycoon.Objects
{
    /// <summary>
    /// What every passenger moves with.
    /// </summary>
    [Serializable]
    public class PassengerProp
    {
        public float speed = 1;
    }
}
