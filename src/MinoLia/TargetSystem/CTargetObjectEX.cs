/*
 * Target object built from a data row, with a drop handler that does nothing.
 */
using System.Data;
using System.Windows.Forms;

namespace MinoLia.TargetSystem
{
	public class CTargetObject : MinoLia.Foundation.TargetSystem.CTargetObject	{

		public CTargetObject(DataRow pRow) : base(pRow) { }

		public void DropOn(object Source)
		{
		}
	}
}
