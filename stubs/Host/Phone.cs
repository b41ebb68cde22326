// Stands in for the phone's MAUI platform: the UI thread (dispatcher with timers), the window and page handlers, the
// alert dialogs, and the start of the app. The app itself runs unchanged on that UI thread.
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace Obverio.App.Banca.Host;

public partial class Phone : IDisposable
{
    public static Phone Current { get; private set; }

    public string DataDir { get; }
    public Location Position { get; set; }
    public Placemark Place { get; set; }
    public string AppVersion { get; set; } = "1.0.0";
    /// <summary>What the device did outside the app (links opened, calls, shares, toasts…), newest last.</summary>
    public ConcurrentQueue<string> Log { get; } = new();
    public Action<string> Output { get; set; } = _ => { };
    /// <summary>Permissions the user answers "deny" to (type names: LocationWhenInUse, Camera…).</summary>
    public HashSet<string> Denied { get; } = new(StringComparer.OrdinalIgnoreCase);

    public IServiceProvider Services { get; protected set; }
    public Application App { get; protected set; }
    public Window Window { get; protected set; }

    readonly UiLoop _ui = new();
    int _http;
    readonly ActivityListener _httpListener;
    TaskCompletionSource<FileResult> _photo;

    public Phone(string dataDir)
    {
        Current = this;
        DataDir = Directory.CreateDirectory(dataDir).FullName;
        Directory.CreateDirectory(Path.Combine(DataDir, "files"));
        Directory.CreateDirectory(Path.Combine(DataDir, "cache"));
        _httpListener = new ActivityListener
        {
            ShouldListenTo = s => s.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData,
            ActivityStarted = _ => Interlocked.Increment(ref _http),
            ActivityStopped = _ => Interlocked.Decrement(ref _http),
        };
        ActivitySource.AddActivityListener(_httpListener);
        SetUpDevice();
    }

    // ---- start, the way Android does it ----

