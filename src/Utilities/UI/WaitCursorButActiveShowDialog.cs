namespace Fenrario.Trinity.Common.Utilities.UI
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// Still allow showing dialog while busy loading content hiding behind window while having wait cursor activated
	/// 
	/// You can use this class in a using statement in your code, 
	/// using ^()
	/// {
	///		new WaitCursorButActiveShowDialog(dialogParent)'
	///		DoLoadsOfLoadingCode();
	///		dialog.ShowDialog;
	/// }
	/// </summary>
	public class WaitCursorButActiveShowDialog : OverrideCursor
	{
		/// <summary/>
		public WaitCursorButActiveShowDialog(FrameworkElement elementToSetCursorOn)
			: base(elementToSetCursorOn, Cursors.Wait)
		{
		}
	}
}
