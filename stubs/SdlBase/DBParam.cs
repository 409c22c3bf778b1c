// Stands in for a data contract of the desktop's data service (SdlBase.LordaliaWCF.Structs, which
// some callers spell SdlBase.SemperWCF.Structs): one parameter of a query sent to it.
using System.Data;

namespace SdlBase.LordaliaWCF.Structs
{
    public struct DBParam
    {
        public string Name { get; set; }
        public DbType DBType { get; set; }
        public object Value { get; set; }
    }
}
