/*
 * A WPF container for editing one labware component inside a Telerik RadWindow: it hosts view,
 * icon and configuration content, validates the bound component as it changes, and offers Save,
 * Cancel and error-list commands. Assigning LabwareComponent moves event subscriptions from the
 * old component to the new one and runs a check. The failed rules from that check go into
 * ValidationErrors, which sets IsInvalid and refreshes the error window's view model. Save is
 * allowed only for a named, valid component, and the window closes after the library saves it.
 * Once the template is applied, closing the parent window closes the error window and may reset
 * unsaved edits through the library.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Logging;
using ASSIST_Plus.ViewModels.Dialogs;
using ASSIST_Plus.Views.Dialogs;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.Controls
{
	public class LabwareComponentConfigContainer : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// This property and IconContent and ViewContent have no callback, so PropertyChanged fires
		/// only from their CLR setters, not when a binding or style sets the value.
		/// </summary>
		public static readonly DependencyProperty ConfigurationContentProperty = DependencyProperty.Register(
			"ConfigurationContent",
			typeof(object),
			typeof(LabwareComponentConfigContainer));

		public static readonly DependencyProperty IconContentProperty = DependencyProperty.Register(
			"IconContent",
			typeof(object),
			typeof(LabwareComponentConfigContainer));

		/// <summary>
		/// The callback runs for every value change, including ones from bindings that skip the CLR
		/// setter, so subscriptions and checks always follow the current component.
		/// </summary>
		public static readonly DependencyProperty LabwareComponentProperty = DependencyProperty.Register(
			"LabwareComponent",
			typeof(object),
			typeof(LabwareComponentConfigContainer),
			new PropertyMetadata(LabwareComponentChanged));

		public static readonly DependencyProperty ValidationErrorsProperty = DependencyProperty.Register(
			"ValidationErrors",
			typeof(IEnumerable),
			typeof(LabwareComponentConfigContainer),
			new PropertyMetadata(OnValidationErrorsPropertyChanged));

		public static readonly DependencyProperty ViewContentProperty = DependencyProperty.Register(
			"ViewContent",
			typeof(object),
			typeof(LabwareComponentConfigContainer));

		/// <summary>
		/// Created once in the constructor and reused: Execute_Error shows or focuses this same
		/// window, and Window_Closed closes it.
		/// </summary>
		private ValidationErrorWindow _validationErrorWindow;
		/// <summary>
		/// Set from the component's status at assignment and read only by Window_Closed.
		/// </summary>
		private bool _isNewConfig;
		private bool _isInvalid;

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public LabwareComponentConfigContainer()
		{
			DefaultStyleKey = typeof(LabwareComponentConfigContainer);
			// Only Save has a can-execute check; Cancel and Errors can always run.
			CommandSave = new RelayCommand(Execute_Save, Can_Save);
			CommandCancel = new RelayCommand(Execute_Cancel);
			CommandErrors = new RelayCommand(Execute_Error);
			_validationErrorWindow = new ValidationErrorWindow();
		}

		public ICommand CommandCancel
		{
			get;
			private set;
		}

		public ICommand CommandErrors
		{
			get;
			private set;
		}

		public ICommand CommandSave
		{
			get;
			private set;
		}

		public object ConfigurationContent
		{
			get
			{
				return GetValue(ConfigurationContentProperty);
			}

			set
			{
				// An equal value returns early, so a set that changes nothing raises no
				// PropertyChanged; the other setters follow the same pattern.
				if (Equals(ConfigurationContent, value))
				{
					return;
				}

				SetValue(ConfigurationContentProperty, value);
				OnPropertyChanged();
			}
		}

		public object IconContent
		{
			get
			{
				return GetValue(IconContentProperty);
			}

			set
			{
				if (Equals(IconContent, value))
				{
					return;
				}

				SetValue(IconContentProperty, value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Diese Eigenschaft gibt an ob die Konfigurationen gültigg sind.
		/// </summary>
		public bool IsInvalid
		{
			get
			{
				return _isInvalid;
			}

			private set
			{
				if (_isInvalid == value)
				{
					return;
				}

				_isInvalid = value;
				OnPropertyChanged();
			}
		}

		public ILabwareComponent LabwareComponent
		{
			get
			{
				return GetValue(LabwareComponentProperty) as ILabwareComponent;
			}

			set
			{
				if (object.Equals(LabwareComponent, value))
				{
					return;
				}

				SetValue(LabwareComponentProperty, value);
				OnPropertyChanged();
			}
		}

		public IEnumerable ValidationErrors
		{
			get
			{
				return (IEnumerable)GetValue(ValidationErrorsProperty);
			}

			set
			{
				if (Equals(ValidationErrors, value))
				{
					return;
				}

				SetValue(ValidationErrorsProperty, value);
				// ValidationRuleResult is derived from ValidationErrors, so listeners of both
				// names are notified.
				OnPropertyChanged("ValidationRuleResult");
				OnPropertyChanged();
			}
		}

		public object ViewContent
		{
			get
			{
				return GetValue(ViewContentProperty);
			}

			set
			{
				if (Equals(ViewContent, value))
				{
					return;
				}

				SetValue(ViewContentProperty, value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Resolved from the logical Parent on each access; any parent other than a RadWindow
		/// throws, so OnApplyTemplate, Cancel and Save need the container to sit directly in a
		/// RadWindow.
		/// </summary>
		private RadWindow ParentWindow
		{
			get
			{
				if (Parent is RadWindow window)
				{
					return window;
				}

				throw new Exception("Info an Entwickler: Als übergeordnetes Element wird zwingend ein Window erwartet!");
			}
		}

		private ObservableCollection<Validation.Rules.Result.RuleResult> ValidationRuleResult
		{
			// Builds a new collection on each read and keeps only RuleResult items; a null
			// ValidationErrors gives an empty collection, never null.
			get
			{
				if (ValidationErrors != null)
				{
					return new ObservableCollection<Validation.Rules.Result.RuleResult>(ValidationErrors.OfType<Validation.Rules.Result.RuleResult>());
				}

				return new ObservableCollection<Validation.Rules.Result.RuleResult>();
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Removing before adding keeps a single subscription when the template is applied more
			// than once.
			ParentWindow.Closed -= Window_Closed;
			ParentWindow.Closed += Window_Closed;
		}

		private static void LabwareComponentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			var container = (LabwareComponentConfigContainer)obj;
			// The new value must be a LabwareBase or null, because any other type throws
			// InvalidCastException here.
			var labware = (LabwareBase)args.NewValue;
			// Captured only when the component is assigned, not re-read at close. Components with
			// status New are skipped by the revert in Window_Closed.
			container._isNewConfig = labware?.CurrentStatus == Logic.Enums.ChangeStatus.New;

			// Every change of the component is checked against its rules, so Save stays disabled
			// while the component is invalid.
			if (args.OldValue is LabwareBase oldLabware)
			{
				// Detaching from the previous component and its sections stops a replaced
				// component from triggering checks here.
				oldLabware.PropertyChanged -= container.LabwareComponent_Changed;
				if (oldLabware is DrawingBaseObject oldDrawing)
				{
					oldDrawing.RedrawNeeded -= container.LabwareComponent_Changed;
				}
				if (oldLabware is Deck oldDeck)
				{
					oldDeck.Sections.CollectionChanged -= container.DeckSections_CollectionChanged;
					foreach (Section section in oldDeck.Sections)
						section.PropertyChanged -= container.LabwareComponent_Changed;
				}
			}

			if (labware != null)
				labware.PropertyChanged += container.LabwareComponent_Changed;
			if (labware is DrawingBaseObject drawing)
			{
				drawing.RedrawNeeded += container.LabwareComponent_Changed;
			}
			// A deck is also checked when its sections are added, deleted or changed.
			if (labware is Deck deck)
			{
				deck.Sections.CollectionChanged += container.DeckSections_CollectionChanged;
				foreach (Section section in deck.Sections)
					section.PropertyChanged += container.LabwareComponent_Changed;
			}

			// Also runs when the new value is null; the check then returns through its default
			// case.
			container.CheckLabwareComponent();
		}

		private void LabwareComponent_Changed(object sender, EventArgs e)
		{
			CheckLabwareComponent();
		}

		private void DeckSections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// NewItems is null for actions such as Reset, so the loop then runs over an empty
			// array and only the check follows.
			foreach (Section section in e.NewItems ?? new Section[0])
				section.PropertyChanged += LabwareComponent_Changed;
			CheckLabwareComponent();
		}

		/// <summary>
		/// Runs the rules of the component's type and shows the failed ones as ValidationErrors.
		/// </summary>
		private async void CheckLabwareComponent()
		{
			// Only these four types start a check; any other component, or null, returns without
			// touching ValidationErrors, so earlier errors stay shown. Only Item1 of the result is
			// used.
			Task<Tuple<IEnumerable<Validation.Rules.Result.RuleResult>, bool>> check;
			switch (LabwareComponent)
			{
				case Plate plate:
					check = Validation.Engine.Check(plate);
					break;
				case Deck deck:
					check = Validation.Engine.Check(deck);
					break;
				case Reservoir reservoir:
					check = Validation.Engine.Check(reservoir);
					break;
				case Tubeholder tubeholder:
					check = Validation.Engine.Check(tubeholder);
					break;
				default:
					return;
			}

			// The assignment happens on the continuation after the await, so after several quick
			// edits each finished check overwrites ValidationErrors in the order the checks
			// complete.
			ValidationErrors = (await check).Item1;
		}

		private static void OnValidationErrorsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is LabwareComponentConfigContainer container)
			{
				// For example, two failed results give Count 2 and IsInvalid true, and an empty
				// list gives false, which Can_Save needs before it enables Save.
				container.IsInvalid = container.ValidationRuleResult?.Count > 0;

				// The view model is updated only when the error window's DataContext is a
				// ValidationErrorViewModel, and each update hands it a fresh copy.
				if (container._validationErrorWindow.DataContext is ValidationErrorViewModel viewModel)
				{
					viewModel.ValidationErrors = container.ValidationRuleResult;
				}
			}
		}

		private bool Can_Save(object obj)
		{
			// A null, empty or whitespace name such as "  " disables Save whatever the validation
			// result.
			return !string.IsNullOrWhiteSpace(LabwareComponent?.Name) && IsInvalid == false;
		}

		private void Execute_Cancel(object obj)
		{
			ParentWindow.Close();
		}

		private void Execute_Error(object obj)
		{
			// A hidden window is shown again and a visible one is focused, so repeated clicks
			// reuse the one instance.
			if (_validationErrorWindow.IsVisible == false)
			{
				_validationErrorWindow.Show();
			}
			else
			{
				_validationErrorWindow.Focus();
			}
		}

		private void Execute_Save(object obj)
		{
			// If the library reports failure, the window stays open.
			if (Globals.Instance.Library.Save(LabwareComponent))
			{
				ParentWindow.Close();
			}
		}

		private void Window_Closed(object sender, WindowClosedEventArgs e)
		{
			Logger.Write(Logging.LogLevel.Info, Logging.LogMessage.CONTROLS_WindowClosed, nameof(Window_Closed), formatParameter: LabwareComponent.Name);

			_validationErrorWindow?.Close();

			// Assumes a LabwareBase, as LabwareComponentChanged does.
			var labware = (LabwareBase)LabwareComponent;

			// Reverts only existing, non-IsIxveren components that still report unsaved changes. A
			// failed reset is logged and does not throw.
			if (labware.IsIxveren == false && _isNewConfig == false && labware.UnsavedChanges())
			{
				if (Globals.Instance.Library.Reset(LabwareComponent))
				{
					Logger.Write(Logging.LogLevel.Info, Logging.LogMessage.CONFIG_Component_Reset_Succeeded, nameof(Window_Closed), formatParameter: LabwareComponent.Name);
				}
				else
				{
					Logger.Write(Logging.LogLevel.Error, Logging.LogMessage.CONFIG_Componente_Reset_Failed, nameof(Window_Closed), formatParameter: LabwareComponent.Name);
				}
			}
		}

		public virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// Copying the handler to a local means a subscriber removed between the null check and
			// the call cannot cause a null invocation.
			var eventHandler = PropertyChanged;
			if (eventHandler != null)
			{
				eventHandler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
