using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    public partial class SdhRateName
    {
        /// <summary>
        /// A new rate: not stored yet (-1) and active.
        /// </summary>
        public SdhRateName()
        {
            RateNameID = -1;
            IsActive = true;
            Name = "";
        }
    }
}
