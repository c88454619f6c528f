namespace Fenrario.Trinity.Common.Utilities.UI
{
	using System;
	using System.Windows;
	using System.Windows.Input;

	/// <summary/>
	public class OverrideCursor : IDisposable
	{
		/// <summary>
		/// Captured before the change so Dispose can restore it. A null Mouse.OverrideCursor means
		/// no application-wide override.
		/// </summary>
		private readonly Cursor savedLastCursor;
		private readonly FrameworkElement elementToSetCursorOn;

		/// <summary>
		/// </summary>
		/// <param name="changeToCursor">Cursor to change to while this object stays within the scope.</param>
		/// <param name="elementToSetCursorOn">can be null to set on the OverrideCursor for application scope</param>
		public OverrideCursor(FrameworkElement elementToSetCursorOn, Cursor changeToCursor)
		{
			// Save the given element for this class
			this.elementToSetCursorOn = elementToSetCursorOn;

			// Asserting the value of changeToCursor is actually set to the changeToCursorValue
			// And not just set back to the saved value stored again.
			this.savedLastCursor = this.GetCursorInContext();

			// When the context already shows this cursor, nothing is set, so Dispose also finds
			// current equal to saved and does nothing.
			if(this.GetCursorInContext() != changeToCursor)
			{
				if (this.elementToSetCursorOn != null)
				{
					this.elementToSetCursorOn.Cursor = changeToCursor;
				}
				else
				{
					// With no element, the override is application-wide.
					Mouse.OverrideCursor = changeToCursor;
				}
			}
			else
			{
				// Dont override the cursor at all because we want to override with the same cursor as before.
				// That would just create an additional overrides meaning that we hide too deeply on the mouse override stack
				// and we would have to unhide too many times to unhide it again
				//
				// Instead do nothing because the cursor is already overridden
			}
		}

		/// <summary/>
		private Cursor GetCursorInContext()
		{
			if (this.elementToSetCursorOn == null)
			{
				return Mouse.OverrideCursor;
			}
			else
			{
				return this.elementToSetCursorOn.Cursor;
			}
		}

		/// <summary/>
		public void Dispose()
		{
			// Restores whatever was current at construction, overwriting any change made in
			// between, so nested instances must be disposed in reverse order.
			if (this.GetCursorInContext() != this.savedLastCursor)
			{
				if (this.elementToSetCursorOn != null)
				{
					this.elementToSetCursorOn.Cursor = this.savedLastCursor;
				}
				else
				{
					Mouse.OverrideCursor = this.savedLastCursor;
				}
			}
			else
			{
				// Dont restore it to the same cursor as we never actually did an override in the constructor
				// So just do nothing
			}
		}
	}
}
