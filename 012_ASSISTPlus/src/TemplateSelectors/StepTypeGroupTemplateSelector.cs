/*
 * Maps each step attribute group to the data template that edits it, so a view can show a
 * different editor per group tab. Two groups share the mix template, and everything else goes to
 * the base selector.
 */
using ASSIST_Plus.Library.Steps.Enums;
using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.TemplateSelectors {

    public class StepTypeGroupTemplateSelector : DataTemplateSelector {
        public DataTemplate SourceTemplate { get; set; }
        public DataTemplate VolumeTemplate { get; set; }
        public DataTemplate PipetteTemplate { get; set; }
        public DataTemplate TipTemplate { get; set; }
        public DataTemplate TipTouchTemplate { get; set; }
        public DataTemplate MixTemplate { get; set; }
        public DataTemplate VariousTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // Only boxed StepAttributeGroupTypes values are handled, so any other item, including
            // null, skips the switch.
            if(item is StepAttributeGroupTypes type) {
                // An enum value without a case here, or a template property left unset in XAML,
                // gives no specific template. The first reaches the base call and the second
                // returns null.
                switch(type) {
                    case StepAttributeGroupTypes.Source:
                        return this.SourceTemplate;
                    case StepAttributeGroupTypes.Volume:
                        return this.VolumeTemplate;
                    // The pipetting tab uses PipetteTemplate. TipTemplate belongs to the separate
                    // Tips group.
                    case StepAttributeGroupTypes.PipettingSpeeds:
                        return this.PipetteTemplate;
                    case StepAttributeGroupTypes.Tips:
                        return this.TipTemplate;
                    case StepAttributeGroupTypes.TipTouchTarget:
                        return this.TipTouchTemplate;
                    // Source and target mixing share one template.
                    case StepAttributeGroupTypes.SourceMix:
                    case StepAttributeGroupTypes.TargetMix:
                        return this.MixTemplate;
                    case StepAttributeGroupTypes.Various:
                        return this.VariousTemplate;
                }
            }

            return base.SelectTemplate(item, container);
        }
    }
}
