/*
 * Shows and edits a step's tip-touch settings: a height inside the well and, while the tip-touch
 * type flag is false, a signed sideways distance from the well's centre line. On load it resolves
 * the deck section and its content from the step's target group and reads the filling state. It
 * then calls CreateInfos, which clears unnamed drawings from the info canvas and redraws the fill
 * line and the height and side markers, scaled to the side-view viewbox. Canvas handles and the
 * two numeric sliders both set DragState, and GetDragValue and SetDragValue convert between stored
 * integers and drag values at a factor of 100. Each change through the height or distance setter
 * clamps the value to the well and triggers another redraw.
 */
#region Using Directives

using ASSIST_Plus.Attribute;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

#endregion

namespace ASSIST_Plus.Controls
{
	/// <summary>
	/// Settings panel for tip-touch height and side offset. It draws the side view of the selected
	/// labware, the fill line, and draggable handles that are linked to the numeric sliders. Height
	/// and distance are stored in the TipTouchTarget step group, in the same integer units
	/// as ElementHeight.
	/// </summary>
	public class StepTipTouchControl : StepValueHeightsBase
	{
		#region Constants

		/// <summary>
		/// Names of the side-distance drawings, shared by the drawing code and the code that
		/// removes them. The two arrow names are looked up with "_0" and "_1" suffixes, one per
		/// arrow stroke.
		/// </summary>
		protected const string TIPTOUCHSIDE_VLINELEFT = "BottomDistance_V_Line_Left";
		protected const string TIPTOUCHSIDE_VLINERIGHT = "BottomDistance_V_Line_Right";
		protected const string TIPTOUCHSIDE_ARROWTOP = "BottomDistance_V_Line_Arrow_Left";
		protected const string TIPTOUCHSIDE_ARROWBOT = "BottomDistance_V_Line_Arrow_Right";
		protected const string TIPTOUCHSIDE_HLINE = "BottomDistance_H_Line";
		protected const string TIPTOUCHHEIGHT_NAME = "TipTouchHeight";
		#endregion

		#region Variables

		private bool _tipTouchMode;
		private bool _tipTouchControlVisible;
		#endregion

		#region Constructors

		/// <summary>
		/// Setting DefaultStyleKey makes the theme style for this type supply the template.
		/// OnApplyTemplate, CreateInfos and the lifecycle code look up that template's named parts
		/// and do nothing for any part that is missing.
		/// </summary>
		public StepTipTouchControl()
		{
			DefaultStyleKey = typeof(StepTipTouchControl);
		}
		#endregion

		#region Properties

		public bool TipTouchMode
		{
			get
			{
				// Reads the tip-touch type flag from the value group and gives false when no group
				// is loaded. CreateInfos draws the side-distance markers only while this is false.
				return ValueStepGroup?.GetValue<bool>(StepAttributeValueTypes
				.TipTouchType) ?? false;
			}

			set
			{
				if (ValueStepGroup != null)
				{
					CreateInfos();
				}

				OnPropertyChanged("TipTouchMode");
			}
		}


		public int TipTouchHeight
		{
			get
			{
				return ValueStepGroup?.GetValue<int>(StepAttributeValueTypes.TipTouchHeight) ?? 0;
			}

			set
			{
				// The comparison uses the raw value, before clamping, so writing the current value
				// returns early without raising a change or redrawing.
				if (TipTouchHeight == value)
				{
					return;
				}

				if (ValueStepGroup != null)
				{
					// Clamps to the well, from its floor up to the labware top. For example, if
					// the labware height is 4000, the section depth is 500 and the well depth is
					// 3000, the range is 1500 to 4500, so 5000 is stored as 4500.
					value = (int)ExtendedMath.Clip(value, ElementBottom, ElementHeight);
					ValueStepGroup.SetValue(StepAttributeValueTypes.TipTouchHeight, value);
					CreateInfos();
				}

				OnPropertyChanged(TIPTOUCHHEIGHT_NAME);
			}
		}

