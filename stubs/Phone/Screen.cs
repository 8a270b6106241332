// Stand-in for the phone's screen and touch input: shows the page on top as text and turns typed
// commands into the touches a user would make. It must be used on the app's main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Evravan.Phone
{
    public class Screen
    {
        /// <summary>One thing shown: its text, and what a tap or typed text does to it.</summary>
        private class Item
        {
            public string Text;
            public int Depth;
            public Action Tap;
            public Action<string> Type;
            public string Field;
            public string Row;
            public bool Popup;
        }

        private readonly List<Item> _items = new List<Item>();
        private int _inPopup;

        /// <summary>The page the user sees: the top modal page, else the main page.</summary>
        public static Page Page
        {
            get
            {
                var main = Application.Current?.MainPage;
                return main?.Navigation.ModalStack.LastOrDefault() ?? main;
            }
        }

        public string Render()
        {
            _items.Clear();
            var page = Page;
            if (page == null)
            {
                return "(no page)";
            }
            Add($"== {page.Title} ==", 0);
            Walk(page, 0, null);
            return string.Join(Environment.NewLine, _items.Select(x => new string(' ', 2 * x.Depth) + x.Text));
        }

        /// <summary>
        /// Taps the first shown thing whose text is TEXT, else the first that contains it, else for
        /// "TEXT in ROW" the first that contains TEXT in the list row that shows ROW first; a shown
        /// popup covers the page, so its things come first.
        /// </summary>
        public bool Tap(string text)
        {
            Render();
            var tappable = _items.Where(x => x.Tap != null).OrderBy(x => !x.Popup).ToList();
            var inRow = Regex.Match(text, "^(.+) in (.+)$");
            var item = tappable.FirstOrDefault(x => Clean(x.Text).Equals(text, StringComparison.OrdinalIgnoreCase))
                       ?? tappable.FirstOrDefault(x => x.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                       ?? tappable.FirstOrDefault(x => inRow.Success && inRow.Groups[2].Value.Equals(x.Row, StringComparison.OrdinalIgnoreCase)
                                                       && x.Text.IndexOf(inRow.Groups[1].Value, StringComparison.OrdinalIgnoreCase) >= 0);
            item?.Tap();
            return item != null;
        }

        /// <summary>Types VALUE into the field named FIELD (its placeholder or the label before it).</summary>
        public bool Type(string field, string value)
        {
            Render();
            var fields = _items.Where(x => x.Type != null).ToList();
            var item = fields.FirstOrDefault(x => x.Field != null && x.Field.IndexOf(field, StringComparison.OrdinalIgnoreCase) >= 0)
                       ?? (fields.Count == 1 ? fields[0] : null);
            item?.Type(value);
            return item != null;
        }

        /// <summary>The hardware back key: the page may handle it, else the top modal page goes.</summary>
        public void Back()
        {
            var page = Page;
            if (page != null && !page.SendBackButtonPressed() && Application.Current.MainPage.Navigation.ModalStack.Count > 0)
            {
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }

        private static string Clean(string text) => Regex.Replace(text, @"^[\[\(<*]+\s*|\s*[\]\)>]+$", "").Trim();

        private Item Add(string text, int depth, Action tap = null)
        {
            var item = new Item { Text = text, Depth = depth, Tap = tap, Popup = _inPopup > 0 };
            _items.Add(item);
            return item;
        }

        private void Walk(Element element, int depth, Action tap)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer recognizer
                && view.IsEnabled)
            {
                tap = () => recognizer.SendTapped(view);
            }
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        Add(tap != null ? $"* {text}" : text, depth, tap);
                    }
                    return;
                case Button button:
                    // The app's buttons act through their Command; one whose Command is not set yet
                    // does nothing when touched.
                    Add(button.IsEnabled ? $"[{button.Text}]" : $"[{button.Text}] (disabled)", depth,
                        button.IsEnabled && button.Command != null ? () => ((IButtonController)button).SendClicked() : (Action)null);
                    return;
                case Entry entry:
                    var before = _items.LastOrDefault()?.Text;
                    var field = Add($"<{entry.Placeholder}: {entry.Text}>", depth);
                    field.Field = $"{entry.Placeholder} {entry.AutomationId} {before}";
                    if (entry.IsEnabled)
                    {
                        field.Type = value =>
                        {
                            // As on a phone: the field gets the focus, takes the text, then gives
                            // the focus up again.
                            ((IElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                            entry.Text = value;
                            entry.SendCompleted();
                            ((IElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                        };
                    }
                    return;
                case Switch toggle:
                    Add(toggle.IsToggled ? "(on)" : "(off)", depth,
                        toggle.IsEnabled ? () => toggle.IsToggled = !toggle.IsToggled : (Action)null);
                    return;
                case Picker picker:
                    Add($"{picker.Title}: {picker.SelectedItem ?? "-"}", depth);
                    for (var i = 0; picker.IsEnabled && i < picker.Items.Count; i++)
                    {
                        var index = i;
                        Add($"( {picker.Items[i]} )", depth + 1, () => picker.SelectedIndex = index);
                    }
                    return;
                case Image image:
                    if (tap != null && image.Source is FileImageSource file)
                    {
                        Add($"* [{System.IO.Path.GetFileNameWithoutExtension(file.File)}]", depth, tap);
                    }
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Add("(loading)", depth);
                    }
                    return;
                case ProgressBar progress:
                    Add($"(progress {progress.Progress:P0})", depth);
                    return;
                case WebView web:
                    if (web.Source is HtmlWebViewSource html)
                    {
                        Add(Regex.Replace(Regex.Replace(html.Html ?? "", "<[^>]+>", " "), @"\s+", " ").Trim(), depth);
                    }
                    return;
                case ListView list:
                    WalkList(list, depth);
                    return;
            }
            var popup = element is Evravan.Forms.Views.PopupContainer;
            _inPopup += popup ? 1 : 0;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Walk(child, depth + (element is Layout ? 0 : 0), tap);
            }
            _inPopup -= popup ? 1 : 0;
        }

        private void WalkList(ListView list, int depth)
        {
            var cells = list.TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var index = i;
                Action tap = cell.IsEnabled ? () => list.NotifyRowTapped(index, cell) : (Action)null;
                var start = _items.Count;
                if (cell is ViewCell viewCell && viewCell.View != null)
                {
                    Walk(viewCell.View, depth + 1, tap);
                }
                else if (cell is TextCell textCell)
                {
                    Add(textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " " + textCell.Detail), depth + 1, tap);
                }
                if (_items.Count > start)
                {
                    _items.Skip(start).Where(x => x.Row == null).ToList().ForEach(x => x.Row = Clean(_items[start].Text));
                    _items[start].Text = "- " + _items[start].Text;
                }
            }
        }
    }
}
