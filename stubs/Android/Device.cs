// Stand-in for the Android host: the device. It loads the app's dll, launches the activity marked
// MainLauncher on one UI thread and lets a person, or a test in-process, use the screens with the
// commands type, click, select, press, back, scan, screen and quit (shared/android.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public sealed class Device : IDisposable
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(60);
        static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly Dictionary<string, Type> ViewKinds = typeof(View).Assembly.GetTypes()
            .Where(t => typeof(View).IsAssignableFrom(t)).ToDictionary(t => t.Name);

        public static Device Current { get; private set; }

        readonly Assembly app;
        readonly string appDir;
        /// <summary>The app's Resource classes (Id, Layout, Drawable, Mipmap): value to name.</summary>
        readonly Dictionary<string, Dictionary<int, string>> resources;
        readonly HashSet<string> declared;
        readonly HashSet<string> granted = new HashSet<string>();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly object gate = new object();
        readonly Thread thread;
        bool running, stopped;
        int operations;
        DateTime lastActivity = DateTime.UtcNow;
        readonly List<Activity> stack = new List<Activity>();
        readonly List<AlertDialog> dialogs = new List<AlertDialog>();
        readonly List<string> notes = new List<string>();
        string crash;

        public Device(Assembly app)
        {
            this.app = app;
            appDir = Path.GetDirectoryName(app.Location);
            var resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            resources = resource.GetNestedTypes().ToDictionary(t => t.Name, t => t.GetFields()
                .Where(f => f.IsLiteral && f.FieldType == typeof(int)).ToDictionary(f => (int)f.GetRawConstantValue(), f => f.Name));
            declared = new HashSet<string>(XDocument.Load(Path.Combine(appDir, "Properties", "AndroidManifest.xml"))
                .Descendants("uses-permission").Select(e => (string)e.Attribute(AndroidNs + "name")));
            Current = this;
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        internal Context Application { get; } = new Context();

        internal CameraSource Camera { get; set; }

        public bool Closed { get; private set; }

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono Android.exe PATH/TO/APP.dll");
                return 2;
            }
            Console.OutputEncoding = Console.InputEncoding = new UTF8Encoding(false);
            using (var device = new Device(Assembly.LoadFrom(args[0])))
            {
                Console.WriteLine(device.Start());
                string line;
                while (!device.Closed && (line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                    {
                        Console.WriteLine(device.Run(line));
                    }
                }
            }
            return 0;
        }

        /// <summary>Launches the intent's activity (the MainLauncher one without an intent) and returns the screen.</summary>
        public string Start(Intent intent = null)
        {
            Launch(null, intent ?? new Intent(null, app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)), null);
            return Settle();
        }

        /// <summary>Runs one command line and returns the screen once the app is idle, or what was wrong with the command.</summary>
        public string Run(string line)
        {
            if (Closed)
            {
                return "the app has closed";
            }
            if (line.Trim() == "quit")
            {
                Dispose();
                return "the device is off";
            }
            string error = null;
            Invoke(() => error = Execute(line.Trim()));
            return error ?? Settle();
        }

        public void Dispose()
        {
            lock (gate)
            {
                stopped = Closed = true;
                Monitor.PulseAll(gate);
            }
        }

        #region The UI thread
        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            while (true)
            {
                Action work;
                lock (gate)
                {
                    while (queue.Count == 0 && !stopped)
                    {
                        Monitor.Wait(gate);
                    }
                    if (stopped)
                    {
                        return;
                    }
                    work = queue.Dequeue();
                    running = true;
                }
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // As on a phone, an exception that reaches the UI thread stops the app.
                    crash = "the app has stopped: " + e;
                    stack.Clear();
                    dialogs.Clear();
                }
                finally
                {
                    lock (gate)
                    {
                        running = false;
                        lastActivity = DateTime.UtcNow;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }

        internal void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(gate);
            }
        }

        void Invoke(Action action)
        {
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                while (!done.Wait(100) && !stopped)
                {
                }
            }
        }

        void ChangeOperations(int delta)
        {
            lock (gate)
            {
                operations += delta;
                lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Idle: nothing queued or running, no web service call or scan outstanding, and nothing
        /// posted for a quiet moment. An async void handler that awaits a dialog counts as an
        /// operation too, so operations are not waited for while a dialog shows.
        /// </summary>
        void WaitIdle()
        {
            var deadline = DateTime.UtcNow + Patience;
            lock (gate)
            {
                while (!stopped && DateTime.UtcNow < deadline)
                {
                    bool busy = queue.Count > 0 || running || (operations > 0 && dialogs.Count == 0);
                    var quietFor = DateTime.UtcNow - lastActivity;
                    if (!busy && quietFor >= Quiet)
                    {
                        return;
                    }
                    Monitor.Wait(gate, busy ? Quiet : Quiet - quietFor);
                }
            }
        }

        string Settle()
        {
            WaitIdle();
            string screen = null;
            Invoke(() => screen = Render());
            return screen;
        }

        sealed class UiContext : SynchronizationContext
        {
            readonly Device device;

            public UiContext(Device device)
            {
                this.device = device;
            }

            public override void Post(SendOrPostCallback d, object state) => device.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == device.thread)
                {
                    d(state);
                }
                else
                {
                    device.Invoke(() => d(state));
                }
            }

            public override void OperationStarted() => device.ChangeOperations(1);

            public override void OperationCompleted() => device.ChangeOperations(-1);

            public override SynchronizationContext CreateCopy() => this;
        }
        #endregion

        #region Activities, dialogs and the rest of the host
        /// <summary>Queues the launch: the new activity's OnCreate runs after the current handler returns.</summary>
        internal void Launch(Activity caller, Intent intent, int? requestCode) => Post(() =>
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            stack.Add(activity);
            // Only OnCreate runs here. Android goes on to OnStart and OnResume and pauses and
            // stops the caller, and this host calls none of these.
            activity.Create();
            Surfaces(activity, true);
        });

        internal void Finish(Activity activity)
        {
            if (!stack.Remove(activity))
            {
                return;
            }
            dialogs.RemoveAll(d => d.Context == activity);
            Surfaces(activity, false);
            // OnDestroy is the only teardown callback. Android calls OnPause and OnStop first.
            Post(activity.Destroy);
            var caller = activity.Caller;
            if (activity.RequestCode is int requestCode && stack.Contains(caller))
            {
                Post(() => caller.OnActivityResult(requestCode, activity.ResultCode, activity.ResultData));
            }
        }

        internal void FinishAffinity(Activity activity)
        {
            for (int i = stack.IndexOf(activity); i >= 0; i--)
            {
                Finish(stack[i]);
            }
        }

        /// <summary>Queues the holder callbacks of the activity's surfaces: created once it shows, destroyed when it goes.</summary>
        void Surfaces(Activity activity, bool created)
        {
            foreach (var holder in Walk(activity).Select(v => v.View).OfType<SurfaceView>().Select(surface => surface.Holder))
            {
                Post(() => ((SurfaceHolder)holder).Callbacks.ToList().ForEach(callback =>
                {
                    if (created)
                    {
                        callback.SurfaceCreated(holder);
                    }
                    else
                    {
                        callback.SurfaceDestroyed(holder);
                    }
                }));
            }
        }

        internal void Show(AlertDialog dialog) => dialogs.Add(dialog);

        internal void Note(string text) => notes.Add(text);

        internal void Vibrate(TimeSpan duration)
        {
            if (!declared.Contains("android.permission.VIBRATE"))
            {
                // Xamarin.Essentials throws its PermissionException, a subclass of
                // UnauthorizedAccessException, with this message. This stub throws the base type,
                // so a catch for PermissionException does not see it here.
                throw new UnauthorizedAccessException("You need to declare using the permission: `android.permission.VIBRATE` in your AndroidManifest.xml");
            }
            // Nothing vibrates. The duration only appears as a note under the next screen.
            Note("vibrate: " + duration.TotalSeconds + "s");
        }

        internal Permission CheckPermission(string permission) => granted.Contains(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>The user allows what the manifest declares; the answer comes back through the queue.</summary>
        internal void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // No prompt appears. A request already granted is noted and answered again, and an
            // undeclared permission comes back denied.
            granted.UnionWith(permissions.Where(declared.Contains));
            var results = permissions.Select(CheckPermission).ToArray();
            Note("permission asked: " + string.Join(", ", permissions.Select((p, i) => p + " " + results[i].ToString().ToLowerInvariant())));
            Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }

        /// <summary>A drawable or mipmap id must name a file under Resources/drawable or Resources/mipmap.</summary>
        internal void CheckImage(int id)
        {
            foreach (var kind in new[] { "Drawable", "Mipmap" })
            {
                var folder = Path.Combine(appDir, "Resources", kind.ToLowerInvariant());
                if (resources.TryGetValue(kind, out var names) && names.TryGetValue(id, out var name)
                    && Directory.Exists(folder) && Directory.GetFiles(folder, name + ".*").Length > 0)
                {
                    return;
                }
            }
            // Android throws Resources.NotFoundException for a missing resource. This stub throws
            // FileNotFoundException, and only the message imitates Android's.
            throw new FileNotFoundException($"Resources$NotFoundException: Resource ID #0x{id:x}");
        }

        internal View Inflate(int layoutResID, Context context)
        {
            var name = resources["Layout"][layoutResID];
            return Inflate(XDocument.Load(Path.Combine(appDir, "Resources", "layout", name + ".axml")).Root, context);
        }

        View Inflate(XElement element, Context context)
        {
            // Only tags named after a View class defined in these stubs can be inflated. Any other
            // tag fails the dictionary lookup with KeyNotFoundException instead of Android's
            // InflateException.
            var view = (View)Activator.CreateInstance(ViewKinds[element.Name.LocalName], context);
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
            {
                var idName = id.Substring(id.IndexOf('/') + 1);
                view.Id = resources["Id"].Single(pair => pair.Value == idName).Key;
            }
            if (view is TextView textView)
            {
                // The attribute is taken literally, so a @string reference shows as the reference
                // itself, where Android resolves it. Besides id, text and visibility, every
                // attribute, such as android:enabled or android:checked, is ignored.
                textView.Text = (string)element.Attribute(AndroidNs + "text");
            }
            var visibility = (string)element.Attribute(AndroidNs + "visibility");
            if (visibility != null)
            {
                view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Inflate(child, context));
            }
            return view;
        }
        #endregion

        #region Commands and the screen
        string Execute(string line)
        {
            var words = line.Split(new[] { ' ' }, 2);
            string command = words[0], rest = words.Length > 1 ? words[1] : "";
            var top = stack.LastOrDefault();
            var dialog = dialogs.LastOrDefault(d => d.Context == top);
            switch (command)
            {
                case "screen":
                    return null;
                case "press":
                    if (dialog == null)
                    {
                        return "no dialog is showing";
                    }
                    if (!dialog.Buttons.TryGetValue(rest, out var press))
                    {
                        return $"the dialog has no button \"{rest}\"";
                    }
                    dialogs.Remove(dialog);
                    press();
                    return null;
                case "scan":
                    return Scan(rest);
                case "back":
                case "click":
                case "type":
                case "select":
                    if (top == null)
                    {
                        return "no screen is showing";
                    }
                    if (dialog != null)
                    {
                        return "a dialog is showing: press one of its buttons";
                    }
                    if (command == "back")
                    {
                        top.OnBackPressed();
                        return null;
                    }
                    var target = rest.Split(new[] { ' ' }, 2);
                    var view = Walk(top).FirstOrDefault(v => v.Name == target[0]).View;
                    if (view == null)
                    {
                        return $"no view \"{target[0]}\" on this screen";
                    }
                    if (!view.Enabled || !Shown(view))
                    {
                        return $"{target[0]} is disabled or hidden";
                    }
                    return Act(command, view, target.Length > 1 ? target[1] : "");
                default:
                    return $"unknown command \"{command}\" (type, click, select, press, back, scan, screen, quit)";
            }
        }

        static string Act(string command, View view, string argument)
        {
            if (command == "type")
            {
                if (!(view is EditText field))
                {
                    return "only an EditText can be typed into";
                }
                // The whole argument replaces the text in one assignment, so TextChanged fires
                // once. On Android, typing fires it once for each character.
                field.Text = argument;
            }
            else if (command == "select")
            {
                if (!(view is Spinner spinner) || spinner.Adapter == null || !int.TryParse(argument, out var item)
                    || item < 0 || item >= spinner.Adapter.Items.Count)
                {
                    return "select takes a Spinner and the number of one of its items";
                }
                // No item-selected event fires, because the Spinner here has none. Android tells
                // the spinner's listener about the new selection.
                spinner.Selected = item;
            }
            else if (view is Button button)
            {
                if (button is RadioButton radio)
                {
                    foreach (var other in (radio.Parent as RadioGroup)?.Children.OfType<RadioButton>() ?? Enumerable.Empty<RadioButton>())
                    {
                        other.Checked = other == radio;
                    }
                    radio.Checked = true;
                }
                else if (button is CheckBox box)
                {
                    box.Checked = !box.Checked;
                }
                button.PerformClick();
            }
            else
            {
                return "only a button can be clicked";
            }
            return null;
        }

        /// <summary>The open camera sees one barcode; the detector hands it to its processor on a worker thread.</summary>
        string Scan(string code)
        {
            if (Camera == null)
            {
                return "no camera is open";
            }
            if (code.Length == 0)
            {
                return "scan takes the code that the camera sees";
            }
            var detector = Camera.Detector;
            ChangeOperations(1);
            new Thread(() =>
            {
                try
                {
                    detector.Processor?.ReceiveDetections(new Detector.Detections(new SparseArray(new Barcode { RawValue = code })));
                }
                catch (Exception e)
                {
                    Post(() => ExceptionDispatchInfo.Capture(e).Throw());
                }
                finally
                {
                    ChangeOperations(-1);
                }
            }).Start();
            return null;
        }

        static bool Shown(View view)
        {
            for (; view != null; view = view.Parent)
            {
                if (view.Visibility != ViewStates.Visible)
                {
                    return false;
                }
            }
            return true;
        }

        IEnumerable<(View View, string Name, int Depth)> Walk(Activity activity) =>
            activity.Views.SelectMany(root => Walk(root, root.Id != 0 ? resources["Id"][root.Id] : "root", 0));

        /// <summary>Every view in layout order, named by its id, or by its place: PARENT/N, or PARENT:ROW,COLUMN in a grid.</summary>
        IEnumerable<(View View, string Name, int Depth)> Walk(View view, string name, int depth)
        {
            yield return (view, name, depth);
            var children = (view as ViewGroup)?.Children ?? new List<View>();
            for (int i = 0; i < children.Count; i++)
            {
                var child = children[i];
                var childName = child.Id != 0 ? resources["Id"][child.Id]
                    : child.Params is GridLayout.LayoutParams cell ? $"{name}:{cell.Row},{cell.Column}" : $"{name}/{i}";
                foreach (var item in Walk(child, childName, depth + 1))
                {
                    yield return item;
                }
            }
        }

        string Render()
        {
            var screen = new StringBuilder();
            if (crash != null)
            {
                screen.AppendLine(crash);
            }
            var top = stack.LastOrDefault();
            if (top == null)
            {
                Closed = true;
                screen.AppendLine("the app has closed");
            }
            else
            {
                screen.AppendLine("== " + top.GetType().Name);
                foreach (var (view, name, depth) in Walk(top))
                {
                    screen.AppendLine(new string(' ', 2 * depth) + Describe(view, name));
                }
                if (Camera != null)
                {
                    screen.AppendLine("camera: open");
                }
                foreach (var dialog in dialogs.Where(d => d.Context == top))
                {
                    screen.AppendLine($"dialog {Quote(dialog.Title)}: {Quote(dialog.Message)} buttons: {string.Join(" | ", dialog.Buttons.Keys)}");
                }
            }
            notes.ForEach(note => screen.AppendLine(note));
            notes.Clear();
            return screen.ToString().TrimEnd();
        }

        static string Describe(View view, string name)
        {
            var text = name + " " + view.GetType().Name;
            if (view is TextView textView)
            {
                text += " " + Quote(textView.Text);
            }
            if (view is Spinner spinner && spinner.Adapter != null)
            {
                text += " [" + string.Join(", ", spinner.Adapter.Items.Cast<object>().Select(item => Quote(item.ToString()))) + "] selected " + spinner.Selected;
            }
            if (view.Visibility != ViewStates.Visible)
            {
                text += " " + view.Visibility.ToString().ToLowerInvariant();
            }
            if (!view.Enabled)
            {
                text += " disabled";
            }
            if (view is CompoundButton compound && compound.Checked)
            {
                text += " checked";
            }
            return text;
        }

        static string Quote(string text) => "\"" + (text ?? "").Replace("\n", "\\n") + "\"";
        #endregion
    }
}
