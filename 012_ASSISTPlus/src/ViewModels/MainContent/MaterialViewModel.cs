/*
 * Backs the material page, where the user picks the pipette, tip and deck of the configuration
 * held in Globals.Instance.CurrentConfig. Each add command selects its area and opens a selection
 * dialog over library items; confirming it runs CloseAndSave, which stores the choice and updates
 * what depends on it (section groups, safety distances, step heights, step validation). Pipette
 * changes go through InsertPipette, which may ask the user first and then clear or adapt steps and
 * deck content. The three selection flags act as one exclusive choice, and SelectMaterialArea sets
 * them to the first missing component whenever CurrentConfig changes and after each dialog closes.
 */
using ASSIST_Plus.Converter;
using ASSIST_Plus.ViewModels.Dialogs;
using ASSIST_Plus.Views.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.ContentChange;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Library.PipettingHeights;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utils;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.ViewModels.MainContent
{
	public class MaterialViewModel: INotifyPropertyChanged
	{
	#region Fields
		
		/// <summary>
		/// Window opened most recently by OpenDialog; CloseAndSave reads its DataContext and closes
		/// it, so it must refer to the dialog whose DoClose event is firing.
		/// </summary>
		private SelectLabwareComponentWindow _dialog;
		private bool _dialogOpen;
		/// <summary>
		/// Starts true so the pipette area is selected before the constructor's first
		/// SelectMaterialArea call.
		/// </summary>
		private bool _pipetteSelected = true;
		private bool _tipSelected;
		private bool _deckSelected;
		
	#endregion

		public MaterialViewModel()
		{
			// wiring up the command 
			AddPipetteCommand = new RelayCommand(AddPipette);
			DeletePipetteCommand = new RelayCommand(DeletePipette);
			AddTipsCommand = new RelayCommand(AddTips);
			DeleteTipsCommand = new RelayCommand(DeleteTip);
			// Adding a deck is offered only while the current configuration has no deck; replacing
			// one requires deleting it first.
			AddDeckCommand = new RelayCommand(AddDeck, (obj) => Globals.Instance.CurrentConfig?.Deck == null);
			DeleteDeckCommand = new RelayCommand(DeleteDeck);

			// Loading or replacing the configuration reselects the area so the page points at the
			// first component still missing.
			Globals.Instance.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == nameof(Globals.Instance.CurrentConfig))
				{
					SelectMaterialArea();
				}
			};

			SelectMaterialArea();
		}

	#region Properties
		
		// property to close the dialog on outside click
		public bool DialogOpen
		{
			get { return _dialogOpen; }
			set
			{
				_dialogOpen = value;
				OnPropertyChanged(nameof(DialogOpen));
			}
		}

		// view selection property
		public bool PipetteSelected
		{
			get { return _pipetteSelected; }
			set
			{
				// Setting true clears the other two flags through their fields, so their setters
				// never run; that is why all related names are raised explicitly below. Setting
				// false touches nothing else, so all three flags can be false at once.
				if (value)
				{
					_tipSelected = false;
					_deckSelected = false;
				}

				_pipetteSelected = value;
				OnPropertyChanged(nameof(this.TipSelected));
				OnPropertyChanged(nameof(this.DeckSelected));
				OnPropertyChanged(nameof(this.TipActive));
				OnPropertyChanged(nameof(this.DeckActive));
				OnPropertyChanged(nameof(this.DeckContentActive));
				OnPropertyChanged(nameof(this.DialogOpen));
				OnPropertyChanged(nameof(this.PipetteSelected));
			}
		}
		public bool TipSelected
		{
			get { return _tipSelected; }
			set
			{
				if (value)
				{
					_pipetteSelected = false;
					_deckSelected = false;
				}

				_tipSelected = value;
				OnPropertyChanged(nameof(this.PipetteSelected));
				OnPropertyChanged(nameof(this.DeckSelected));
				OnPropertyChanged(nameof(this.TipActive));
				OnPropertyChanged(nameof(this.DeckActive));
				OnPropertyChanged(nameof(this.DeckContentActive));
				OnPropertyChanged(nameof(this.DialogOpen));
				OnPropertyChanged(nameof(this.TipSelected));
			}
		}

		// enable/disable property
		public bool TipActive
		{
			get
			{
				// The tip area becomes usable once a pipette is set, and stays usable while a tip
				// is still set after the pipette was deleted.
				if (Globals.Instance.CurrentConfig?.Tip != null || Globals.Instance.CurrentConfig?.Pipette != null)
					return true;
				return false;
			}
		}

		public bool DeckSelected
		{
			get { return _deckSelected; }
			set
			{
				if (value)
				{
					_pipetteSelected = false;
					_tipSelected = false;
				}

				_deckSelected = value;
				OnPropertyChanged(nameof(this.PipetteSelected));
				OnPropertyChanged(nameof(this.TipSelected));
				OnPropertyChanged(nameof(this.TipActive));
				OnPropertyChanged(nameof(this.DeckActive));
				OnPropertyChanged(nameof(this.DeckContentActive));
				OnPropertyChanged(nameof(this.DialogOpen));
				OnPropertyChanged(nameof(this.DeckSelected));
			}
		}

		// enable/disable property
		public bool DeckActive
		{
			get
			{
				// The deck area needs both pipette and tip, or an existing deck, so a deck can
				// still be reached for deletion.
				if (Globals.Instance.CurrentConfig?.Deck != null || (Globals.Instance.CurrentConfig?.Pipette != null && Globals.Instance.CurrentConfig?.Tip != null))
					return true;
				return false;
			}
		}

		// enable/disable property
		public bool DeckContentActive
		{
			get
			{
				// Deck content is editable only when pipette, tip and deck are all set.
				if (Globals.Instance.CurrentConfig?.Deck != null 
				    && Globals.Instance.CurrentConfig?.Pipette != null 
				    && Globals.Instance.CurrentConfig?.Tip != null)
					return true;
				return false;
			}
		}
	#endregion

		#region CommandProperties
		
		private ICommand _addPipetteCommand;
		/// <summary>
		/// Gets or sets the AddPipetteCommand property.
		/// </summary>
		public ICommand AddPipetteCommand {
			get { return _addPipetteCommand; }
			set
			{
				// Assigning the same command again raises no change notification.
				if (Equals(_addPipetteCommand, value))
				{
					return;
				}
				_addPipetteCommand = value;
				OnPropertyChanged(nameof(this.AddPipetteCommand));
			}
		}
		
		private ICommand _deletePipetteCommand;
		/// <summary>
		/// Gets or sets the DeletePipetteCommand property.
		/// </summary>
		public ICommand DeletePipetteCommand {
			get { return _deletePipetteCommand; }
			set
			{
				if (Equals(_deletePipetteCommand, value))
				{
					return;
				}
				_deletePipetteCommand = value;
				OnPropertyChanged(nameof(this.DeletePipetteCommand));
			}
		}
		
		private ICommand _addTipsCommand;
		/// <summary>
		/// Gets or sets the AddTipsCommand property.
		/// </summary>
		public ICommand AddTipsCommand {
			get { return _addTipsCommand; }
			set
			{
				if (Equals(_addTipsCommand, value))
				{
					return;
				}
				_addTipsCommand = value;
				OnPropertyChanged(nameof(this.AddTipsCommand));
			}
		}
		
		private ICommand _deleteTipsCommand;
		/// <summary>
		/// Gets or sets the DeleteTipsCommand property.
		/// </summary>
		public ICommand DeleteTipsCommand {
			get { return _deleteTipsCommand; }
			set
			{
				if (Equals(_deleteTipsCommand, value))
				{
					return;
				}
				_deleteTipsCommand = value;
				OnPropertyChanged(nameof(this.DeleteTipsCommand));
			}
		}
		
		private ICommand _addDeckCommand;
		/// <summary>
		/// Gets or sets the AddDeckCommand property.
		/// </summary>
		public ICommand AddDeckCommand {
			get { return _addDeckCommand; }
			set
			{
				if (Equals(_addDeckCommand, value))
				{
					return;
				}
				_addDeckCommand = value;
				OnPropertyChanged(nameof(this.AddDeckCommand));
			}
		}
		
		private ICommand _deleteDeckCommand;
		/// <summary>
		/// Gets or sets the DeleteDeckCommand property.
		/// </summary>
		public ICommand DeleteDeckCommand {
			get { return _deleteDeckCommand; }
			set
			{
				if (Equals(_deleteDeckCommand, value))
				{
					return;
				}
				_deleteDeckCommand = value;
				OnPropertyChanged(nameof(this.DeleteDeckCommand));
			}
		}
		#endregion Properties

		#region Methods

		public void AddPipette(object obj)
		{
			// Switches the page to the pipette area before the modal dialog opens; the current
			// pipette is passed as the preselected item.
			PipetteSelected = true;
			OpenDialog("Library_Pipettes_Header", Globals.Instance.Library.Pipettes, Globals.Instance.CurrentConfig.Pipette, typeof(Pipette));
		}
		
		public void DeletePipette(object obj)
		{
			// Only the pipette is removed; tip and deck stay, and TipActive, DeckActive and
			// DeckContentActive are computed from whatever remains.
			Globals.Instance.CurrentConfig.Pipette = null;
		}
		
		public void AddDeck(object obj)
		{
			DeckSelected = true;
			OpenDialog("Library_Deck_Header", Globals.Instance.Library.Decks, Globals.Instance.CurrentConfig.Deck, typeof(Deck));
		}
		
		public void DeleteDeck(object obj)
		{
			Globals.Instance.CurrentConfig.Deck = null;
		}

		/// <summary>
		/// The filter reads CurrentConfig.Pipette each time the result is enumerated, so it always
		/// reflects the pipette set at that moment. It returns null, not an empty sequence, when no
		/// pipette is set.
		/// </summary>
		public IEnumerable<Tip> GetValidTips()
		{
			if (Globals.Instance.CurrentConfig?.Pipette != null)
				return Globals.Instance.Library.Tips.Where(t => Globals.Instance.CurrentConfig.Pipette.ValidTipIDs.Contains(t.TipID));
			else
				return null;
		}
		
		public void AddTips(object obj)
		{
			TipSelected = true;
			// With no pipette, GetValidTips gives null and the dialog receives no tip list.
			OpenDialog("Library_Tips_Header", GetValidTips(), Globals.Instance.CurrentConfig.Tip, typeof(Tip));
		}

		public void DeleteTip(object obj)
		{
			Globals.Instance.CurrentConfig.Tip = null;
		}

		private void OpenDialog(string header, IEnumerable<LabwareBase> components, LabwareBase selectedItem, System.Type labwareType)
		{
			// A new window is built on each call, and _dialog is replaced with it.
			_dialog = new SelectLabwareComponentWindow();

			SelectLabwareComponentViewModel dialogVM = new SelectLabwareComponentViewModel(selectedItem, false, new SelectLabwareComponentViewModel.SelectableLabwareComponent(header, components, labwareType));
			// DoClose reports whether the selection was confirmed; CloseAndSave handles both
			// outcomes.
			dialogVM.DoClose += CloseAndSave;

			// Stays true until _dialog_Closed, which also reselects the area, so after a pipette
			// is chosen the tip area comes up next if no tip is set.
			DialogOpen = true;
			_dialog.ShowDialogExtended(dialogVM, _dialog_Closed);
		}

		private void _dialog_Closed(object sender, WindowClosedEventArgs e)
		{
			DialogOpen = false;
			SelectMaterialArea();
		}
		
		private void CloseAndSave(object sender, bool result)
		{
			if (result)
			{
				// Expects the window's DataContext to be the SelectLabwareComponentViewModel
				// passed to ShowDialogExtended; the cast throws otherwise.
				SelectLabwareComponentViewModel selectVm = (SelectLabwareComponentViewModel)_dialog.DataContext;

				if (selectVm.SelectedElement is Pipette selectedPipette)
				{
					// InsertPipette may leave the old pipette in place if the user declines; the
					// section update below then uses whichever pipette is current.
					InsertPipette(selectedPipette);
					//Update possible Sections to handle volume changes in sections
					if (Globals.Instance.CurrentConfig?.Deck?.SectionGroups.IsNullOrEmpty() == false)
					{
						// Each section group holding content recomputes PossibleSections from the
						// content of its first filled section and the current pipette, so groups
						// follow the pipette's volume.
						foreach (SectionGroup sg in Globals.Instance.CurrentConfig.Deck.SectionGroups.Where(sg => sg.Sections.Any(s => s.Content != null)))
						{
							IDeckContent content = sg.Sections.FirstOrDefault(s => s.Content != null)?.Content;
							if (content != null)
								sg.PossibleSections = sg.CalculatePossibleSections(content,
									Globals.Instance.CurrentConfig.Pipette);
						}
					}
				}
				else if (selectVm.SelectedElement is Tip)
				{
					// Tips are stored without any confirmation, unlike pipettes.
					Globals.Instance.CurrentConfig.InsertLabwareItem((ILabwareComponent)selectVm.SelectedElement);

					if (Globals.Instance.CurrentConfig.Tip != null)
					{
						// A new tip changes the safety bottom distance, so the whole configuration
						// is updated and every step re-validates its tabs.
						HeightCalculationHelper.UpdateSafetyBottomDistance(Globals.Instance.CurrentConfig);
						Globals.Instance.CurrentConfig.Steps.ForEach(s => s.ValidateStepTabs());
					}
				}
				else if (selectVm.SelectedElement is Deck)
				{
					// A deck is only added while none is set, so there is no content or step to
					// adjust.
					Globals.Instance.CurrentConfig.InsertLabwareItem((ILabwareComponent)selectVm.SelectedElement);
				}
			}
			// Runs for both confirm and cancel, which in turn triggers _dialog_Closed.
			_dialog.Close();
		}
		
		private void InsertPipette(Pipette selectedPipette)
		{
			// Stays true in every path except the one where the user declines the change prompt.
			bool save = true;

			// Choosing the same pipette again skips all checks and is simply re-inserted.
			if (!selectedPipette.Equals(Globals.Instance.CurrentConfig.Pipette))
			{

				// With no steps and no deck content nothing depends on the pipette, so it is
				// stored without a prompt.
				if (Globals.Instance.CurrentConfig.Steps.IsNullOrEmpty() && (Globals.Instance.CurrentConfig.Deck == null || Globals.Instance.CurrentConfig.Deck.Sections.All(s => s.Content == null)))
				{
					save = true;
				}
				else
				{
					bool volumeChange = false;
					bool channelChange = false;
					if (Globals.Instance.CurrentConfig.Pipette != null)
					{
						// A volume difference only counts when steps exist; a channel difference
						// counts even when only deck content exists.
						volumeChange = Globals.Instance.CurrentConfig.Pipette.PipetteDefaultVolume !=
									   selectedPipette.PipetteDefaultVolume
									   && !Globals.Instance.CurrentConfig.Steps.IsNullOrEmpty();
						channelChange = Globals.Instance.CurrentConfig.Pipette.Channels != selectedPipette.Channels;
					}

					// Section groups with content that the new pipette cannot serve, according to
					// CheckSectionValid.
					List<SectionGroup> invalidSectionGroups = new List<SectionGroup>();
					if (Globals.Instance.CurrentConfig.Deck != null)
					{
						foreach (SectionGroup sections in
								 Globals.Instance.CurrentConfig.Deck.SectionGroups.Where(sg => sg.Sections.Any(s => s.Content != null)))
						{
							if (!sections.CheckSectionValid(selectedPipette))
							{
								invalidSectionGroups.Add(sections);
							}
						}
					}

					// If nothing would change and every group stays valid, the pipette is stored
					// silently.
					if (volumeChange || channelChange || invalidSectionGroups.Any())
					{
						StringBuilder msgBuilder = new StringBuilder();
						msgBuilder.AppendLine(ControlExtensions.GetLocalizedString("Material_Change_Pipette"));
						msgBuilder.AppendLine(string.Empty);
						msgBuilder.AppendLine(ControlExtensions.GetLocalizedString("Material_Change_AdditionalAutomaticChanges"));
						// A pure volume change lists only the volume adjustment. Any other case
						// always lists deleted steps, plus deleted deck labware when groups are
						// invalid; for example, 8 channels to 1 with all groups valid lists only
						// deleted steps.
						if (volumeChange && !channelChange && !invalidSectionGroups.Any())
						{
							msgBuilder.AppendFormat("- {0}{1}", ControlExtensions.GetLocalizedString("Material_Change_VolumeAdjust"), Environment.NewLine);
						}
						else
						{
							if (invalidSectionGroups.Any())
							{
								msgBuilder.AppendFormat("- {0}{1}", ControlExtensions.GetLocalizedString("Material_Change_DeckLabwareDeleted"), Environment.NewLine);
							}
							msgBuilder.AppendFormat("- {0}{1}", ControlExtensions.GetLocalizedString("Material_Change_StepsDeleted"), Environment.NewLine);
						}

						if (Globals.Instance.AskMaterialChange(msgBuilder.ToString()))
						{
							// Channel changes or invalid groups remove all steps, the cached tab
							// controls and the content of every invalid group; a pure volume
							// change instead adapts the existing steps to the new pipette.
							if (channelChange || invalidSectionGroups.Any())
							{
								Globals.Instance.CurrentConfig.ClearSteps();
								MethodsTabContentConverter.ClearControlCache();
								foreach (SectionGroup invalidSectionGroup in invalidSectionGroups)
								{
									invalidSectionGroup.SetContent(null, section: null);
								}

							}
							else
							{
								ContentChangeHelper.ModifySteps(new List<ContentChangeAction>() {ContentChangeAction.PipetteVolumeChanged}, Globals.Instance.CurrentConfig, selectedPipette);
							}
						}
						else
						{
							// Declining keeps the old pipette and all its dependent data
							// unchanged.
							save = false;
						}
					}
				}
			}

			if (save)
			{
				// Update volume of tips
				int? currentPipetteDefaultVolume = Globals.Instance.CurrentConfig.Pipette?.PipetteDefaultVolume;

				// The previous volume was captured just above, before insertion replaces the
				// pipette; it is null when none was set, so a first pipette always counts as a
				// volume change.
				Globals.Instance.CurrentConfig.InsertLabwareItem(selectedPipette);
				//Update Tip
				if (selectedPipette.PipetteDefaultVolume != currentPipetteDefaultVolume)
				{
					//Update TipSelection
					List<Tip> validTips = GetValidTips()?.ToList();
					// Exactly one compatible tip is inserted automatically; zero or several clear
					// the tip so the user has to choose.
					if (validTips.Count == 1)
					{
						Globals.Instance.CurrentConfig.InsertLabwareItem(validTips[0]);
					}
					else
					{
						Globals.Instance.CurrentConfig.Tip = null;
					}
				}
				// Filling states are recalculated after any pipette insertion, whether or not tips
				// changed.
				FillingStateExtension.CalculateFillingState(Globals.Instance.CurrentConfig, true);
				if (Globals.Instance.CurrentConfig.Tip != null)
				{
					Globals.Instance.CurrentConfig.Steps.ForEach(s => s.ValidateStepTabs());
				}
				// Without a tip no step heights are computed; with one, each step gets its safety
				// distance and heights recalculated for the new pipette.
				foreach (Library.Steps.Step step in Globals.Instance.CurrentConfig.Steps)
				{
					if (Globals.Instance.CurrentConfig.Tip != null)
					{
						HeightCalculationHelper.UpdateSafetyBottomDistance(step, Globals.Instance.CurrentConfig);
						HeightCalculationHelper.CalculateStepHeights(step, Globals.Instance.CurrentConfig, StepAttributeValueTypes.Heights);
					}
				}
			}
		}

		private void SelectMaterialArea()
		{
			// Checks in the order pipette, tip, deck and selects the first one missing; when all
			// three are set, no area is selected.
			if (Globals.Instance.CurrentConfig?.Pipette == null)
			{
				PipetteSelected = true;
				TipSelected = false;
				DeckSelected = false;
			}
			else if (Globals.Instance.CurrentConfig?.Tip == null)
			{
				PipetteSelected = false;
				TipSelected = true;
				DeckSelected = false;
			}
			else if (Globals.Instance.CurrentConfig?.Deck == null)
			{
				PipetteSelected = false;
				TipSelected = false;
				DeckSelected = true;
			}
			else
			{
				PipetteSelected = false;
				TipSelected = false;
				DeckSelected = false;
			}
		}
#endregion

	#region INotifyPropertyChanged Member
	
	 /// <summary>
	 /// Keeps subscribers out of serialization by applying NonSerialized to the event's backing
	 /// field.
	 /// </summary>
	 [field:NonSerialized]
	public event PropertyChangedEventHandler PropertyChanged;
	#endregion
	#region NotifyPropertyChanged Method

	public virtual void OnPropertyChanged(string propertyName)
	{
		// Copying the delegate first means a handler removed between the null check and the call
		// cannot cause a null invocation.
		PropertyChangedEventHandler handler = this.PropertyChanged;
		if (handler != null)
		{
			handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
	
	#endregion
	}
}
