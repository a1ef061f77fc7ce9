// Stand-in for the phone with MAUI's Android platform. It does their part and no more: it starts the
// app through MauiProgram.CreateMauiApp() on a UI thread of its own, makes the page that the Shell
// shows, prints the screen as text once the app is idle, and passes on the user's picks and taps.
// Start: API_URL=http://127.0.0.1:5080/ dotnet run --project stubs/device
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using _2020Election;

public sealed class Phone : IDispatcher, IDisposable
{
    public static void Main()
    {
        using var phone = new Phone();
        Console.Write(phone.Show());
        for (string? line; (line = Console.ReadLine()) != null;)
            Console.Write(phone.Send(line));
    }

    static Phone() => DispatcherProvider.SetCurrent(new Provider());

    readonly BlockingCollection<Action> queue = new();
    readonly List<string> said = new();
    readonly Thread thread;
    readonly HttpRequests listener;
    IMauiContext context = null!;
    // What a phone does with an exception that the app leaves unhandled: the app stops.
    Exception? crash;
    Shell shell = null!;
    // Queued actions, HTTP requests and delayed dispatches not yet done, and a count of every change.
    int busy, changes;

    public Phone()
    {
        listener = new HttpRequests(this);
        thread = new Thread(() =>
        {
            Provider.Current = this;
            SynchronizationContext.SetSynchronizationContext(new Context(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { crash ??= e; }
                Busy(-1);
            }
        }) { IsBackground = true };
        thread.Start();
        Invoke(() =>
        {
            var app = MauiProgram.CreateMauiApp();
            context = new MauiContext(new Services(app.Services, Alert));
            var window = (Window)app.Services.GetRequiredService<IApplication>().CreateWindow(new ActivationState(context));
            window.Handler = With(new ElementStub());
            shell = (Shell)window.Page!;
            shell.Handler = With(new ViewStub());
            shell.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Shell.CurrentState)) MakePage(); };
            MakePage();
            return 0;
        });
        WaitIdle();
    }

    /// <summary>
    /// The screen as text: the alerts shown since the last look, the route, then what it shows; the
    /// menu instead while it is open.
    /// </summary>
    public string Show() => Invoke(() =>
    {
        var lines = said.Concat(shell.FlyoutIsPresented
            ? MenuRoots().SelectMany(Lines).Prepend("menu")
            : Lines(shell.CurrentPage).Prepend(shell.CurrentState.Location.ToString())).ToList();
        said.Clear();
        return string.Concat(lines.Select(line => line + "\n"));
    });

    /// <summary>Carries out one command, waits until the app is idle and gives what it then shows.</summary>
    public string Send(string command)
    {
        string[] words = command.Trim().Split(' ', 2);
        string text = words.Length > 1 ? words[1].Trim() : "";
        string? refusal = Invoke(() => words[0] switch
        {
            "pick" => Pick(text),
            "tap" => Tap(text),
            "menu" => ((IFlyoutView)shell).FlyoutBehavior != FlyoutBehavior.Flyout ? "the menu is disabled on this page"
                : Do(() => shell.FlyoutIsPresented = true),
            _ => $"unknown command: {command}"
        });
        if (refusal != null) return refusal + "\n";
        WaitIdle();
        return Show();
    }

    string? Pick(string text)
    {
        if (Roots().SelectMany(Walk).OfType<Picker>().FirstOrDefault() is not Picker picker) return "no picker on this screen";
        int index = picker.Items.IndexOf(text);
        return index < 0 ? $"the picker has no {text}" : Do(() => picker.SelectedIndex = index);
    }

    string? Tap(string text)
    {
        if (shell.FlyoutIsPresented && MenuItems().FirstOrDefault(item => item.Title == text) is BaseShellItem item)
            return Do(() => ((IShellController)shell).OnFlyoutItemSelected(item));
        foreach (var element in Roots().SelectMany(Walk))
        {
            if (element is Button button && button.Text == text)
                return button.IsEnabled ? Do(button.SendClicked) : $"{text} is disabled";
            var targets = element is Label label
                ? label.FormattedText?.Spans.Select(span => (span.Text, span.GestureRecognizers)) ?? [(Text(label), label.GestureRecognizers)]
                : [];
            foreach (var (shown, gestures) in targets)
                if (shown?.Trim() == text && gestures.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                    return Do(() => tap.Command.Execute(tap.CommandParameter));
        }
        return $"nothing on this screen shows {text} to tap";
    }

    static string? Do(Action action) { action(); return null; }

    IEnumerable<Element> Roots() => shell.FlyoutIsPresented ? MenuRoots() : [shell.CurrentPage];

    IEnumerable<Element> MenuRoots() =>
        new[] { shell.FlyoutHeader as Element }.Concat(MenuItems().Select(MenuRow)).Append(shell.FlyoutFooter as Element).OfType<Element>();

    IEnumerable<BaseShellItem> MenuItems() => ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(group => group).OfType<BaseShellItem>();

    Element MenuRow(BaseShellItem item)
    {
        var row = (View)shell.ItemTemplate.CreateContent();
        row.BindingContext = item;
        return row;
    }

    static IEnumerable<Element> Walk(Element element) => element is VisualElement { IsVisible: false } ? []
        : ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(Walk).Prepend(element);

    static IEnumerable<string> Lines(Element element)
    {
        switch (element)
        {
            case VisualElement { IsVisible: false }:
                break;
            case Label label when Text(label) is { Length: > 0 } text:
                yield return label.FontAttributes.HasFlag(FontAttributes.Bold) ? $"**{text}**" : text;
                break;
            case Button button:
                yield return $"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)")
                    + (ToolTipProperties.GetText(button) is string tip ? $" tooltip: {tip}" : "");
                break;
            case Picker picker:
                yield return "picker: " + string.Join(" | ", picker.Items.Select((item, i) => i == picker.SelectedIndex ? $"*{item}" : item));
                break;
            case Image image:
                yield return "image: " + image.Source switch { UriImageSource uri => uri.Uri.ToString(), FileImageSource file => file.File, _ => "none" };
                break;
            case CollectionView list:
                foreach (var item in list.ItemsSource ?? Array.Empty<object>())
                {
                    var row = (View)list.ItemTemplate.CreateContent();
                    row.BindingContext = item;
                    foreach (var line in Lines(row)) yield return line;
                }
                break;
            case Grid grid:
                foreach (var row in grid.Children.OfType<View>().GroupBy(Grid.GetRow).OrderBy(row => row.Key))
                {
                    var cells = row.OrderBy(Grid.GetColumn).Select(cell => Lines(cell).ToList()).Where(cell => cell.Count > 0).ToList();
                    if (cells.Count == 0) continue;
                    yield return string.Join(" | ", cells.Select(cell => cell[0]));
                    foreach (var line in cells.SelectMany(cell => cell.Skip(1))) yield return cells.Count > 1 ? "    " + line : line;
                }
                break;
            default:
                foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
                    foreach (var line in Lines(child)) yield return line;
                break;
        }
    }

    static string Text(Label label) => (label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(span => span.Text))
        : label.TextType == TextType.Html ? WebUtility.HtmlDecode(label.Text) : label.Text)?.Trim() ?? "";

    // What MAUI's platform does when the Shell shows a content: it makes the page and its handler.
    void MakePage()
    {
        if (shell.CurrentItem?.CurrentItem?.CurrentItem is not IShellContentController content) return;
        var page = content.GetOrCreateContent();
        page.Handler ??= With(new ViewStub());
    }

    /// <summary>
    /// Unlike the platform, which shows a dialog and completes only when the user taps a button,
    /// this stub records the alert as a line for the next Show and completes at once with false,
    /// the value DisplayAlert gives for the cancel button.
    /// </summary>
    Task<bool> Alert(Page page, AlertArguments alert)
    {
        said.Add($"alert: {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
        return Task.FromResult(false);
    }

    T With<T>(T handler) where T : IElementHandler
    {
        handler.SetMauiContext(context);
        return handler;
    }

    void Busy(int delta)
    {
        Interlocked.Add(ref busy, delta);
        Interlocked.Increment(ref changes);
    }

    // Idle: nothing queued or in flight, and nothing changed for a short while.
    void WaitIdle()
    {
        int seen = -1;
        for (var quiet = Stopwatch.StartNew(); quiet.ElapsedMilliseconds < 150; Thread.Sleep(10))
        {
            int now = Volatile.Read(ref changes);
            if (Volatile.Read(ref busy) > 0 || now != seen)
            {
                seen = now;
                quiet.Restart();
            }
        }
    }

    T Invoke<T>(Func<T> func)
    {
        var done = new TaskCompletionSource<T>();
        Dispatch(() => { try { done.SetResult(func()); } catch (Exception e) { done.SetException(e); } });
        T result = done.Task.GetAwaiter().GetResult();
        return crash == null ? result : throw new InvalidOperationException("the app stopped on an unhandled exception", crash);
    }

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        if (queue.IsAddingCompleted) return false;
        Busy(1);
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Busy(1);
        Task.Delay(delay).ContinueWith(_ => { Dispatch(action); Busy(-1); });
        return true;
    }

    /// <summary>
    /// This throws where MAUI's dispatchers return a working IDispatcherTimer, so any app code that
    /// asks for a dispatcher timer fails under this stub.
    /// </summary>
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException("no timers on this stand-in");

    public void Dispose()
    {
        listener.Dispose();
        queue.CompleteAdding();
    }

    // Every HTTP request from its start on the caller's thread until its response is read.
    sealed class HttpRequests(Phone phone) : EventListener
    {
        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart") phone.Busy(1);
            if (e.EventName == "RequestStop") phone.Busy(-1);
        }
    }

    sealed class Provider : IDispatcherProvider
    {
        [ThreadStatic] internal static IDispatcher? Current;
        public IDispatcher? GetForCurrentThread() => Current;
    }

    sealed class Context(Phone phone) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback callback, object? state) => phone.Dispatch(() => callback(state));
    }

    // The app's services, and the alert that the platform would show, which MAUI asks for by key.
    sealed class Services(IServiceProvider app, Func<Page, AlertArguments, Task<bool>> alert) : IKeyedServiceProvider
    {
        public object? GetService(Type type) => app.GetService(type);
        public object? GetKeyedService(Type type, object? key) =>
            "Microsoft.Maui.Controls.DisplayAlert".Equals(key) ? alert : ((IKeyedServiceProvider)app).GetKeyedService(type, key);
        public object GetRequiredKeyedService(Type type, object? key) =>
            GetKeyedService(type, key) ?? throw new InvalidOperationException($"no service {type} for {key}");
    }

    /// <summary>
    /// Its platform element is a bare object and its mapper is empty, so no property reaches any
    /// native view, unlike MAUI's Android handlers, which create and update real views.
    /// </summary>
    sealed class ElementStub() : ElementHandler<IElement, object>(new PropertyMapper<IElement, ElementStub>())
    {
        protected override object CreatePlatformElement() => new();
    }

    /// <summary>
    /// As with ElementStub, views get a bare object and an empty mapper, so nothing is measured,
    /// laid out or drawn as on Android.
    /// </summary>
    sealed class ViewStub() : ViewHandler<IView, object>(new PropertyMapper<IView, ViewStub>())
    {
        protected override object CreatePlatformView() => new();
    }
}
