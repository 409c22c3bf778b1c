using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdlCache
    {
        /// <summary>
        /// The contact types of SdlContactTypes, read on each use.
        /// </summary>
        public static List<SdlContactType> LuContactTypes { get { return SdlContactType.LoadAll(); } }

        /// <summary>
        /// The bank account types (cheque, savings, ...) of SdlLookupBankAccountTypes.
        /// </summary>
        public static LookupTable LuLookupBankAccountTypes { get { return new LookupTable("SdlLookupBankAccountTypes", "BankAccountTypeID"); } }

        /// <summary>
        /// The POS terminals of SdPosTerminals.
        /// </summary>
        public static List<SdhTerminal> Terminals { get { return SdhTerminals.LoadAll(); } }

        /// <summary>
        /// The stock storage areas of SdlStorageAreas.
        /// </summary>
        public static List<StorageArea> StorageAreas { get { return StorageArea.LoadAll(); } }

        internal static void ReloadProductTypes()
        {
            lock (mLock)
            {
                mProductTypes = null;
            }
        }
    }
}
