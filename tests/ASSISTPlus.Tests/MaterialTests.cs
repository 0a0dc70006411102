/*
 * Exercises the labware selection dialog's view model with three lists, one of them built from
 * null. The test covers filtering of invalid labware, preselection, one selection shared across
 * all lists, and closing with a true or false result.
 */
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.ViewModels.Dialogs;
using Xunit;
using Selectable = ASSIST_Plus.ViewModels.Dialogs.SelectLabwareComponentViewModel.SelectableLabwareComponent;

namespace ASSISTPlus.Tests
{
    public class MaterialTests
    {
        [Fact]
        public void SelectLabwareComponent_OneSelectionOverAllLists_OnlyValidHidesUnfitLabware()
        {
            var a = new LabwareBase { Name = "A" };
            var b = new LabwareBase { Name = "B", IsValid = false };
            var c = new LabwareBase { Name = "C" };
            var first = new Selectable("Library_Plate_Header", new[] { a, b }, typeof(LabwareBase));
            var second = new Selectable("Library_Reservoir_Header", new[] { c }, typeof(LabwareBase));
            var empty = new Selectable("Library_Tips_Header", null, typeof(LabwareBase));

            // The labware in use is preselected by equality in its list.
            var viewModel = new SelectLabwareComponentViewModel(new LabwareBase { Name = "A" }, true, first, second, empty);
            Assert.Same(a, first.SelectedItem);
            // ShowOnlyValid was passed as true, so b, with IsValid false, is left out until the
            // flag is cleared. A null source yields an empty list rather than null.
            Assert.Equal(new[] { a }, first.Items);
            Assert.Empty(empty.Items);

            viewModel.ShowOnlyValid = false;
            Assert.Equal(new[] { a, b }, first.Items);

            // Choosing in one list clears the selection in the others and becomes the dialog's
            // SelectedElement.
            second.SelectedItem = c;
            Assert.Same(c, viewModel.SelectedElement);
            Assert.Null(first.SelectedItem);

            // A list cleared because another one was chosen keeps the selection.
            first.SelectedItem = null;
            Assert.Same(c, viewModel.SelectedElement);

            // The result is nullable, so a DoClose event that never fires leaves it null and fails
            // both asserts.
            bool? result = null;
            viewModel.DoClose += (sender, selected) => result = selected;
            viewModel.SelectCommand.Execute(null);
            Assert.True(result);
            viewModel.CancelCommand.Execute(null);
            Assert.False(result);
        }
    }
}
