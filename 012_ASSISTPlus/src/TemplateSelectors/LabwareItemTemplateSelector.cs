/*
 * Picks a data template for labware components and steps, with a fallback for empty slots. When
 * the bound item is null, the Type stored in the Tag of the nearest ContentControl ancestor
 * chooses the template instead. Anything unmatched goes to the base selector.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Library.Steps;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.TemplateSelectors {

    public class LabwareItemTemplateSelector : DataTemplateSelector {
        public Type LabwareType { get; set; }

        public DataTemplate PlateTemplate { get; set; }
        public DataTemplate TubeholderTemplate { get; set; }
        public DataTemplate DeckTemplate { get; set; }
        public DataTemplate TipTemplate { get; set; }
        public DataTemplate ReservoirTemplate { get; set; }
        public DataTemplate PipetteTemplate { get; set; }
        public DataTemplate StepTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if(item == null) {
                // With no item to inspect, the surrounding presenter's Tag tells which kind of
                // labware the empty slot expects. For example, a Tag of typeof(Plate) yields
                // PlateTemplate.
                ContentControl presenter = container.FindParent<ContentControl>();
                // A Tag that is not a Type, or a Type outside the six listed, falls through to the
                // base selector.
                if(presenter != null && presenter.Tag != null && presenter.Tag is Type type) {
                    if(type.Equals(typeof(Plate)))
                        return this.PlateTemplate;
                    else if(type.Equals(typeof(Pipette)))
                        return this.PipetteTemplate;
                    else if(type.Equals(typeof(Deck)))
                        return this.DeckTemplate;
                    else if(type.Equals(typeof(Tip)))
                        return this.TipTemplate;
                    else if(type.Equals(typeof(Reservoir)))
                        return this.ReservoirTemplate;
                    else if(type.Equals(typeof(Tubeholder)))
                        return this.TubeholderTemplate;
                }
            }
            else {
                // Labware is tested first, so a Step is only recognised when the item is not an
                // ILabwareComponent. An ILabwareComponent of an unlisted class drops to the base
                // call.
                if(item is ILabwareComponent) {
                    if(item is Plate)
                        return this.PlateTemplate;
                    else if(item is Pipette)
                        return this.PipetteTemplate;
                    else if(item is Deck)
                        return this.DeckTemplate;
                    else if(item is Tip)
                        return this.TipTemplate;
                    else if(item is Reservoir)
                        return this.ReservoirTemplate;
                    else if(item is Tubeholder)
                        return this.TubeholderTemplate;
                }
                else if(item is Step) {
                    return this.StepTemplate;
                }
            }

            // Reached for null items without a usable Tag and for items of any unmatched type.
            return base.SelectTemplate(item, container);
        }
    }
}
