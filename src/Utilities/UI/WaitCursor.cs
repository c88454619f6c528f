namespace Fenrario.Trinity.Common.Utilities.UI
{
	using System.Windows.Input;

	/// <summary/>
	public class WaitCursor : OverrideCursor
	{
		/// <summary/>
		public WaitCursor()
			: base(null, Cursors.Wait)
		{
		}
	}
}
