/*
 * Declares an empty class whose only member is a constructor that does nothing.
 */
namespace TorteBex.FrontDesk
{
    public class PaxList
    {
        #region Constructors (1) 

            public PaxList()
            {
                
            }

        #endregion Constructors 
    }
}
