/*
 * A bill category is a section built only from id, priority and text; the other base arguments are
 * null, 0 and null.
 */
using BackendLibrary.Backend.Utils;

namespace BackendLibrary.Backend.ModelFolder.Billing
{
    public class BillCategory : AbstractSection
    {
        #region Constructor

        public BillCategory(int id, int priority, string text)
            : base(id, priority, text, null, 0, null) { }

        #endregion
    }
}