		public int TipTouchDistance
		{
			get
			{
				return ValueStepGroup?.GetValue<int>(StepAttributeValueTypes.TipTouchDistance) ?? 0;
			}

			set
			{
				if (TipTouchDistance == value)
				{
					return;
				}

				if (ValueStepGroup != null)
				{
					// Allows a signed offset of at most one element width either way. If
					// ElementWidth is 800, -1000 is stored as -800 and 300 is kept.
					value = (int)ExtendedMath.Clip(value, ElementWidth * -1, ElementWidth);
					ValueStepGroup.SetValue(StepAttributeValueTypes.TipTouchDistance, value);
					CreateInfos();
				}

				OnPropertyChanged("TipTouchDistance");
			}
		}

		public override int ElementHeight
		{
			get
			{
				// Top of the labware is its height plus the deck section's depth. Each missing
				// object counts as 0, so with nothing selected the result is 0.
				return (SelectedDeckContentElement?.Measurements.HeightMM ?? 0) + (CurrentSection?.Depth ?? 0);
			}
		}

		public override int ElementBottom
		{
			get
			{
				// Well floor is the top, as computed in ElementHeight, minus the well depth.
				// Tip-touch heights are kept between this value and ElementHeight.
				return (SelectedDeckContentElement?.Measurements.HeightMM ?? 0) - (SelectedDeckContentElement?.Wells.Depth ?? 0) + (CurrentSection?.Depth ?? 0);
			}
		}

		public bool TipTouchControlVisible
		{
			get => _tipTouchControlVisible;
            private set
            {
                // Raises a change only when the value actually flips, so repeated loads do not
                // refresh the bindings needlessly.
                if (_tipTouchControlVisible == value) return;
                _tipTouchControlVisible = value;
                OnPropertyChanged(nameof(TipTouchControlVisible));
            }
        }

		public string TipTouchHeightText
		{
			get
			{
				// These four getters take the labels and numeric limits from metadata on the step
				// attribute enum, so the sliders use the same description and limits as that enum.
				return StepAttributeValueTypes.TipTouchHeight.GetDescription();
			}
		}

		public Library.Steps.Enums.Attributes.NumericValueAttribute TipTouchHeightAttribute
		{
			get
			{
				return StepAttributeValueTypes.TipTouchHeight.GetAttribute<Library.Steps.Enums.Attributes.NumericValueAttribute>();
			}
		}

		public string TipTouchDistanceText
		{
			get
			{
				return StepAttributeValueTypes.TipTouchDistance.GetDescription();
			}
		}

		public Library.Steps.Enums.Attributes.NumericValueAttribute TipTouchDistanceAttribute
		{
			get
			{
				return StepAttributeValueTypes.TipTouchDistance.GetAttribute<Library.Steps.Enums.Attributes.NumericValueAttribute>();
			}
		}

		#endregion
		#region Events

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Toggling the tip-touch type redraws the canvas, so the side markers appear or
			// disappear at once.
			if (GetTemplateChild("TipTouchMode") is StepValueToggleControl TipTouchMode)
			{
				TipTouchMode.ToggleChangedEvent += (s, e) => CreateInfos();
			}


			if (GetTemplateChild("infoCanvas") is Canvas infoCanvas)
			{
				// Both visibility handlers redraw only when the canvas and the viewbox are both
				// visible. CreateInfos reads their actual sizes, which stay zero before the parts
				// are laid out.
				infoCanvas.IsVisibleChanged += InfoCanvas_IsVisibleChanged;
			}


			if (GetTemplateChild("sideView_Viewbox") is Viewbox viewBox)
			{
				viewBox.IsVisibleChanged += ViewBox_IsVisibleChanged;
			}
            #region "BindingErrorHandling"
            // Slider movements on either numeric control are routed into the same drag pipeline as
            // the canvas handles. This keeps slider and handle highlighting in step.
            if (GetTemplateChild("TipTouchHeightControl") is StepValueNumericControl tiphieghtraster)
            {
                tiphieghtraster.SliderStartMove += SliderStartMove;
                tiphieghtraster.SliderMoved += SliderMoved;
                tiphieghtraster.SliderEndMove += SliderEndMove;
            }
            if (GetTemplateChild("TipTouchDistanceControl") is StepValueNumericControl tipdistanceraster)
            {
                tipdistanceraster.SliderStartMove += SliderStartMove;
                tipdistanceraster.SliderMoved += SliderMoved;
                tipdistanceraster.SliderEndMove += SliderEndMove;
            }
            #endregion

        }

