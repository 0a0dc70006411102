using ASSIST_Plus.Extensions;
using ASSIST_Plus.Interface;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Small top view of the current deck beside the step settings: the section the hosting step
    /// control works on is marked.
    /// </summary>
    [TemplatePart(Name = "PreviewDeck", Type = typeof(DeckControl))]
    public class StepDeckPreviewControl : Control, IExtendedLifecycle, IDisposable
    {
        public StepDeckPreviewControl()
        {
            DefaultStyleKey = typeof(StepDeckPreviewControl);
        }

        void IExtendedLifecycle.Loaded()
        {
            ApplyTemplate();

            if (GetTemplateChild("PreviewDeck") is DeckControl deckControl)
            {
                deckControl.Deck = Globals.Instance.CurrentConfig?.Deck;
                deckControl.SelectedSection = this.FindParent<StepValueHeightsBase>()?.CurrentSection;
            }
        }

        void IExtendedLifecycle.Unloaded()
        {
        }

        public void Dispose()
        {
            (GetTemplateChild("PreviewDeck") as DeckControl)?.Dispose();
        }
    }
}
