// Stands in for the phone's MAUI platform: the UI thread (dispatcher with timers), the window and page handlers, the
// platform's alert dialogs, and the start of the app. The app itself runs unchanged on that UI thread.
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace Obverio.App.Banca.Host;

public partial class Phone : IDisposable
{
    public static Phone Current { get; private set; }

    public string DataDir { get; }
    public Application App { get; private set; }
    public Window Window { get; private set; }
    /// <summary>What the device did outside the app (links opened, calls, shares, errors…), oldest first.</summary>
    public ConcurrentQueue<string> Log { get; } = new();
    public Action<string> Output { get; set; } = _ => { };

    readonly UiLoop _ui = new();
    readonly ActivityListener _http;
    int _requests;
    IMauiContext _context;

    public Phone(string dataDir)
    {
        Current = this;
        DataDir = Directory.CreateDirectory(dataDir).FullName;
        // HTTP requests in flight: the app is working while one is
        _http = new ActivityListener
        {
            ShouldListenTo = s => s.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData,
            ActivityStarted = _ => Interlocked.Increment(ref _requests),
            ActivityStopped = _ => Interlocked.Decrement(ref _requests),
        };
        ActivitySource.AddActivityListener(_http);
        SetUpDevice();
    }

    /// <summary>Starts the app on the UI thread as the platform does: <paramref name="createApp"/> builds it, <paramref name="beforeApp"/>
    /// runs before the Application is resolved, then the Window is made and shown (Created), <paramref name="afterWindow"/>
    /// runs (the activity's OnCreate), and the window is activated.</summary>
    public void Boot(Func<IServiceProvider> createApp, Action beforeApp = null, Action afterWindow = null)
    {
        Ui(() =>
        {
            var services = createApp();
            beforeApp?.Invoke();
            _context = new MauiContext(new Dialogs(services, this));
            App = (Application)services.GetRequiredService<IApplication>();
            App.Handler = new NoHandler(_context);
            App.DescendantAdded += (_, a) => Lays(a.Element);
            Window = (Window)((IApplication)App).CreateWindow(new ActivationState(_context));
            Window.Handler = new NoHandler(_context);
            Window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) Shows(Window.Page); };
            Shows(Window.Page);
            ((IWindow)Window).Created();
            afterWindow?.Invoke();
            ((IWindow)Window).Activated();
            ((IWindow)Window).Resumed();
        });
        Settle();
    }

    sealed class NoHandler : ElementHandler<IElement, object>
    {
        public NoHandler(IMauiContext context) : base(new PropertyMapper<IElement, NoHandler>()) => SetMauiContext(context);
        protected override object CreatePlatformElement() => new object();
    }

    sealed class NoViewHandler : ViewHandler<IView, object>
    {
        public NoViewHandler(IMauiContext context) : base(new PropertyMapper<IView, NoViewHandler>()) => SetMauiContext(context);
        protected override object CreatePlatformView() => new object();
    }

    /// <summary>The platform shows a page: it gets a handler (then, for instance, its pending alerts come out).</summary>
    void Shows(Element e)
    {
        if (e is VisualElement { Handler: null } v) v.Handler = new NoViewHandler(_context);
    }

    void ShowsAll()
    {
        if (Window == null) return;
        Shows(Window.Page);
        Transitions();
        foreach (var m in Window.Navigation.ModalStack) Shows(m);
        Shows(CurrentPage);
        foreach (var o in Overlays()) Shows(o);
        LoadImages();
        OnScreen();
    }

    readonly HashSet<ShellSection> _sections = new();

    /// <summary>As the platform's after its transition, a push or pop in a tab of the Shell ends on a later turn of the UI thread.</summary>
    void Transitions()
    {
        if (Window.Page is not Shell shell) return;
        foreach (var section in shell.Items.SelectMany(i => i.Items).Where(_sections.Add))
            ((IShellSectionController)section).NavigationRequested += (_, e) =>
            {
                var done = new TaskCompletionSource<bool>();
                _ui.Dispatch(() => done.SetResult(true));
                e.Task = done.Task;
            };
    }

    /// <summary>The platform views on the screen do their part (set by the app part).</summary>
    protected virtual void OnScreen() { }

    // ---- the platform's alerts (DisplayAlert, DisplayActionSheet), shown over the page as small pages ----

    readonly List<Page> _dialogs = new();
    // what the back button answers for each: false for an alert, null for a sheet
    readonly Dictionary<Page, Action> _dismiss = new();

    void Dialog(string title, string message, Action back, params (string text, Action answer)[] buttons)
    {
        var stack = new VerticalStackLayout();
        var page = new ContentPage { Title = title, Content = stack, Parent = App };
        void Close(Action answer) { _dialogs.Remove(page); _dismiss.Remove(page); answer(); }
        if (!string.IsNullOrEmpty(message)) stack.Add(new Label { Text = message });
        foreach (var (text, answer) in buttons.Where(b => b.text != null))
        {
            var b = new Button { Text = text };
            b.Clicked += (_, _) => Close(answer);
            stack.Add(b);
        }
        _dialogs.Add(page);
        _dismiss[page] = () => Close(back);
    }

    // MAUI asks the services of the window's context for these keyed handlers before it asks the platform
    sealed class Dialogs(IServiceProvider inner, Phone p) : IKeyedServiceProvider
    {
        public object GetService(Type t) => inner.GetService(t);
        public object GetRequiredKeyedService(Type t, object key) => GetKeyedService(t, key) ?? throw new InvalidOperationException(t.Name);
        public object GetKeyedService(Type t, object key) => key switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)((_, a) =>
            {
                var r = new TaskCompletionSource<bool>();
                p.Dialog(a.Title, a.Message, () => r.SetResult(false), (a.Accept, () => r.SetResult(true)), (a.Cancel, () => r.SetResult(false)));
                return r.Task;
            }),
            "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)((_, a) =>
            {
                var r = new TaskCompletionSource<string>();
                p.Dialog(a.Title, null, () => r.SetResult(null), a.Buttons.Append(a.Destruction).Append(a.Cancel).Select(b => (b, (Action)(() => r.SetResult(b)))).ToArray());
                return r.Task;
            }),
            _ => (inner as IKeyedServiceProvider)?.GetKeyedService(t, key),
        };
    }

    // ---- the UI thread ----

    public T Ui<T>(Func<T> f) => _ui.Invoke(f);
    public void Ui(Action a) => _ui.Invoke(() => { a(); return 0; });

    /// <summary>Lets the app work until it is quiet for a while: no UI work, no HTTP request, and no busy indicator on top
    /// (a busy indicator alone is waited for up to 5 s: the app may be waiting for something that never comes).</summary>
    public void Settle(int quietMs = 250, int maxMs = 20000)
    {
        var sw = Stopwatch.StartNew();
        long quietSince = 0, lastWork = 0, now;
        while ((now = sw.ElapsedMilliseconds) < maxMs)
        {
            Thread.Sleep(20);
            var working = !_ui.Idle || _requests > 0;
            if (working) lastWork = now;
            if (working || Ui(() => { ShowsAll(); return Busy(); }) && now - lastWork < 5000) quietSince = now;
            else if (now - quietSince >= quietMs) break;
        }
        FlushErrors();
    }

    /// <summary>Waits until <paramref name="condition"/> (checked on the UI thread) holds.</summary>
    public bool WaitFor(Func<bool> condition, int maxMs = 20000)
    {
        var sw = Stopwatch.StartNew();
        var ok = false;
        while (!(ok = Ui(condition)) && sw.ElapsedMilliseconds < maxMs) Thread.Sleep(50);
        FlushErrors();
        return ok;
    }

    // an exception the app leaves unhandled on the UI thread (async void) is reported, and the app goes on
    void FlushErrors()
    {
        while (_ui.Errors.TryDequeue(out var e)) Say("! error de la app: " + e.GetType().Name + ": " + e.Message);
    }

    public void Say(string line)
    {
        Log.Enqueue(line);
        Output(line);
    }

    public void Dispose()
    {
        _http.Dispose();
        _ui.Dispose();
        if (Current == this) Current = null;
    }

    sealed class UiLoop : SynchronizationContext, IDispatcher, IDispatcherProvider, IDisposable
    {
        readonly BlockingCollection<Action> _queue = new();
        readonly Thread _thread;
        int _running;
        public ConcurrentQueue<Exception> Errors { get; } = new();

        public UiLoop()
        {
            _thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var a in _queue.GetConsumingEnumerable())
                {
                    Interlocked.Increment(ref _running);
                    try { a(); }
                    catch (Exception e) { Errors.Enqueue(e); }
                    finally { Interlocked.Decrement(ref _running); }
                }
            }) { IsBackground = true, Name = "UI" };
            _thread.Start();
            DispatcherProvider.SetCurrent(this);
        }

        public bool Idle => _queue.Count == 0 && _running == 0;

        public T Invoke<T>(Func<T> f)
        {
            if (!IsDispatchRequired) return f();
            var done = new TaskCompletionSource<T>();
            Add(() => { try { done.SetResult(f()); } catch (Exception e) { done.SetException(e); } });
            return done.Task.GetAwaiter().GetResult();
        }

        // once the phone is off, what the app still sends to its UI thread is dropped
        void Add(Action a) { try { _queue.Add(a); } catch (InvalidOperationException) { } }
        public override void Post(SendOrPostCallback d, object state) => Add(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });
        public override SynchronizationContext CreateCopy() => this;

        public IDispatcher GetForCurrentThread() => this;
        public bool IsDispatchRequired => Thread.CurrentThread != _thread;
        public bool Dispatch(Action action) { Add(action); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action) { Task.Delay(delay).ContinueWith(_ => Add(action)); return true; }
        public IDispatcherTimer CreateTimer() => new UiTimer(this);
        public void Dispose() => _queue.CompleteAdding();

        sealed class UiTimer(UiLoop loop) : IDispatcherTimer
        {
            Timer _timer;
            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning => _timer != null;
            public event EventHandler Tick;
            public void Start()
            {
                Stop();
                _timer = new Timer(_ => loop.Add(() =>
                {
                    if (_timer == null) return;
                    if (!IsRepeating) Stop();
                    Tick?.Invoke(this, EventArgs.Empty);
                }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
            }
            public void Stop() { _timer?.Dispose(); _timer = null; }
        }
    }
}
