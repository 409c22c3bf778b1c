using System;
using System.Collections.Generic;

namespace SPMS2CRS
{
    /// <summary>
    /// The guest registration setup of a venue as the guest web service stores it: the fields the
    /// online registration form shows. It travels binary-serialized, so it stays [Serializable].
    /// </summary>
    [Serializable]
    public class GuestRegistrationSetup
    {
        public List<GuestRegistrationField> Fields;
    }

    [Serializable]
    public class GuestRegistrationField
    {
        public string Description;
        public string DisplayText;
        public int DisplayOrder;
        public bool Visible;
        public bool Enforced;
    }
}
