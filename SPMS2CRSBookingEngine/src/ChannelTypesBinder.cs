using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SPMS2CRS
{
    /// <summary>
    /// The binder of the BinaryFormatters that read what the channel service and the guest web API
    /// send back: it binds the SPMS2CRS records (and the agents) and the primitives, strings, lists,
    /// arrays and images they hold, and refuses any other type.
    /// </summary>
    public sealed class ChannelTypesBinder : SerializationBinder
    {
        private static readonly string[] mAssemblies = { "SPMS2CRSBookingEngine", "BelraBex" };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type lType = Type.GetType(typeName + ", " + assemblyName);
            if (lType == null || !isAllowed(lType))
                throw new SerializationException("The type '" + typeName + "' is not one that a channel message holds");
            return lType;
        }

        private static bool isAllowed(Type pType)
        {
            if (pType.IsArray)
                return isAllowed(pType.GetElementType());
            if (pType.IsGenericType)
                return pType.GetGenericTypeDefinition() == typeof(List<>) && pType.GetGenericArguments().All(isAllowed);
            if (pType.IsPrimitive || pType == typeof(string) || pType == typeof(decimal) || pType == typeof(DateTime) || pType == typeof(System.Drawing.Bitmap))
                return true;
            return mAssemblies.Contains(pType.Assembly.GetName().Name) && (pType.Namespace == "SPMS2CRS" || pType.FullName == "BelraBex.SdlAgent");
        }
    }
}
