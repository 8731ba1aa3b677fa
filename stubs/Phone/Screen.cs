// Stand-in for the phone's screen and the user's hand: draws what is visible as text (the page,
// its toolbar's icon and title, labels, fields, buttons, list items, tabs, toolbar items and web
// view, then dialogs, alerts, snackbars, notifications and intents sent to other apps on top) and
// carries out typed commands on what is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using FApplication = Xamarin.Forms.Application;

namespace Phone
{
    public sealed partial class StandInPhone
    {
        Android.Webkit.WebView _web;
        int _intentsSeen;

        public string Screen()
        {
            string text = null;
            Ui.Run(() => text = Draw());
            return text;
        }

        string Draw()
        {
            _tappables.Clear();
            _fields.Clear();
            _web = null;
            var sb = new StringBuilder();
            if (Activity.IsFinishing)
                return "(the app has closed)" + Environment.NewLine;
            var app = FApplication.Current;
            if (app?.MainPage != null)
            {
                var modals = app.MainPage.Navigation.ModalStack;
                DrawPage(modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage, sb, null);
            }
            foreach (var dialog in StandInSystem.ShowingDialogs)
            {
                sb.AppendLine("--- dialog ---");
                DrawNative(dialog.Window.DecorView, sb);
            }
            foreach (var alert in _alerts.Where(a => !a.Result.Task.IsCompleted).ToList())
            {
                sb.AppendLine($"--- alert: {alert.Title} ---").AppendLine(alert.Message);
                if (alert.Cancel != null)
                    Tappable(sb, alert.Cancel, () => { alert.SetResult(false); });
                if (alert.Accept != null)
                    Tappable(sb, alert.Accept, () => { alert.SetResult(true); });
            }
            foreach (var sheet in _sheets.Where(s => !s.Result.Task.IsCompleted).ToList())
            {
                sb.AppendLine($"--- choose: {sheet.Title} ---");
                foreach (var b in sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null))
                    Tappable(sb, b, () => sheet.SetResult(b));
            }
            foreach (var snackbar in StandInSystem.ShowingSnackbars)
            {
                sb.AppendLine("--- snackbar ---");
                DrawNative(snackbar.View, sb);
            }
            foreach (var n in StandInSystem.Notifications)
                sb.AppendLine($"notification ({n.Value.ChannelId}): {n.Value}");
            foreach (var started in StandInSystem.StartedActivities.Skip(_intentsSeen))
                sb.AppendLine($"intent: {started}");
            foreach (var crash in _crashes)
                sb.AppendLine($"!! app error: {crash}");
            return sb.ToString();
        }

        void DrawPage(Page page, StringBuilder sb, NavigationPage nav)
        {
            switch (page)
            {
                case MasterDetailPage md:
                    if (md.IsPresented && md.Master != null)
                    {
                        sb.AppendLine("--- drawer ---");
                        DrawPage(md.Master, sb, null);
                        sb.AppendLine("--- end of drawer ---");
                    }
                    if (md.Detail != null)
                        DrawPage(md.Detail, sb, null);
                    return;
                case NavigationPage np:
                    if (np.CurrentPage != null)
                        DrawPage(np.CurrentPage, sb, np);
                    return;
            }
            if ((nav == null || NavigationPage.GetHasNavigationBar(page)) && (!string.IsNullOrEmpty(page.Title) || page.ToolbarItems.Count > 0))
            {
                // The toolbar's navigation icon, when it has one, stands before the title.
                var icon = nav != null && NativeViews(Activity.Window.DecorView).OfType<AndroidX.AppCompat.Widget.Toolbar>().FirstOrDefault()?.NavigationIcon != null;
                sb.AppendLine($"{(icon ? "[≡] " : "")}== {page.Title} ==");
                foreach (var item in page.ToolbarItems)
                    Tappable(sb, item.Text, () => ((IMenuItemController)item).Activate());
            }
            if (page is ContentPage cp && cp.Content != null)
                DrawView(cp.Content, sb);
        }

