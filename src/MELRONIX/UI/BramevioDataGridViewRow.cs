using System.Windows.Forms;

namespace MELRONIX.UI
{
	class BramevioDataGridViewRow : DataGridViewRow
	{
		/// <summary>
		/// -1 means no status has been shown for this row yet.
		/// </summary>
		public int lastStatus = -1;
	}
}
