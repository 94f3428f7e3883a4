/*
 * DataTable subclass with no added members of its own, used as the return type for table reads.
 */
using System.Data;

namespace MinoLia.Foundation
{
    public class DatatableUG : DataTable
    {
        public DatatableUG()
        {
        }
    }
}