        void DrawView(Element element, StringBuilder sb)
        {
            if (element is VisualElement ve && !ve.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    var tap = label.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tap != null)
                        Tappable(sb, text, () => tap.SendTapped(label));
                    else if (!string.IsNullOrEmpty(text))
                        sb.AppendLine(text);
                    return;
                case Entry entry:
                    var name = entry.Placeholder ?? entry.AutomationId ?? "field";
                    sb.AppendLine($"{name}: [{(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]");
                    _fields.Add((name, value => entry.Text = value));
                    return;
                case Button button:
                    if (!string.IsNullOrEmpty(button.Text))
                        Tappable(sb, button.Text, () => button.SendClicked());
                    return;
                case ListView list:
                    DrawList(list, sb);
                    return;
                case Syncfusion.XForms.Buttons.SfSegmentedControl tabs:
                    DrawTabs(tabs, sb);
                    return;
            }
            if (element is VisualElement v && Platform.GetRenderer(v) is IVisualElementRenderer r
                && r.GetType().GetProperty("Control")?.GetValue(r) is Android.Webkit.WebView web)
            {
                _web = _web ?? web;
                if (web.Url != null)
                    sb.AppendLine($"web: {web.Url} \"{web.Title}\"");
                if (web.HasFileInput)
                    Tappable(sb, "Choose file", () => web.ChooseFile());
                foreach (var file in web.ChosenFiles)
                    sb.AppendLine($"file chosen: {file}");
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                DrawView(child, sb);
        }

        void DrawList(ListView list, StringBuilder sb)
        {
            if (list.Header is View header)
                DrawView(header, sb);
            if (!(list.ItemsSource is IEnumerable items))
                return;
            var index = 0;
            foreach (var item in items.Cast<object>().ToList())
            {
                var row = index++;
                var cell = list.ItemTemplate?.CreateContent() as Cell;
                string text = item.ToString();
                if (cell != null)
                {
                    cell.BindingContext = item;
                    var inner = new StringBuilder();
                    if (cell is TextCell tc)
                        inner.Append(tc.Text);
                    else if (cell is ViewCell vc && vc.View != null)
                        DrawView(vc.View, inner);
                    // An icon font's glyphs (private-use characters) are pictures, not text.
                    text = System.Text.RegularExpressions.Regex.Replace(inner.ToString().Replace(Environment.NewLine, " "), "[\uE000-\uF8FF]", "").Trim();
                }
                Tappable(sb, text, () => list.NotifyRowTapped(row, cell));
            }
        }

        void DrawTabs(Syncfusion.XForms.Buttons.SfSegmentedControl tabs, StringBuilder sb)
        {
            var segments = (tabs.ItemsSource as IEnumerable)?.Cast<Syncfusion.XForms.Buttons.SfSegmentItem>().ToList()
                ?? new List<Syncfusion.XForms.Buttons.SfSegmentItem>();
            sb.Append("tabs:");
            for (var i = 0; i < segments.Count; i++)
            {
                var index = i;
                sb.Append(i == tabs.SelectedIndex ? $" |*{segments[i].Text}*" : $" | {segments[i].Text}");
                var overlay = OverlayOn(tabs, index, segments.Count);
                _tappables.Add((segments[i].Text, overlay != null ? (Action)(() => overlay.SendClicked()) : () => tabs.SelectedIndex = index));
            }
            sb.AppendLine(" |");
        }

        // A text-less button laid over the tabs in the same grid cell takes the taps on the
        // segments it covers: the last one when it sits at the end, the first at the start.
        static Button OverlayOn(View tabs, int index, int count)
        {
            if (!(tabs.Parent is Grid grid))
                return null;
            return grid.Children.Skip(grid.Children.IndexOf(tabs) + 1).OfType<Button>().LastOrDefault(b =>
                b.IsVisible && string.IsNullOrEmpty(b.Text) && Grid.GetRow(b) == Grid.GetRow(tabs) && Grid.GetColumn(b) == Grid.GetColumn(tabs)
                && (b.HorizontalOptions.Alignment == LayoutAlignment.Fill
                    || (b.HorizontalOptions.Alignment == LayoutAlignment.End && index == count - 1)
                    || (b.HorizontalOptions.Alignment == LayoutAlignment.Start && index == 0)));
        }

        void DrawNative(AView view, StringBuilder sb)
        {
            switch (view)
            {
                case IVisualElementRenderer renderer when renderer.Element is Page page:
                    DrawPage(page, sb, null);
                    return;
                case IVisualElementRenderer renderer:
                    DrawView(renderer.Element, sb);
                    return;
                case Android.Widget.Button button:
                    Tappable(sb, button.Text, () => button.PerformClick());
                    return;
                case Android.Widget.TextView tv:
                    sb.AppendLine(tv.Text);
                    return;
                case Android.Views.ViewGroup group:
                    for (var i = 0; i < group.ChildCount; i++)
                        DrawNative(group.GetChildAt(i), sb);
                    return;
            }
        }

