using System;
using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Lists library items of one labware type (plates, reservoirs, tube holders ...); the type
    /// also keys the user's favourite setting for the list.
    /// </summary>
    public class LabwareListControl : ListBox
    {
        public static readonly DependencyProperty LabwareTypeProperty = DependencyProperty.Register("LabwareType", typeof(Type), typeof(LabwareListControl));

        public LabwareListControl()
        {
            DisplayMemberPath = "UniqueName";
        }

        public Type LabwareType
        {
            get { return (Type)GetValue(LabwareTypeProperty); }
            set { SetValue(LabwareTypeProperty, value); }
        }
    }
}
