namespace Fenrario.Trinity.Common.Utilities.UI
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// Show waitcursor when the last child loads in a control where there is declared many children objects
	/// 
	/// Use this in for instance: 
	/// for (int i = 0; i &lt; 300; i++)
	/// {
	///		panel.Children.Add(new UIElement(i));
	/// }
	/// 
	/// you can either disable the user controls in the inside or you can show a waitcursor.
	/// You cant see the children anyway while the panel adds them, so what's the diff right
	/// </summary>
	public class WaitCursorOnChildrenLoaded : IDisposable
	{
		/// <summary>
		/// Children that were not yet loaded when counted; the wait cursor stays until this list
		/// empties after Dispose.
		/// </summary>
		private readonly List<Control> childrenToWaitForLoaded = new List<Control>();
		private OverrideCursor waitCursor;
		private readonly Panel parentPanel;
		/// <summary>
		/// False until Dispose, so Loaded events before then never release the cursor while
		/// children may still be added.
		/// </summary>
		private bool allowedToDisposeWaitCursorOnChildLoaded = false;

		public WaitCursorOnChildrenLoaded(FrameworkElement elementToSetCursorOn, Panel panelAddingChildren)
		{
			this.parentPanel = panelAddingChildren;

			// activate waitcursor on whole form to indicate busy state
			if (waitCursor == null)
			{
				// The wait cursor shows from construction on; add the children, then Dispose.
				waitCursor = new OverrideCursor(elementToSetCursorOn, Cursors.Wait);
			}
		}

		protected void AddLoadWaitCursor(Control control)
		{
			// Only need to add loaded listener event and show wait cursor if control is not already loaded 
			if (!control.IsLoaded)
			{
				this.childrenToWaitForLoaded.Add(control);
				control.Loaded += this.ControlLoaded;
			}
		}

		private void ControlLoaded(object sender, RoutedEventArgs e)
		{
			var control = sender as Control;
			if (control != null)
			{
				// Unsubscribed on the first Loaded, so each child is counted once.
				control.Loaded -= this.ControlLoaded;

				if (this.childrenToWaitForLoaded.Contains(control))
				{
					this.childrenToWaitForLoaded.Remove(control);
				}

				// When all child controls are loaded we can dispose the wait cursor
				// else the wait cursor will be till the user has used the grid as all it s subcontrol and not just the child controls
				// have been loaded
				if (this.allowedToDisposeWaitCursorOnChildLoaded && this.childrenToWaitForLoaded.Count <= 0)
				{
					if (this.waitCursor != null)
					{
						this.waitCursor.Dispose();
						this.waitCursor = null;
					}
				}
			}
		}

		public void Dispose()
		{
			// Only dispose the waitcursor when all children are loaded. the cursor will show up multiple times though...
			// Asserting that the developer want to wait on all children inside the panelAddingChildren panel
			// And not just have the wait cursor shown for more than a few childs
			// So traverse all children inside this parent panel
			this.allowedToDisposeWaitCursorOnChildLoaded = true;

			// Only Control children are tracked; other elements never delay the release. A child
			// that never loads keeps the cursor shown.
			foreach(var child in this.parentPanel.Children)
			{
				var childControl = child as Control;
				if(childControl != null)
				{
					// Only wait for the child control if it is not already loaded and is not already beeing waiting for
					if (!childControl.IsLoaded && !this.childrenToWaitForLoaded.Contains(childControl))
					{
						// Wait for this child to be loaded and do the real waitcursor stuff in there 
						this.AddLoadWaitCursor(childControl);
					}
				}
		   }

			// But if all children are already loaded (not even one child is passed a loaded eventhandler)
			// then kill the waitcursor
			if (this.childrenToWaitForLoaded.Count <= 0)
			{
				// Nothing is left to wait for, so release now; otherwise the last Loaded handler
				// releases it.
				this.waitCursor.Dispose();
				this.waitCursor = null;
			}
		}
	}
}
