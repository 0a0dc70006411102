/*
 * Keeps the selected step of a RadListBox and its neighbours scrolled into view. A selection
 * change scrolls straight to the selected item. A later generator status change then scrolls once
 * more, based on whether the selection moved back or forward. The cached item width and the last
 * handled index are shared between these handlers.
 */
using Telerik.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
namespace ASSIST_Plus.Behavior
{
    public sealed class SubStepListVisibilityBehavior : Behavior<RadListBox>
    {
        /// <summary>
        /// Store the width of an item in the RadListBox.
        /// </summary>
        private double? _itemWidth;

        /// <summary>
        /// Store the index of the previous selected item.
        /// </summary>
        private int _previousIndex;

        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SelectionChanged += this.AssociatedObject_SelectionChanged;
            this.AssociatedObject.ItemContainerGenerator.StatusChanged += this.ItemContainerGenerator_StatusChanged;
        }

        /// <summary>
        /// Hide and show the RadListBox to update the
        /// appearance of the next&amp;back button.
        /// </summary>
        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.AssociatedObject.ScrollIntoView(this.AssociatedObject.SelectedItem);
            this.AssociatedObject.Visibility = Visibility.Hidden;
            this.AssociatedObject.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Scroll the selected item and its neighbours into view
        /// once the item containers are generated.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            var generator = this.AssociatedObject.ItemContainerGenerator;
            if (generator.Status == GeneratorStatus.ContainersGenerated)
            {
                // This runs only when the selection has moved since the last handled index, or
                // when the cached width measured zero because layout had not finished.
                if (this._previousIndex != this.AssociatedObject.SelectedIndex || this._itemWidth == 0d)
                {
                    // Index 0 is skipped, so the previous index is not updated for it.
                    if (this.AssociatedObject.SelectedIndex > 0)
                    {
                        if (this._previousIndex > this.AssociatedObject.SelectedIndex)
                        {
                            // When moving backwards, the item before the selection is brought into
                            // view.
                            this.AssociatedObject.ScrollIntoView(this.AssociatedObject.SelectedIndex - 1);
                        }
                        else
                        {
                            if (this._itemWidth == null || this._itemWidth == 0d)
                            {
                                // The width is read from the second container and reused for later
                                // forward moves.
                                this._itemWidth = ((RadListBoxItem)generator.ContainerFromIndex(1)).ActualWidth;
                            }

                            // For example, a 500-wide list with 120-wide items gives ceil(4.17) =
                            // 5, so selecting index 4 scrolls to 4 + 5 - 3 = 6.
                            var numberOfShowedItem = (int)Math.Ceiling(this.AssociatedObject.ActualWidth / this._itemWidth.Value);
                            this.AssociatedObject.ScrollIntoView(this.AssociatedObject.SelectedIndex + numberOfShowedItem - 3);
                        }

                        // This is recorded only for indexes above zero, which the next comparison
                        // relies on.
                        this._previousIndex = this.AssociatedObject.SelectedIndex;
                    }
                }
            }
        }

        #endregion
    }
}
