/*
 * Turns a deck section, or a step's selected labware, into a WPF control that draws the plate,
 * reservoir or tubeholder it holds. Side views and the step view are built fresh on each call. Top
 * views come from a static cache that every instance shares, keyed by section, content, selection
 * mode and a selection string built from the parameter and the optional values in slots 3 and 4.
 * ClearControlCache disposes the whole cache, and UpdateControlCache rebuilds or drops a section's
 * cached controls once its content has changed.
 */
using ASSIST_Plus.Controls;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public sealed class LabwareModelToUIConverter : IMultiValueConverter
    {
        private const string SideViewParameter = "sideview";
        private const string VolumeParameter = "volume";
        private const string HeightsParameter = "heights";

        /// <summary>
        /// The key holds the content the section had when the entry was made, and the selection
        /// string lets one section have several cached controls, for example one for each step
        /// group.
        /// </summary>
        private static Dictionary<Tuple<Section, IDeckContent, SelectionMode?, string>, DeckContentControl_Top_Base> _controlCacheTop =
            new Dictionary<Tuple<Section, IDeckContent, SelectionMode?, string>, DeckContentControl_Top_Base>();

        /// <summary>
        /// Every cached control is disposed before the dictionary is emptied, and the values are
        /// copied with ToList so the loop runs over a fixed list.
        /// </summary>
        public static void ClearControlCache()
        {
            foreach (DeckContentControl_Top_Base control in _controlCacheTop.Values.ToList())
            {
                control.Dispose();
            }

            _controlCacheTop.Clear();
        }

        /// <summary>
        /// While the section has content, each of its entries is replaced by a control built with
        /// that entry's own deck control type and selection mode. Once the section is empty, each
        /// entry is disposed and removed. Replaced entries keep their original key.
        /// </summary>
        public static void UpdateControlCache(Section section)
        {
            // The matches are copied with ToList because the loop writes to and removes from the
            // dictionary, which would otherwise stop the enumeration with an exception.
            foreach (var item in _controlCacheTop.Where(i => i.Key.Item1.Equals(section)).ToList())
            {
                if (section.Content != null)
                {
                    var newControl = CreateControl(section, item.Value.DeckControlType, item.Key.Item3);
                    _controlCacheTop[item.Key] = newControl;
                }
                else
                {
                    item.Value.Dispose();
                    _controlCacheTop.Remove(item.Key);
                }
            }
        }

        /// <summary>
        /// values[0] is either a StepValueHeightsBase or a Section. For a Section, values[1] must
        /// be deck content and values[2] is an optional SelectionMode. values[3] is either a bool,
        /// where true hides the control, or a StepAttributeGroupTypes, and values[4] is an optional
        /// DeckControlType.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Missing or unset values give null, so nothing is shown while the binding is still
            // unresolved.
            if (values == null || values.Length == 0 || values[0] == null || values[0] == DependencyProperty.UnsetValue)
                return null;
            else
            {

                // When a parameter string is present, a step gets a new, disabled side view of its
                // selected element that shows only that item, with the step's deck section step
                // group as info data. An element that is not a reservoir, plate or tubeholder
                // throws NotImplementedException.
                if (values[0] is Controls.StepValueHeightsBase && parameter is string)
                {
                    var step = values[0] as Controls.StepValueHeightsBase;

                    if (step.SelectedDeckContentElement != null)
                    {
                        if (step.SelectedDeckContentElement is Library.Labware.Reservoir.Reservoir)
                        {
                            var control = new Controls.ReservoirControl_Side()
                            {
                                InfoData = step.DeckSectionStepGroup,
                                Item = null
                            };
                            control.Item = step.SelectedDeckContentElement as Library.Labware.Reservoir.Reservoir;
                            control.IsEnabled = false;
                            control.ShowSingleItem = true;
                            control.PlateIdentifierVisibility = Visibility.Collapsed;
                            return control;
                        }
                        else if (step.SelectedDeckContentElement is Library.Labware.Plate.Plate)
                        {
                            var control = new Controls.PlateControl_Side()
                            {
                                InfoData = step.DeckSectionStepGroup,
                                Item = null
                            };
                            control.Item = step.SelectedDeckContentElement as Library.Labware.Plate.Plate;
                            control.IsEnabled = false;
                            control.ShowSingleItem = true;
                            control.PlateIdentifierVisibility = Visibility.Collapsed;
                            return control;
                        }
                        else if (step.SelectedDeckContentElement is Library.Labware.Tubeholder.Tubeholder)
                        {
                            var control = new Controls.TubeholderControl_Side()
                            {
                                InfoData = step.DeckSectionStepGroup,
                                Item = null
                            };
                            control.Item = step.SelectedDeckContentElement as Library.Labware.Tubeholder.Tubeholder;
                            control.IsEnabled = false;
                            control.ShowSingleItem = true;
                            control.PlateIdentifierVisibility = Visibility.Collapsed;
                            return control;
                        }
                        else if(step.SelectedDeckContentElement == null)
                            return null;
                        else
                            throw new NotImplementedException("Typ wird nicht unterstützt");
                    }
                    else
                        return null;
                }

                // Anything other than a Section throws. An empty section, fewer than two values,
                // or a second value that is not deck content gives null. values[1] is only
                // type-checked, because the cache key reads the content from the section.
                Section deckSection = values[0] as Section;
                if (deckSection == null)
                    throw new Exception("Falscher Typ! Der Converter erwartet eine Section.");
                else if (deckSection.Content == null || (values.Length < 2 || !(values[1] is IDeckContent)))
                    return null;

                // A true bool in slot 3 returns null before any control is looked up or created.
                if (values.Length > 3 && values[3] is bool b && b)
                    return null;

                // The parameter is a semicolon-separated list read case-insensitively, so
                // "SideView;Volume" becomes "sideview" and "volume". A null parameter gives an
                // empty list.
                var parameters = parameter?.ToString().Split(';').Select(p => p.ToLowerInvariant()).ToList();
                if (parameters == null)
                    parameters = new List<string>();

                bool isSideView = parameters.Contains(SideViewParameter);
                // If no Orientation is among the values, the enum's default value is used.
                Orientation orientation =
                    values.OfType<Orientation>().FirstOrDefault();
                // Only the first "volume" or "heights" counts. If neither is present the string is
                // empty, which still forms a valid cache key.
                string wellSelectionParam = parameters.FirstOrDefault(p => p == VolumeParameter || p == HeightsParameter) ?? string.Empty;
                // A slot-2 value of any other type gives null, which later means SourceTarget.
                SelectionMode? selectionMode = values.Length > 2 ? values[2] as SelectionMode? : null;

                // A step group in slot 3 is appended in lower case, so "volume" plus the group
                // name gives each group its own cached control.
                if (values.Length > 3)
                    if (values[3] is Library.Steps.Enums.StepAttributeGroupTypes)
                    {
                        Library.Steps.Enums.StepAttributeGroupTypes option = (Library.Steps.Enums.StepAttributeGroupTypes)values[3];
                        wellSelectionParam += option.ToString().ToLower();
                    }

                Library.Enums.DeckControlType? option2 = null;
                // The deck type fills the selection string only when nothing else has filled it.
                // Otherwise, controls that differ only in deck type share one cache entry.
                if (values.Length > 4)
                    if (values[4] is Library.Enums.DeckControlType)
                    {
                        Library.Enums.DeckControlType deckType = (Library.Enums.DeckControlType)values[4];
                        option2 = deckType;
                        if (string.IsNullOrEmpty(wellSelectionParam))
                            wellSelectionParam = deckType.ToString();
                    }



                // Side views are created on every call and are never cached. A plate or tubeholder
                // hides its plate identifier, while a reservoir keeps the control's own setting.
                if (isSideView)
                {
                    var item = deckSection.Content;

                    if (item != null)
                    {
                        if (item is Plate plate)
                            return new PlateControl_Side()
                            {
                                Item = plate,
                                Orientation = orientation,
                                PlateIdentifierVisibility = Visibility.Collapsed
                            };
                        else if (item is Reservoir reservoir)
                            return new ReservoirControl_Side()
                            {
                                Item = reservoir,
                                Orientation = orientation
                            };
                        else if (item is Tubeholder tubeholder)
                            return new TubeholderControl_Side()
                            {
                                Item = tubeholder,
                                Orientation = orientation,
                                PlateIdentifierVisibility = Visibility.Collapsed
                            };
                        else
                            throw new Exception("Unbekannter ILabwareComponent-Typ");
                    }
                }
                else if (option2.HasValue && option2.Value == Library.Enums.DeckControlType.Methods)
                {
                    // The source-and-target view of the methods bypasses the cache, so every
                    // binding gets its own instance.
                    return CreateControl(deckSection, option2.Value, selectionMode);
                }
                // Without a deck type the control keeps the type's default, as a new control has.
                return GetDeckContentTopControl(deckSection, option2.GetValueOrDefault(), selectionMode, wellSelectionParam);
            }
        }



        /// <summary>
        /// Only Convert is supported, and converting a control back throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// On a cache hit, the deck type argument is not consulted, so a reused control keeps the
        /// deck type it was created with.
        /// </summary>
        private DeckContentControl_Top_Base GetDeckContentTopControl(Section section, Library.Enums.DeckControlType deckType, SelectionMode? selectionMode, string wellSelectionParam)
        {
            // Because the key reads section.Content now, a section whose content has changed gets
            // a new entry instead of the control built for the old content.
            Tuple<Section, IDeckContent, SelectionMode?, string> key =
               Tuple.Create<Section, IDeckContent, SelectionMode?, string>(section, section.Content, selectionMode, wellSelectionParam);

            DeckContentControl_Top_Base control;

            if (_controlCacheTop.TryGetValue(key, out control))
            {
                // A null selection mode defaults to SourceTarget, the same default CreateControl uses.
                control.CurrentSelectionMode = selectionMode.HasValue ? (SelectionMode)selectionMode : SelectionMode.SourceTarget;
                return control;
            }

            // The new control is stored under the key, so later bindings with the same combination
            // reuse it.
            control = CreateControl(section, deckType, selectionMode);
            _controlCacheTop.Add(key, control);

            return control;
        }

        /// <summary>
        /// Picks the top control class that matches the section's content and passes it the deck
        /// type and the selection mode, with null mapped to SourceTarget. The cache, the Methods
        /// path and UpdateControlCache all use it, and an empty section or any other content type
        /// throws.
        /// </summary>
        private static DeckContentControl_Top_Base CreateControl(Section section, Library.Enums.DeckControlType deckType, SelectionMode? selectionMode)
        {
            DeckContentControl_Top_Base result;
            var item = section.Content;

            if (item != null)
            {
                if (item is Plate plate)
                    result = new PlateControl_Top()
                    {
                        DeckControlType = deckType,
                        Item = plate,
                        CurrentSelectionMode = selectionMode.HasValue ? (SelectionMode)selectionMode : SelectionMode.SourceTarget
                    };
                else if (item is Reservoir reservoir)
                    result = new ReservoirControl_Top()
                    {
                        DeckControlType = deckType,
                        Item = reservoir,
                        CurrentSelectionMode = selectionMode.HasValue ? (SelectionMode)selectionMode : SelectionMode.SourceTarget
                    };
                else if (item is Tubeholder tubeholder)
                    result = new TubeholderControl_Top()
                    {
                        DeckControlType = deckType,
                        Item = tubeholder,
                        CurrentSelectionMode = selectionMode.HasValue ? (SelectionMode)selectionMode : SelectionMode.SourceTarget
                    };
                else
                    throw new Exception("Unbekannter ILabwareComponent-Typ");

                return result;
            }

            throw new Exception("Unbekannter ILabwareComponent-Typ");
        }
    }
}
