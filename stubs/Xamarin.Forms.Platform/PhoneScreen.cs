// Stand-in for the phone's screen and touch (the renderer's and the device's part), on the console: it
// prints what the page shown holds, numbering what a person can act on, and plays each input line as
// a touch: a button's or toolbar item's text taps it, "n" acts on thing n, "n=value" gives it a value,
// "back" presses the back key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using FormsPlugin.Iconize;
using Xamarin.Forms.GoogleMaps;
using Choice = SegmentedControl.FormsPlugin.Abstractions.SegmentedControl;

namespace Xamarin.Forms.Platform.Android
{
    public static class PhoneScreen
    {
        public static void Run(FormsAppCompatActivity activity, TextReader input)
        {
            List<object> things = Print(activity.VisiblePage, new List<object>(), true);
            for (string line; (line = input.ReadLine()?.Trim()) != null;)
            {
                if (!Play(line, things, activity))
                {
                    Console.WriteLine("[no action] " + line);
                    continue;
                }
                if (activity.IsFinishing)
                {
                    return;
                }
                // The page's work (server calls, animations) is given time before the screen is read.
                Thread.Sleep(3000);
                things = Print(activity.VisiblePage, new List<object>(), true);
            }
        }

        static bool Play(string line, List<object> things, FormsAppCompatActivity activity) =>
            line == "back" ? Done(activity.OnBackPressed) : int.TryParse(line.Split('=')[0], out int n) && n >= 1 && n <= things.Count
                ? (line.Contains("=") ? Give(things[n - 1], line.Substring(line.IndexOf('=') + 1)) : Act(things[n - 1]))
                : Act(Shown(activity.VisiblePage).FirstOrDefault(e => (e as Button)?.Text == line || (e as ToolbarItem)?.Text == line));

        /// <summary>
        /// A button is sent only Clicked, without the Pressed and Released that a real touch on it
        /// also raises.
        /// </summary>
        static bool Act(object thing) => thing switch
        {
            Button button when button.IsEnabled => Done(button.SendClicked),
            ToolbarItem item when item.IsEnabled => Done(((IMenuItemController)item).Activate),
            Switch toggle => Done(() => toggle.IsToggled = !toggle.IsToggled),
            ValueTuple<ListView, Cell> row => Done(() => row.Item1.NotifyRowTapped(row.Item1.TemplatedItems.IndexOf(row.Item2), row.Item2)),
            ValueTuple<Map, Pin> pin => Done(() => pin.Item1.SelectPin(pin.Item2)),
            View view when Tapper(view) != null => Done(() => Tapper(view).SendTapped(view)),
            _ => false
        };

        /// <summary>
        /// An entry gets its whole text in one set, giving one text change and no Completed, where
        /// typing on the phone changes the text key by key and the return key sends Completed.
        /// </summary>
        static bool Give(object thing, string value)
        {
            double[] point = value.Split(',').Select(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : double.NaN).ToArray();
            Position? at = point.Length == 2 && !point.Any(double.IsNaN) ? new Position(point[0], point[1]) : (Position?)null;
            return thing switch
            {
                Entry entry => Done(() => entry.Text = value),
                Picker picker when picker.Items.Contains(value) => Done(() => picker.SelectedIndex = picker.Items.IndexOf(value)),
                Choice choice when choice.Children.Any(o => o.Text == value) => Done(() => choice.SelectedSegment = choice.Children.ToList().FindIndex(o => o.Text == value)),
                DatePicker date when DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day) => Done(() => date.Date = day),
                TimePicker time when TimeSpan.TryParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture, out TimeSpan clock) => Done(() => time.Time = clock),
                ValueTuple<Map, Pin> pin when pin.Item2.IsDraggable && at != null => Done(() => pin.Item1.SendPinDragEnd(pin.Item2, at.Value)),
                Map map when at != null => Done(() => map.SendMapClicked(at.Value)),
                _ => false
            };
        }

        static bool Done(Action action)
        {
            action();
            return true;
        }

        // Prints an element shown (a page under its name) and what it holds, in tree order; labels
        // only when asked.
        static List<object> Print(Element element, List<object> things, bool labels)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
            {
                return things;
            }
            if (element is Page || element is Label && labels)
            {
                Console.WriteLine(element is Label label ? "    " + Text(label) : "[page] " + element.GetType().Name);
            }
            string shown = element switch
            {
                ToolbarItem item => "toolbar: " + item.Text + (item.IsEnabled ? "" : " (off)"),
                Button button => "button: " + button.Text + (button.IsEnabled ? "" : " (off)"),
                Entry entry => "entry" + (string.IsNullOrEmpty(entry.Placeholder) ? "" : $" ({entry.Placeholder})") + ": " + entry.Text,
                Picker picker => "picker: " + Options(picker.Items, picker.SelectedIndex),
                Choice choice => "choice: " + Options(choice.Children.Select(o => o.Text).ToList(), choice.SelectedSegment),
                DatePicker date => "date: " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                TimePicker time => "time: " + time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture),
                Switch toggle => "switch: " + (toggle.IsToggled ? "on" : "off"),
                Map map => "map" + (map.VisibleRegion == null ? "" : " around " + map.VisibleRegion.Center),
                View view when Tapper(view) != null => "tap: " + (Shown(view).OfType<IconImage>().FirstOrDefault()?.Icon ?? view.GetType().Name),
                _ => null
            };
            if (shown != null)
            {
                Number(things, element, shown);
            }
            foreach (Pin pin in (element as Map)?.Pins.ToList() ?? new List<Pin>())
            {
                Number(things, ((Map)element, pin), $"pin: {pin.Label} at {pin.Position}" + (pin == ((Map)element).SelectedPin ? " (selected)" : ""));
            }
            // A list's cells are made as a renderer makes them, from its templated items.
            foreach (Cell cell in (element as ListView)?.TemplatedItems.ToList() ?? new List<Cell>())
            {
                View view = (cell as ViewCell)?.View;
                Number(things, ((ListView)element, cell), "row: " + ((cell as TextCell)?.Text ?? string.Join(" · ", Shown(view).OfType<Label>().Select(Text))));
                Print(view, things, false);
            }
            foreach (Element child in element is ListView ? new List<Element>() : Children(element))
            {
                Print(child, things, labels);
            }
            return things;
        }

        static string Text(Label label) => label.FormattedText?.ToString() ?? label.Text;

        static void Number(List<object> things, object thing, string text)
        {
            things.Add(thing);
            Console.WriteLine($"[{things.Count}] {text}");
        }

        static string Options(IList<string> options, int chosen) =>
            string.Join(" | ", options) + (chosen >= 0 && chosen < options.Count ? " (chosen: " + options[chosen] + ")" : " (none chosen)");

        static TapGestureRecognizer Tapper(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

        // A page's toolbar items, then the element's logical children.
        static List<Element> Children(Element element) =>
            ((IEnumerable<Element>)(element as Page)?.ToolbarItems ?? new Element[0]).Concat(((IElementController)element).LogicalChildren).ToList();

        // The element and every element shown inside it.
        static IEnumerable<Element> Shown(Element element) => element == null || element is VisualElement visual && !visual.IsVisible
            ? Enumerable.Empty<Element>() : new[] { element }.Concat(Children(element).SelectMany(Shown));
    }
}