    /// <summary>Starts the app on the UI thread: builds the MauiApp (<paramref name="createApp"/>), lets
    /// <paramref name="beforeApp"/> run before the Application is resolved, creates the Window with its handler,
    /// raises its Created/Activated, then <paramref name="afterWindow"/> (the activity's OnCreate).</summary>
    public void Boot(Func<IServiceProvider> createApp, Action beforeApp = null, Action afterWindow = null)
    {
        Ui(() =>
        {
            Services = createApp();
            beforeApp?.Invoke();
            var context = _context = new MauiContext(new Dialogs(Services, this));
            App = (Application)Services.GetRequiredService<IApplication>();
            App.Handler = new NoViewHandler(context);
            Window = (Window)((IApplication)App).CreateWindow(new ActivationState(context));
            Window.Handler = new NoViewHandler(context);
            // the platform shows the window's page: it gets a handler each time it is set
            Window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) Shows(Window.Page); };
            Shows(Window.Page);
            ((IWindow)Window).Created();
            afterWindow?.Invoke();
            ((IWindow)Window).Activated();
            ((IWindow)Window).Resumed();
        });
        Settle();
    }

    // ---- the platform's alert dialogs (DisplayAlert, DisplayActionSheet, DisplayPromptAsync), shown over the page ----

    readonly List<Page> _dialogs = new();

    Page Dialog(string title, string message, Entry input, params (string text, Action answer)[] buttons)
    {
        var page = new ContentPage { Title = title, Content = new VerticalStackLayout() };
        var stack = (VerticalStackLayout)page.Content;
        if (!string.IsNullOrEmpty(message)) stack.Add(new Label { Text = message });
        if (input != null) stack.Add(input);
        foreach (var (text, answer) in buttons.Where(b => b.text != null))
        {
            var b = new Button { Text = text };
            b.Clicked += (_, _) => { _dialogs.Remove(page); answer(); };
            stack.Add(b);
        }
        page.Parent = App;
        _dialogs.Add(page);
        return page;
    }

    sealed class Dialogs(IServiceProvider inner, Phone p) : IKeyedServiceProvider
    {
        public object GetService(Type t) => inner.GetService(t);
        public object GetRequiredKeyedService(Type t, object key) => GetKeyedService(t, key) ?? throw new InvalidOperationException(t.Name);
        public object GetKeyedService(Type t, object key) => key switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)((_, a) =>
            {
                var r = new TaskCompletionSource<bool>();
                p.Dialog(a.Title, a.Message, null, (a.Accept, () => r.SetResult(true)), (a.Cancel, () => r.SetResult(false)));
                return r.Task;
            }),
            "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)((_, a) =>
            {
                var r = new TaskCompletionSource<string>();
                p.Dialog(a.Title, null, null, a.Buttons.Append(a.Destruction).Append(a.Cancel).Select(b => (b, (Action)(() => r.SetResult(b)))).ToArray());
                return r.Task;
            }),
            "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)((_, a) =>
            {
                var r = new TaskCompletionSource<string>();
                var entry = new Entry { Placeholder = a.Placeholder, Text = a.InitialValue, MaxLength = a.MaxLength < 0 ? int.MaxValue : a.MaxLength, Keyboard = a.Keyboard };
                p.Dialog(a.Title, a.Message, entry, (a.Accept, () => r.SetResult(entry.Text)), (a.Cancel, () => r.SetResult(null)));
                return r.Task;
            }),
            _ => (inner as IKeyedServiceProvider)?.GetKeyedService(t, key),
        };
    }

    IMauiContext _context;

    /// <summary>The platform shows a page: it gets a handler (then its pending alerts come out).</summary>
    protected void Shows(Element e)
    {
        if (e is VisualElement { Handler: null } v && _context != null) v.Handler = new NoPageHandler(_context);
    }

    void ShowsAll()
    {
        if (Window == null) return;
        Shows(Window.Page);
        foreach (var m in Window.Navigation.ModalStack) Shows(m);
        Shows(CurrentPage);
        foreach (var o in Overlays()) Shows(o);
        OnScreen();
    }

    /// <summary>The platform's views on the screen do their part (set by the app part).</summary>
    protected virtual void OnScreen() { }

    class NoViewHandler : ElementHandler<IElement, object>
    {
        public NoViewHandler(IMauiContext context) : base(new PropertyMapper<IElement, NoViewHandler>()) => SetMauiContext(context);
        protected override object CreatePlatformElement() => new object();
    }

    class NoPageHandler : ViewHandler<IView, object>
    {
        public NoPageHandler(IMauiContext context) : base(new PropertyMapper<IView, NoPageHandler>()) => SetMauiContext(context);
        protected override object CreatePlatformView() => new object();
    }

    // ---- the UI thread ----

    /// <summary>Runs <paramref name="f"/> on the UI thread and returns its result.</summary>
    public T Ui<T>(Func<T> f) => _ui.Invoke(f);
    public void Ui(Action a) => _ui.Invoke(() => { a(); return 0; });

    /// <summary>Lets the app work until it is quiet: no UI work and no HTTP request for a while, nor a timer about to fire.</summary>
    public void Settle(int quietMs = 250, int maxMs = 20000)
    {
        var sw = Stopwatch.StartNew();
        var quietSince = sw.ElapsedMilliseconds;
        while (sw.ElapsedMilliseconds < maxMs)
        {
            Thread.Sleep(20);
            if (_ui.Idle) Ui(ShowsAll);
            if (!_ui.Idle || _http > 0 || _ui.TimerDueWithin(TimeSpan.FromSeconds(3))) quietSince = sw.ElapsedMilliseconds;
            else if (sw.ElapsedMilliseconds - quietSince >= quietMs) break;
        }
        FlushErrors();
    }

    /// <summary>Waits until <paramref name="condition"/> (checked on the UI thread) holds.</summary>
    public bool WaitFor(Func<bool> condition, int maxMs = 20000)
    {
        var sw = Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds < maxMs)
        {
            if (Ui(condition)) { FlushErrors(); return true; }
            Thread.Sleep(50);
        }
        FlushErrors();
        return false;
    }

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
        _httpListener.Dispose();
        _ui.Dispose();
        if (Current == this) Current = null;
    }

    sealed class UiLoop : SynchronizationContext, IDispatcher, IDispatcherProvider, IDisposable
    {
        readonly BlockingCollection<Action> _queue = new();
        readonly Thread _thread;
        readonly List<(DateTime due, Timer timer)> _pending = new();
        int _running;
        public ConcurrentQueue<Exception> Errors { get; } = new();

        public UiLoop()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
            DispatcherProvider.SetCurrent(this);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var a in _queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref _running);
                try { a(); }
                catch (Exception e) { Errors.Enqueue(e is System.Reflection.TargetInvocationException t ? t.InnerException : e); }
                finally { Interlocked.Decrement(ref _running); }
            }
        }

        public bool Idle => _queue.Count == 0 && _running == 0;
        public bool TimerDueWithin(TimeSpan t) { lock (_pending) return _pending.Any(p => p.due - DateTime.UtcNow < t); }

        public T Invoke<T>(Func<T> f)
        {
            if (Thread.CurrentThread == _thread) return f();
            var done = new TaskCompletionSource<T>();
            Add(() => { try { done.SetResult(f()); } catch (Exception e) { done.SetException(e); } });
            return done.Task.GetAwaiter().GetResult();
        }

        // after the phone is switched off, what the app still sends to its UI thread is dropped
        void Add(Action a) { if (!_queue.IsAddingCompleted) try { _queue.Add(a); } catch (InvalidOperationException) { } }
        public override void Post(SendOrPostCallback d, object state) => Add(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });
        public override SynchronizationContext CreateCopy() => this;

        // IDispatcherProvider / IDispatcher
        public IDispatcher GetForCurrentThread() => this;
        public bool IsDispatchRequired => Thread.CurrentThread != _thread;
        public bool Dispatch(Action action) { Add(action); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            (DateTime, Timer) entry = default;
            var timer = new Timer(_ => { lock (_pending) _pending.Remove(entry); Add(action); });
            entry = (DateTime.UtcNow + delay, timer);
            lock (_pending) _pending.Add(entry);
            timer.Change(delay, Timeout.InfiniteTimeSpan);
            return true;
        }
        public IDispatcherTimer CreateTimer() => new UiTimer(this);

        public void Dispose() => _queue.CompleteAdding();

        sealed class UiTimer : IDispatcherTimer
        {
            readonly UiLoop _loop;
            Timer _timer;
            public UiTimer(UiLoop loop) => _loop = loop;
            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning => _timer != null;
            public event EventHandler Tick;
            public void Start()
            {
                Stop();
                _timer = new Timer(_ => _loop.Dispatch(() =>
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
