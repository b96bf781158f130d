// Stand-in for the segmented control plugin (SegmentedControl.FormsPlugin): a view of text
// options, with the selected one's index and text.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SegmentedControl.FormsPlugin.Abstractions
{
    /// <summary>
    /// The plugin's control also raises ValueChanged when the selection changes; here a change
    /// shows only through SelectedSegment's binding and its property change.
    /// </summary>
    [ContentProperty(nameof(Children))]
    public class SegmentedControl : View
    {
        public static readonly BindableProperty SelectedSegmentProperty = BindableProperty.Create(
            nameof(SelectedSegment), typeof(int), typeof(SegmentedControl), 0, BindingMode.TwoWay,
            propertyChanged: (control, oldValue, newValue) => ((SegmentedControl)control).OnPropertyChanged(nameof(SelectedText)));

        readonly ObservableCollection<SegmentedControlOption> children = new ObservableCollection<SegmentedControlOption>();

        public SegmentedControl()
        {
            children.CollectionChanged += (s, e) => OnPropertyChanged(nameof(SelectedText));
        }

        public IList<SegmentedControlOption> Children => children;

        public int SelectedSegment
        {
            get => (int)GetValue(SelectedSegmentProperty);
            set => SetValue(SelectedSegmentProperty, value);
        }

        // The selected option's text; null when no option is at SelectedSegment.
        public string SelectedText =>
            SelectedSegment >= 0 && SelectedSegment < children.Count ? children[SelectedSegment].Text : null;
    }

    public class SegmentedControlOption : View
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SegmentedControlOption), null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
