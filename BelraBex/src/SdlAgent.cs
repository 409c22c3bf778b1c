using System;

namespace BelraBex
{
    /// <summary>
    /// A travel agent who books the venue through the own channel at its rate.
    /// </summary>
    [Serializable]
    public class SdlAgent
    {
        public int AgentID;
        public string Name;
        public string Email;
        public int RateNameID;
    }
}
