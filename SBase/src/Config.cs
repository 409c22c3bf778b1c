namespace SBase
{
    /// <summary>
    /// The Lordalia.config DataSet, under the name the business classes use.
    /// </summary>
    public class Config : DatabaseHandlers.Config
    {
    }
}