        void Tappable(StringBuilder sb, string text, Action tap)
        {
            sb.AppendLine($"[{text}]");
            _tappables.Add((text, tap));
        }

        // Carries out one command and runs until the app is idle; returns what went wrong, or null.
        public string Do(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var arg = words.Length > 1 ? words[1].Trim() : "";
            string error = null;
            _intentsSeen = StandInSystem.StartedActivities.Count;
            switch (words[0])
            {
                case "link":
                    Ui.Run(() =>
                    {
                        Draw();
                        if (_web == null)
                            error = "no web page";
                        else
                            _web.ClickLink(arg);
                    });
                    break;
                case "js":
                    Android.Webkit.WebView web = null;
                    Ui.Run(() => { Draw(); web = _web; });
                    // The page calls invokeCSharpAction, which the app's script hands to its
                    // JavaScript interface; Android runs that on its own bridge thread.
                    var bridge = web?.JavascriptInterfaces.Values.SelectMany(o => o.GetType().GetMethods().Select(m => (o, m)))
                        .FirstOrDefault(x => x.m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == "invokeAction");
                    if (bridge?.m == null)
                        error = "the page has no bridge";
                    else
                        System.Threading.Tasks.Task.Run(() => bridge.Value.m.Invoke(bridge.Value.o, new object[] { arg })).Wait();
                    break;
                case "push":
                    // A message arrives from Firebase, on its own thread: TITLE|BODY, or key=value pairs.
                    var data = arg.Contains("=")
                        ? arg.Split(' ').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => (object)(p.Length > 1 ? p[1] : ""))
                        : new Dictionary<string, object> { ["twi_title"] = arg.Split('|')[0], ["twi_body"] = arg.Contains("|") ? arg.Substring(arg.IndexOf('|') + 1) : "" };
                    System.Threading.Tasks.Task.Run(() => Plugin.PushNotification.PushNotificationManager.ReceiveMessage(data)).Wait();
                    break;
                case "finger":
                    if (!Plugin.Fingerprint.FingerprintSensor.Waiting)
                        error = "nothing asks for a fingerprint";
                    else
                        Plugin.Fingerprint.FingerprintSensor.Touch(arg == "ok");
                    break;
                case "pick":
                    Ui.Run(() =>
                    {
                        var chooser = StandInSystem.StartedActivities.LastOrDefault(a => a.RequestCode >= 0);
                        if (chooser == null)
                            error = "no file chooser";
                        else
                            _instrumentation.CallActivityOnActivityResult(Activity, chooser.RequestCode, Result.Ok,
                                new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse("file://" + System.IO.Path.GetFullPath(arg))));
                    });
                    break;
                case "screen":
                case "":
                    break;
                case "tap":
                    Ui.Run(() =>
                    {
                        Draw();
                        // The last match is the one on top (dialogs are drawn after the page).
                        var target = _tappables.LastOrDefault(t => t.text == arg);
                        if (target.tap == null)
                            error = $"nothing to tap called \"{arg}\"";
                        else
                            target.tap();
                    });
                    break;
                case "type":
                    Ui.Run(() =>
                    {
                        Draw();
                        var field = _fields.Where(f => arg.StartsWith(f.name + " ") || arg == f.name)
                            .OrderByDescending(f => f.name.Length).FirstOrDefault();
                        if (field.type == null)
                            error = $"no field for \"{arg}\"";
                        else
                            field.type(arg.Substring(field.name.Length).Trim());
                    });
                    break;
                case "back":
                    Ui.Run(() => Activity.OnBackPressed());
                    break;
                case "menu":
                    Ui.Run(() =>
                    {
                        if (FApplication.Current?.MainPage is MasterDetailPage md)
                            md.IsPresented = !md.IsPresented;
                        else
                            error = "no drawer";
                    });
                    break;
                case "pause":
                    Ui.Run(() => { _instrumentation.CallActivityOnPause(Activity); _instrumentation.CallActivityOnStop(Activity); });
                    break;
                case "resume":
                    // Resuming here calls only OnStart and OnResume, unlike Android, which after
                    // OnStop first calls OnRestart when the activity comes back.
                    Ui.Run(() => { _instrumentation.CallActivityOnStart(Activity); _instrumentation.CallActivityOnResume(Activity); });
                    break;
                default:
                    return $"unknown command \"{words[0]}\"";
            }
            Settle();
            return error;
        }
    }
}
