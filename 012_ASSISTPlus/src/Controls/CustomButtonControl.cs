/*
 * A WPF button that runs its bound command when a stylus is lifted, rather than waiting for a
 * click. When a mouse press comes from a stylus, it releases all captures and marks the press
 * handled, which leaves OnStylusUp to run the command. Dispose clears all bindings on the button,
 * and the lifecycle hooks do nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ASSIST_Plus.Interface;

namespace ASSIST_Plus.Controls
{
	public sealed class CustomButtonControl : Button, IDisposable, IExtendedLifecycle, INotifyPropertyChanged
	{
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public void Dispose()
		{
			BindingOperations.ClearAllBindings(this);
		}

		void IExtendedLifecycle.Loaded()
		{
		}

		void IExtendedLifecycle.Unloaded()
		{
		}

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Mouse events that a stylus raises carry a StylusDevice, so a real mouse press skips
			// this branch.
			if (e.StylusDevice != null)
			{
				ReleaseMouseCapture();
				ReleaseAllTouchCaptures();
				ReleaseStylusCapture();

				e.Handled = true;
			}
		}

		protected override void OnStylusUp(StylusEventArgs e)
		{
			// The command runs only when the button is enabled and CanExecute accepts the same
			// CommandParameter; otherwise the stylus-up is left unhandled and captures are kept.
			if (IsEnabled && Command != null && Command.CanExecute(CommandParameter))
			{
				Command.Execute(CommandParameter);
				ReleaseMouseCapture();
				ReleaseAllTouchCaptures();
				ReleaseStylusCapture();
				e.Handled = true;
			}
		}

		public void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			var eventHandler = PropertyChanged;
			if (eventHandler != null)
			{
				eventHandler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