		public override void Dispose()
		{
			base.Dispose();
		}

		internal override void StepValueHeightsControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Load logic. It resolves the value and target groups, the deck section, the content
			// and the filling state, and it redraws only when the content reference, the target
			// group or the start or end volume has changed.
			Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_MethodsLoaded_Start, nameof(StepValueHeightsControl_Loaded));

			if (CurrentStep != null)
			{
				//Get current step groups
				ValueStepGroup = CurrentStep.GetValueGroup(StepAttributeGroupTypes.TipTouchTarget);
				DeckSectionStepGroup = CurrentStep.GetValueGroup(StepAttributeGroupTypes.Target);


				if (ValueStepGroup != null && DeckSectionStepGroup != null)
				{
					//Get current config, deck, deck section, content and filling state. Check if something has changed
					Section deckSection = Globals.Instance.CurrentConfig?.Deck?.GetConfigDeckSection(DeckSectionStepGroup);
					IDeckContent content = deckSection?.Content;
					// Reference comparison is taken before SelectedDeckContentElement is
					// overwritten, so it reflects whether the selected labware object is a
					// different one.
					bool isContentChanged = !ReferenceEquals(SelectedDeckContentElement, content);
					SelectedDeckContentElement = content;

					CurrentSection = deckSection;

					Library.FillingState.FillingState fillingState = GetFillingState();


                    //Get current values
                    _tipTouchMode = ValueStepGroup.GetValue<bool>(StepAttributeValueTypes.TipTouchType);

                    if (content != null)
					{
						// Returning here also skips loading the preview and updating
						// TipTouchControlVisible below, so those keep their previous state when
						// nothing has changed.
						if (!isContentChanged && DeckSectionStepGroup.Equals(_lastStepGroup) && fillingState?.StartVolume == _lastFillingState?.StartVolume && fillingState?.EndVolume == _lastFillingState?.EndVolume)
						{
							//No changes, nothing to do

							return;
						}

						// Must be stored before CreateInfos, which draws the fill line from
						// _lastFillingState rather than from the local value.
						_lastFillingState = fillingState;
						CreateInfos();
					}
				}
			}
			if (GetTemplateChild("DeckPreviewControl") is StepDeckPreviewControl previewControl)
			{
				((Interface.IExtendedLifecycle)previewControl).Loaded();
			}

			// Editing is offered only when the section has content and at least one selected well.
			TipTouchControlVisible = CurrentSection != null && CurrentSection.SectionContent != null && CurrentSection.SectionContent.SelectedWells.Any();

			Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_MethodsLoaded_End, nameof(StepValueHeightsControl_Loaded));
		}

		protected override void CreateInfos()
		{
			// Drawing needs measurements with a positive single height; otherwise the canvas is
			// left as it was.
			if (SelectedDeckContentElement?.Measurements != null && SelectedDeckContentElement.Measurements.SingleHeight > 0)
			{
				Measurements measurements = SelectedDeckContentElement.Measurements;

				int arrowHeight = 200;
				int tooltipMargin = 25;

				var infoCanvasTemp = Template.FindName("infoCanvas", this) as Canvas;
				// The viewbox is also kept in _viewbox, which SliderStartMove passes to the
				// touch-down handler.
				var sideViewViewBoxTemp = _viewbox = Template.FindName("sideView_Viewbox", this) as Viewbox;


				if (infoCanvasTemp == null || sideViewViewBoxTemp == null)
				{
					return;
				}


				if (GetTemplateChild("TipTouchMode") is StepValueToggleControl TipTouchMode)
				{
					// The mode toggle would be hidden, not collapsed, for aspirate-only steps, so the
					// layout keeps its space; the step types of the library all dispense into their
					// target, so it is always shown.
					TipTouchMode.Visibility = Visibility.Visible;
				}

				FrameworkElement sideViewViewBoxContent = sideViewViewBoxTemp.Child as FrameworkElement;

				// A scale of zero or less means the viewbox has no usable size yet, so drawing is
				// abandoned rather than placing every marker at zero.
				double scaleFactor = CalculateScale(sideViewViewBoxTemp, sideViewViewBoxContent);

				if (scaleFactor <= 0)
				{
					return;
				}


				var sideViewCanvasTemp = sideViewViewBoxContent.FindChild<Canvas>("SideView_Canvas");

				double bottom = (CurrentSection?.Depth ?? 0) * scaleFactor;
				// Vertical offset that centres the viewbox in the info canvas. With a canvas 600
				// high and a viewbox 400 high it is 100, and this value is added to every marker's
				// Y position.
				double canvasCenter = (infoCanvasTemp.ActualHeight / 2) - (sideViewViewBoxTemp.ActualHeight / 2);


				Canvas.SetBottom(sideViewViewBoxTemp, canvasCenter);
				infoCanvasTemp.Margin = new Thickness(arrowHeight, tooltipMargin * 2, arrowHeight, tooltipMargin);


				List<UIElement> toDelete = new List<UIElement>();

				// Unnamed drawings from the previous pass are collected first and removed
				// afterwards. Removing them inside the foreach would change the collection being
				// enumerated. Named elements, numeric controls, content controls and viewboxes are
				// kept so that redraws can reuse or find them.
				foreach (object rect in infoCanvasTemp.Children)
				{
					if (!(rect is StepValueNumericControl) && !(rect is ContentControl) && !(rect is Viewbox) && string.IsNullOrEmpty((rect as FrameworkElement).Name))
					{
						toDelete.Add(rect as UIElement);
					}
				}

				toDelete.ForEach(o => infoCanvasTemp.Children.Remove(o));


				// Pixel height of the well floor: the labware's single height minus the well depth
				// converted to pixels. With no filling state, the water line sits here.
				double sideBottomHeight = (measurements.SingleHeight - Measurements.CalcPixel(SelectedDeckContentElement.Wells.Depth));
				double fillingLineStart = sideBottomHeight;
				double fillingLineEnd = sideBottomHeight;

				if (_lastFillingState != null)
				{
					int start, end = 0;
					// Both ends take the end volume, so the water line is drawn level at the
					// filling height reached after the step.
					start = end = _lastFillingState.EndVolume;

					fillingLineStart = sideBottomHeight + Measurements.CalcPixel(Well.CalculateFillingHeight(SelectedDeckContentElement.Wells, start));
					fillingLineEnd = sideBottomHeight + Measurements.CalcPixel(Well.CalculateFillingHeight(SelectedDeckContentElement.Wells, end));

					// Keeps the water line between 0 and the pixel height of ElementHeight minus
					// 500. For an ElementHeight of 4500, that is the pixel height of 4000.
					fillingLineStart = Math.Max(Math.Min(fillingLineStart, Measurements.CalcPixel(ElementHeight - 500)), 0);
					fillingLineEnd = Math.Max(Math.Min(fillingLineEnd, Measurements.CalcPixel(ElementHeight - 500)), 0);
				}

				//Add central water lines and line
				if (sideViewCanvasTemp != null && !double.IsNaN(sideViewCanvasTemp.Height))
				{
					int divisor = 0;

					// The water line width is half the well size. For a reservoir whose first well
					// is oriented Portrait, the well length is used instead.
					divisor = SelectedDeckContentElement.Wells.Size;

					if (SelectedDeckContentElement is Library.Labware.Reservoir.Reservoir deckContentElement && deckContentElement.Wells.WellInformations?.FirstOrDefault().Orientation == Library.Labware.Deck.Orientation.Portrait)
					{
						divisor = deckContentElement.Wells.Length;
					}

					// The half-width uses integer division before conversion, so a divisor of 851
					// gives CalcPixel(425) + 1.
					AddWaterLines(sideViewCanvasTemp, fillingLineStart, fillingLineEnd, Measurements.CalcPixel(divisor / 2) + 1);
					// Vertical centre line spanning the full viewbox height. The side-distance
					// markers are measured from it.
					AddLine(infoCanvasTemp, "verticalWaterLine", infoCanvasTemp.ActualWidth / 2, canvasCenter, infoCanvasTemp.ActualWidth / 2, canvasCenter + sideViewViewBoxTemp.ActualHeight, HandleDragState.None, false, true, true, 2d);
				}


				//Add TipTouch height line and info
				bool tipTouchMode = this.TipTouchMode;
				int tipTouchHeight = TipTouchHeight;


				// A stored height outside the current well range, for example after the labware
				// changed, is clamped and written straight to the group. Writing through the
				// TipTouchHeight setter would raise a change and call CreateInfos again from
				// inside this redraw.
				if (tipTouchHeight > ElementHeight || tipTouchHeight < ElementBottom)
				{
					tipTouchHeight = Math.Max(ElementBottom, Math.Min(tipTouchHeight, ElementHeight));

					ValueStepGroup.SetValue(StepAttributeValueTypes.TipTouchHeight, tipTouchHeight);
				}

				// Converts the stored height to view units and subtracts the scaled section depth,
				// which was added into ElementHeight and ElementBottom. For example, with a height
				// of 2000, a depth of 500 and a scale of 0.1, the result is 200 − 50 = 150.
				double startHeight = tipTouchHeight * scaleFactor - bottom;

				string info = TIPTOUCHHEIGHT_NAME;

				if (!double.IsNaN(startHeight))
				{
					// The height line runs from -50 (150 − arrowHeight) to the canvas centre, and
					// its handle belongs to the TipTouchHeight drag state.
					var tipTouchHeightToolTip = AddLineWithDragHandle(infoCanvasTemp, TIPTOUCHHEIGHT_NAME, -arrowHeight + 150, Measurements.CalcPixel(startHeight) + canvasCenter, infoCanvasTemp.ActualWidth / 2, Measurements.CalcPixel(startHeight) + canvasCenter, HandleDragState.TipTouchHeight);

					if (tipTouchHeightToolTip.Item2)
					{
						AddHandleEvents(infoCanvasTemp, tipTouchHeightToolTip.Item1, HandleDragState.TipTouchHeight);
					}

					// The label sits one pixel above the line and is tied to the height slider by
					// the control name passed last.
					AddInfoText(infoCanvasTemp, info.GetLocalizedString(), -arrowHeight, Measurements.CalcPixel(startHeight) - 1 + canvasCenter, "TipTouchHeightControl");
				}


				//Add TipTouch side line and info
				if (!tipTouchMode)
				{
					// Keeps its sign: positive values draw the distance to the right of the centre
					// line and negative values to the left.
					double tipTouchSide = TipTouchDistance * scaleFactor;
					string sideInfo = "TipTouchDistance";


					if (!double.IsNaN(tipTouchSide))
					{

						AddLine(infoCanvasTemp, TIPTOUCHSIDE_VLINELEFT, infoCanvasTemp.ActualWidth / 2d, -(arrowHeight / 4) + canvasCenter, infoCanvasTemp.ActualWidth / 2d, infoCanvasTemp.ActualHeight / 5 * 2, HandleDragState.TipTouchSide, fromTop: true);
						AddLine(infoCanvasTemp, TIPTOUCHSIDE_HLINE, infoCanvasTemp.ActualWidth / 2d, -tooltipMargin / 5 + canvasCenter, infoCanvasTemp.ActualWidth / 2d + Measurements.CalcPixel(tipTouchSide), -tooltipMargin / 5 + canvasCenter, HandleDragState.TipTouchSide, fromTop: true);


						// Arrows are drawn only when the offset is longer than 10 pixels either
						// way. The two boolean arguments are swapped between the cases so the
						// arrowheads point outward in both directions.
						if (Measurements.CalcPixel(tipTouchSide) > 10)
						{
							AddArrow(infoCanvasTemp, TIPTOUCHSIDE_ARROWBOT, infoCanvasTemp.ActualWidth / 2 + Measurements.CalcPixel(tipTouchSide), -tooltipMargin / 5 + canvasCenter, false, false, HandleDragState.TipTouchSide, true);
							AddArrow(infoCanvasTemp, TIPTOUCHSIDE_ARROWTOP, infoCanvasTemp.ActualWidth / 2, -tooltipMargin / 5 + canvasCenter, false, true, HandleDragState.TipTouchSide, true);
						}
						else if (Measurements.CalcPixel(tipTouchSide) < -10)
						{
							AddArrow(infoCanvasTemp, TIPTOUCHSIDE_ARROWBOT, infoCanvasTemp.ActualWidth / 2 + Measurements.CalcPixel(tipTouchSide), -tooltipMargin / 5 + canvasCenter, false, true, HandleDragState.TipTouchSide, true);
							AddArrow(infoCanvasTemp, TIPTOUCHSIDE_ARROWTOP, infoCanvasTemp.ActualWidth / 2, -tooltipMargin / 5 + canvasCenter, false, false, HandleDragState.TipTouchSide, true);
						}
						else
						{
							// Within ±10 pixels the arrows would overlap, so any arrows left from
							// an earlier, longer offset are removed by name.
							var tipSideArrowRight0 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWBOT + "_0");
							var tipSideArrowRight1 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWBOT + "_1");
							var tipSideArrowLeft0 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWTOP + "_0");
							var tipSideArrowLeft1 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWTOP + "_1");
							new List<FrameworkElement> { tipSideArrowRight0, tipSideArrowRight1, tipSideArrowLeft0, tipSideArrowLeft1 }.Where(e => e != null).ForEach(e => infoCanvasTemp.Children.Remove(e));
						}

						// The draggable vertical line moves horizontally (isHSlide), so the drag
						// maps to the distance rather than the height.
						var tipTouchSideToolTip = AddLineWithDragHandle(infoCanvasTemp, TIPTOUCHSIDE_VLINERIGHT, infoCanvasTemp.ActualWidth / 2 + Measurements.CalcPixel(tipTouchSide), -(arrowHeight / 4) + 26 + canvasCenter, infoCanvasTemp.ActualWidth / 2 + Measurements.CalcPixel(tipTouchSide), infoCanvasTemp.ActualHeight - canvasCenter, HandleDragState.TipTouchSide, true, isHSlide: true);

						if (tipTouchSideToolTip.Item2)
						{
							AddHandleEvents(infoCanvasTemp, tipTouchSideToolTip.Item1, HandleDragState.TipTouchSide, isTop: true, isHSlide: true);
						}

						AddInfoText(infoCanvasTemp, sideInfo.GetLocalizedString(), infoCanvasTemp.ActualWidth / 2d + Measurements.CalcPixel(tipTouchSide), -(arrowHeight / 3) + canvasCenter, "TipTouchDistanceControl", isRight: false, isTop: true, isHSlide: true, textOnly: false);
					}
				}
				else
				{
					// While the tip-touch type is true, the named side-distance lines and arrows
					// are removed. The "_Line" suffix finds the line that AddLineWithDragHandle
					// created for the right-hand marker.
					var tipSideLine = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_VLINERIGHT + "_Line");
					var tipSideLineArrowTop = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_VLINELEFT);
					var tipSideArrowTopTop0 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWBOT + "_0");
					var tipSideArrowTopTop1 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWBOT + "_1");
					var tipSideArrowBotBot0 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWTOP + "_0");
					var tipSideArrowBotBot1 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWTOP + "_1");
					var tipSideLineArrowBot = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_HLINE);
					new List<FrameworkElement> { tipSideLine, tipSideLineArrowTop, tipSideArrowTopTop0, tipSideArrowTopTop1, tipSideArrowBotBot0, tipSideArrowBotBot1, tipSideLineArrowBot }.Where(e => e != null).ForEach(e => infoCanvasTemp.Children.Remove(e));
				}
			}
		}

		protected override void UpdateDragHandleStyles()
		{
			Canvas infoCanvasTemp = GetTemplateChild("infoCanvas") as Canvas;


			FrameworkElement heightTipTouchElement = GetTemplateChild("TipTouchHeightControl") as FrameworkElement;
			TextBlock tipTouchHeightText = heightTipTouchElement?.FindChild<TextBlock>(null);
			Line tipTouchHeightLine = infoCanvasTemp?.FindChild<Line>("TipTouchHeight_Line");
			List<FrameworkElement> tipHightToRemove = new List<FrameworkElement> { heightTipTouchElement, tipTouchHeightLine };

			FrameworkElement sideTipTouchElement = GetTemplateChild("TipTouchDistanceControl") as FrameworkElement;
			var tipSideText = sideTipTouchElement?.FindChild<TextBlock>(null);
			var tipSideLine = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_VLINERIGHT + "_Line");
			var tipSideLineArrowTop = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_VLINELEFT);
			var tipSideArrowTopTop0 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWBOT + "_0");
			var tipSideArrowTopTop1 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWBOT + "_1");
			var tipSideArrowBotBot0 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWTOP + "_0");
			var tipSideArrowBotBot1 = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_ARROWTOP + "_1");
			var tipSideLineArrowBot = infoCanvasTemp?.FindChild<Line>(TIPTOUCHSIDE_HLINE);
			var tipSideToRemove = new List<FrameworkElement> { sideTipTouchElement, tipSideLine, tipSideLineArrowTop, tipSideArrowTopTop0, tipSideArrowTopTop1, tipSideArrowBotBot0, tipSideArrowBotBot1, tipSideLineArrowBot };


			// While one value is being dragged, its line, label and slider are highlighted and the
			// other set is hidden. None restores both.
			switch (DragState)
			{
				case HandleDragState.None:
					ResetDragHandle(tipHightToRemove, tipTouchHeightText);
					ResetDragHandle(tipSideToRemove, tipSideText);
					break;
				case HandleDragState.TipTouchHeight:
					HightlightDragHandle(tipHightToRemove, tipTouchHeightText);
					VanishDragHandle(tipSideToRemove, tipSideText);
					break;
				case HandleDragState.TipTouchSide:
					VanishDragHandle(tipHightToRemove, tipTouchHeightText);
					HightlightDragHandle(tipSideToRemove, tipSideText);
					break;
				default:
					break;
			}
		}


		protected override void SetDragValue(object sender, object newValue)
		{
			switch (DragState)
			{
				case HandleDragState.TipTouchHeight:
					// Drag values are stored value divided by 100, so 12.34 becomes 1234 before
					// clamping to the well range. The setter then clamps again and redraws.
					int tipTouchHeight = (int)ExtendedMath.Clip((double)newValue * 100, ElementBottom, ElementHeight);

					TipTouchHeight = tipTouchHeight;

					break;
				case HandleDragState.TipTouchSide:
					int tipTouchSide = (int)ExtendedMath.Clip((double)newValue * 100, -ElementWidth, ElementWidth);

					TipTouchDistance = tipTouchSide;

					break;
				default: break;
			}
		}

		protected override object GetDragValue(object sender)
		{
			switch (DragState)
			{
				case HandleDragState.TipTouchHeight:
					// For example, a stored height of 1500 is returned as 15.0. States other than
					// the two handled here return null.
					return TipTouchHeight / 100d;

				case HandleDragState.TipTouchSide:
					return TipTouchDistance / 100d;

				default: return null;
			}
		}

		protected override void SaveValue()
		{
		}

		protected override void IExtendedLifecycle_Loaded()
		{
			// Runs the load logic with null arguments, then makes both numeric controls re-read
			// their CurrentValue binding. The sliders then show values that loading may have
			// clamped in the group directly.
			StepValueHeightsControl_Loaded(null, null);

			if (GetTemplateChild("TipTouchHeightControl") is Interface.IExtendedLifecycle tipTouchHeightRaster)
			{
				(tipTouchHeightRaster as StepValueNumericControl).GetBindingExpression(StepValueNumericControl.CurrentValueProperty)?.UpdateTarget();
				tipTouchHeightRaster.Loaded();
			}


			if (GetTemplateChild("TipTouchDistanceControl") is Interface.IExtendedLifecycle tipTouchDistanceRaster)
			{
				(tipTouchDistanceRaster as StepValueNumericControl).GetBindingExpression(StepValueNumericControl.CurrentValueProperty)?.UpdateTarget();

				tipTouchDistanceRaster.Loaded();
			}

			if (GetTemplateChild("TipTouchMode") is Interface.IExtendedLifecycle tipTouchMode)
			{
				tipTouchMode.Loaded();
			}

			//Load
			if (GetTemplateChild("DeckPreviewControl") is Interface.IExtendedLifecycle previewControl)
			{
				previewControl.Loaded();
			}
		}
		#endregion

		#region Methods
		private static void OnStepValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is StepTipTouchControl control)
			{
				if (e.NewValue is StepAttributeGroup stepAttributeGroup)
				{
					// Resolves the section and content from the new group. It redraws only when
					// the content is present and the group differs from the last one recorded, and
					// it records the new group before redrawing.
					control.CurrentSection = Globals.Instance.CurrentConfig?.Deck?.GetConfigDeckSection(stepAttributeGroup);
					control.SelectedDeckContentElement = control.CurrentSection?.Content;

					if (control.CurrentSection?.Content != null)
					{
						if (stepAttributeGroup.Equals(control._lastStepGroup) && control.CurrentSection.Content.Equals(control.SelectedDeckContentElement))
						{
							return;
						}

						control._lastStepGroup = stepAttributeGroup;

						control.CreateInfos();
					}
				}
			}
		}

		private void SliderStartMove(object sender, SliderMovementEventArgs e)
		{
			// Reset on every start because only the distance slider drags from the top.
			_dragIsTop = false;

			if(sender is StepValueNumericControl control)
            {
                // The slider's template name selects the drag state. The distance slider is marked
                // as a top, horizontal drag to match its canvas handle.
                switch (control.Name)
                {
                    case "TipTouchHeightControl":
                        DragState = HandleDragState.TipTouchHeight;
                        break;

                    case "TipTouchDistanceControl":
                        DragState = HandleDragState.TipTouchSide;
                        _dragIsTop = true;
                        _dragIsHSlide = true;
                        break;
                    default:
                        DragState = HandleDragState.None;
                        break;
                }
            }
			else
            {
                DragState = HandleDragState.None;
                // A sender that is not a numeric control leaves no drag active and never reaches
                // the touch-down handler.
                return;
            }

			StepValueHeightsControl_TouchMouseDown(sender, e.GetPositionRelativeTo(this), _viewbox, DragState);
		}


		private void SliderMoved(object sender, SliderMovementEventArgs e)
		{
			// Movement and release are passed on with positions relative to this control, so
			// slider drags use the same coordinate space as handle drags.
			StepValueHeightsControl_TouchMouseMove(sender, e.GetPositionRelativeTo(this));
		}


		private void SliderEndMove(object sender, SliderMovementEventArgs e)
		{
			StepValueHeightsControl_TouchMouseUp(sender);
		}

        private void InfoCanvas_IsVisibleChanged(object s, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool newVisibilityState && newVisibilityState)
            {
                if (GetTemplateChild("sideView_Viewbox") is Viewbox viewBox && viewBox.IsVisible)
                {
                    CreateInfos();
                }
            }
        }
        private void ViewBox_IsVisibleChanged(object s, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool newVisibilityState && newVisibilityState)
            {
                if (GetTemplateChild("infoCanvas") is Canvas infoCanvas && infoCanvas.IsVisible)
                {
                    CreateInfos();
                }
            }
        }
        #endregion
    }
}
