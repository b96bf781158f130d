// Stand-in for the phone's screen and touch (the renderer's and the device's part), on the console:
// it prints what the page shown holds, numbering what a person can act on, and plays each line of
// input as a touch: a button's or toolbar item's text taps it, "n" acts on thing n, "n=value" gives
// thing n a value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using FormsPlugin.Iconize;
using SegmentedControl.FormsPlugin.Abstractions;
using Xamarin.Forms.GoogleMaps;

namespace Xamarin.Forms.Platform.Android
{
    public static class PhoneScreen
    {
        public static void Run(FormsAppCompatActivity activity, TextReader input)
        {
            List<object> things = Print(activity.VisiblePage);
            string line;
            while ((line = input.ReadLine()?.Trim()) != null)
            {
                if (!Play(line, things, activity.VisiblePage))
                {
                    Console.WriteLine("[no action] " + line);
                    continue;
                }
                // The page's work (server calls, animations) is given time before the screen is read.
                Thread.Sleep(3000);
                things = Print(activity.VisiblePage);
            }
        }

        static bool Play(string line, List<object> things, Page page)
        {
            int equals = line.IndexOf('=');
            if (int.TryParse(equals < 0 ? line : line.Substring(0, equals), out int n) && n >= 1 && n <= things.Count)
            {
                return equals < 0 ? Act(things[n - 1]) : Give(things[n - 1], line.Substring(equals + 1));
            }
            object named = page.ToolbarItems.FirstOrDefault(t => t.IsEnabled && t.Text == line)
                ?? (object)Shown(page).OfType<Button>().FirstOrDefault(b => b.IsEnabled && b.Text == line);
            return named != null && Act(named);
        }

        static bool Act(object thing)
        {
            switch (thing)
            {
                case Button button when button.IsEnabled:
                    button.SendClicked();
                    return true;
                case ToolbarItem item when item.IsEnabled:
                    ((IMenuItemController)item).Activate();
                    return true;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return true;
                case ValueTuple<ListView, Cell> row:
                    row.Item1.NotifyRowTapped(row.Item1.TemplatedItems.IndexOf(row.Item2), row.Item2);
                    return true;
                case ValueTuple<Map, Pin> pin:
                    pin.Item1.SelectPin(pin.Item2);
                    return true;
                case View view when Tapper(view) != null:
                    Tapper(view).SendTapped(view);
                    return true;
            }
            return false;
        }

        static bool Give(object thing, string value)
        {
            string[] point = value.Split(',');
            switch (thing)
            {
                case Entry entry:
                    entry.Text = value;
                    return true;
                case Picker picker when picker.Items.Contains(value):
                    picker.SelectedIndex = picker.Items.IndexOf(value);
                    return true;
                case SegmentedControl.FormsPlugin.Abstractions.SegmentedControl control when control.Children.Any(o => o.Text == value):
                    control.SelectedSegment = control.Children.ToList().FindIndex(o => o.Text == value);
                    return true;
                case DatePicker date when DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day):
                    date.Date = day;
                    return true;
                case TimePicker time when TimeSpan.TryParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture, out TimeSpan clock):
                    time.Time = clock;
                    return true;
                case Map map when point.Length == 2 && double.TryParse(point[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                    && double.TryParse(point[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lng):
                    map.SendMapClicked(new Position(lat, lng));
                    return true;
            }
            return false;
        }

        static List<object> Print(Page page)
        {
            var things = new List<object>();
            Console.WriteLine("[page] " + page.GetType().Name);
            foreach (ToolbarItem item in page.ToolbarItems)
            {
                Number(things, item, "toolbar: " + item.Text + (item.IsEnabled ? "" : " (off)"));
            }
            Print(page, things, true);
            return things;
        }

        // Prints an element shown and what it holds, in tree order; labels only when asked.
        static void Print(Element element, List<object> things, bool labels)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            switch (element)
            {
                case Label label:
                    if (labels)
                    {
                        Console.WriteLine("    " + (label.FormattedText?.ToString() ?? label.Text));
                    }
                    return;
                case Button button:
                    Number(things, button, "button: " + button.Text + (button.IsEnabled ? "" : " (off)"));
                    return;
                case Entry entry:
                    Number(things, entry, "entry" + (string.IsNullOrEmpty(entry.Placeholder) ? "" : $" ({entry.Placeholder})") + ": " + entry.Text);
                    return;
                case Picker picker:
                    Number(things, picker, "picker: " + Options(picker.Items, picker.SelectedIndex));
                    return;
                case SegmentedControl.FormsPlugin.Abstractions.SegmentedControl control:
                    Number(things, control, "choice: " + Options(control.Children.Select(o => o.Text).ToList(), control.SelectedSegment));
                    return;
                case DatePicker date:
                    Number(things, date, "date: " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    return;
                case TimePicker time:
                    Number(things, time, "time: " + time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture));
                    return;
                case Switch toggle:
                    Number(things, toggle, "switch: " + (toggle.IsToggled ? "on" : "off"));
                    return;
                case Map map:
                    Number(things, map, "map" + (map.VisibleRegion == null ? "" : " around " + map.VisibleRegion.Center));
                    foreach (Pin pin in map.Pins.ToList())
                    {
                        Number(things, (map, pin), $"pin: {pin.Label} at {pin.Position}" + (pin == map.SelectedPin ? " (selected)" : ""));
                    }
                    return;
                case ListView list:
                    // The cells are made as a renderer makes them, from the list's templated items.
                    foreach (Cell cell in list.TemplatedItems.ToList())
                    {
                        View view = (cell as ViewCell)?.View;
                        string text = (cell as TextCell)?.Text
                            ?? string.Join(" · ", Shown(view).OfType<Label>().Select(l => l.FormattedText?.ToString() ?? l.Text));
                        Number(things, (list, cell), "row: " + text);
                        if (view != null)
                        {
                            Print(view, things, false);
                        }
                    }
                    return;
            }
            if (element is View tappable && Tapper(tappable) != null)
            {
                Number(things, tappable, "tap: " + (Shown(tappable).OfType<IconImage>().FirstOrDefault()?.Icon ?? tappable.GetType().Name));
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                Print(child, things, labels);
            }
        }

        static void Number(List<object> things, object thing, string text)
        {
            things.Add(thing);
            Console.WriteLine($"[{things.Count}] {text}");
        }

        static string Options(IList<string> options, int chosen) =>
            string.Join(" | ", options) + (chosen >= 0 && chosen < options.Count ? " (chosen: " + options[chosen] + ")" : " (none chosen)");

        static TapGestureRecognizer Tapper(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

        // The element and every element shown inside it.
        static IEnumerable<Element> Shown(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return element;
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (Element shown in Shown(child))
                {
                    yield return shown;
                }
            }
        }
    }
}
