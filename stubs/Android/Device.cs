// Stand-in for the phone itself: one UI thread (a looper with its own SynchronizationContext),
// the activity stack, the layouts and values of the app's Resources folder, dialogs and toasts,
// and the phone's other apps (camera, gallery, crop, barcode scanner, GPS). The tests and the
// console of stubs/Device drive it with the commands below.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Provider;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	public sealed class Device : IDisposable
	{
		public static Device Current { get; private set; }

		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		readonly Thread uiThread;
		readonly Assembly app;
		readonly List<Activity> stack = new List<Activity>();
		readonly List<Dialog> dialogs = new List<Dialog>();
		readonly List<string> log = new List<string>();
		Request pending;
		volatile bool busy;

		internal readonly ResourceTable Resources;
		internal readonly LocationManager LocationManager = new LocationManager();
		/// <summary>The gallery's images: image:N is Media[N - 1].</summary>
		internal readonly List<string> Media = new List<string>();

		/// <summary>Each line the phone shows besides the screen: toasts, dialogs, other apps.</summary>
		public event Action<string> Printed;
		public readonly ManualResetEventSlim Ended = new ManualResetEventSlim();

		/// <summary>A phone whose files live in folder; the app's private folder is folder/Documents.</summary>
		public Device(string folder, Assembly app)
		{
			Folder = Path.GetFullPath(folder);
			System.Environment.SetEnvironmentVariable("HOME", Folder);
			Directory.CreateDirectory(Personal);
			this.app = app;
			Resources = new ResourceTable(app);
			Current = this;
			uiThread = new Thread(Loop) { IsBackground = true, Name = "main" };
			uiThread.Start();
		}

		public string Folder { get; }
		public string Personal => Path.Combine(Folder, "Documents");
		public string[] Log { get { lock (log) return log.ToArray(); } }

		Activity Top => stack.LastOrDefault();

		void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new Looper(this));
			foreach (var action in queue.GetConsumingEnumerable())
			{
				busy = true;
				// A thrown exception is only logged as FATAL EXCEPTION, and the loop goes on to
				// the next action. On Android, an uncaught exception on the main thread ends the
				// app's process; here, WaitUntil turns that log line into a failure.
				try { action(); }
				catch (Exception e) { Print("FATAL EXCEPTION: " + e); }
				busy = queue.Count > 0;
			}
		}

		sealed class Looper : SynchronizationContext
		{
			readonly Device device;
			public Looper(Device device) { this.device = device; }
			public override void Post(SendOrPostCallback d, object state) => device.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state) => device.Invoke(() => { d(state); return 0; });
			public override SynchronizationContext CreateCopy() => this;
		}

		internal void Post(Action action)
		{
			try { queue.Add(action); }
			catch (InvalidOperationException) { } // this phone was switched off
		}

		internal void RunOnUiThread(Action action)
		{
			if (Thread.CurrentThread == uiThread) action();
			else Post(action);
		}

		public T Invoke<T>(Func<T> func)
		{
			if (Thread.CurrentThread == uiThread) return func();
			T result = default;
			ExceptionDispatchInfo error = null;
			using var done = new ManualResetEventSlim();
			Post(() =>
			{
				try { result = func(); }
				catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
				finally { done.Set(); }
			});
			done.Wait();
			error?.Throw();
			return result;
		}

		void Invoke(Action action) => Invoke(() => { action(); return 0; });

		internal void Print(string line)
		{
			lock (log) log.Add(line);
			Printed?.Invoke(line);
		}

		/// <summary>Starts the activity that the app marks MainLauncher, as the phone's launcher does.</summary>
		public void Launch() => Invoke(() => StartActivity(new Intent(null, app.GetTypes().Single(t =>
			t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)), null, -1));

		internal void StartActivity(Intent intent, Activity caller, int requestCode)
		{
			if (intent.Component != null)
			{
				var activity = (Activity)Activator.CreateInstance(intent.Component);
				activity.Intent = intent;
				activity.Caller = caller;
				activity.RequestCode = requestCode;
				stack.Add(activity);
				activity.PerformCreate();
				// The new activity is created and resumed inside this call, before the caller's
				// code after StartActivity runs, and the caller is neither paused nor stopped.
				// Android starts it later, after the current callback returns.
				activity.PerformResume();
				return;
			}
			string action = intent.Action == Intent.ActionChooser ? intent.Target?.Action : intent.Action;
			if (action == MediaStore.ActionImageCapture)
				Open(new Request("camera: waiting for photo PATH or cancel", caller, requestCode, intent));
			else if (action == Intent.ActionGetContent)
				Open(new Request("gallery: waiting for photo PATH or cancel", caller, requestCode, intent));
			else if (action == "com.android.camera.action.CROP")
			{
				// No crop screen is shown: the result comes back as Ok with the same data Uri on
				// the next turn of the loop.
				Print("crop: done");
				Post(() => Deliver(new Request(null, caller, requestCode, intent), Result.Ok, new Intent().SetData(intent.Data)));
			}
			else throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + intent.Action + " }");
		}

		void Open(Request request)
		{
			pending = request;
			Print(request.Description);
		}

		void Deliver(Request request, Result result, Intent data)
		{
			if (request == pending) pending = null;
			if (!stack.Contains(request.Caller)) return;
			request.Caller.PerformActivityResult(request.RequestCode, result, data);
			request.Caller.PerformResume();
		}

		internal void Finish(Activity activity)
		{
			// On the UI thread, the caller's OnActivityResult and OnResume run inside Finish,
			// before the finishing activity's own handler returns, whereas Android delivers them
			// later. No OnPause, OnStop or OnDestroy is called.
			if (Thread.CurrentThread != uiThread)
			{
				Post(() => Finish(activity));
				return;
			}
			if (!stack.Remove(activity)) return;
			dialogs.RemoveAll(d => d.Owner == activity);
			if (activity.FromShell)
				Print("result: " + activity.ResultCode + (activity.ResultData == null ? "" :
					string.Concat(activity.ResultData.Extras.Select(e => " " + e.Key + "=\"" + e.Value + "\""))));
			else if (activity.Caller != null && stack.Contains(activity.Caller))
			{
				if (activity.RequestCode >= 0)
					activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
				activity.Caller.PerformResume();
			}
			if (stack.Count == 0)
			{
				Print("the app has ended");
				Ended.Set();
			}
		}

		internal void ShowDialog(Dialog dialog) => RunOnUiThread(() =>
		{
			dialogs.Add(dialog);
			Print(dialog.Description);
		});

		internal void DismissDialog(Dialog dialog) => RunOnUiThread(() => dialogs.Remove(dialog));

		internal Task<ZXing.Result> OpenScanner(string topText, string bottomText)
		{
			var request = new Request("scanner: " + topText + " / " + bottomText + ": waiting for scan TEXT or cancel", null, 0, null);
			Open(request);
			return request.Scan.Task;
		}

		internal View Inflate(Context context, int layoutResID) =>
			Build(context, XDocument.Load(Path.Combine(Resources.Folder, "layout", Resources.Name("Layout", layoutResID) + ".axml")).Root);

		View Build(Context context, XElement element)
		{
			string tag = element.Name.LocalName;
			// Unknown tags throw InvalidOperationException, where Android's inflater throws an
			// InflateException; the lookup here ignores case.
			var type = typeof(View).Assembly.GetType(tag.Contains('.') ? tag : "Android.Widget." + tag, false, true)
				?? throw new InvalidOperationException("unknown view " + tag);
			var view = (View)Activator.CreateInstance(type, context);
			XNamespace android = "http://schemas.android.com/apk/res/android";
			string Attribute(string name) => (string)element.Attribute(android + name);
			// Only the id, text, src and visibility attributes are applied; sizes, margins, hints
			// and every other attribute of the layout are ignored here.
			if (Attribute("id") is string id) view.Id = Resources.Id("Id", id.Substring(id.IndexOf('/') + 1));
			if (Attribute("text") is string text && view is TextView textView) textView.Text = Resources.Text(text);
			if (Attribute("src") is string src && view is ImageView image) image.SetImageResource(Resources.Id("Drawable", src.Substring(src.IndexOf('/') + 1)));
			if (Attribute("visibility") is string visibility) view.Visibility = Enum.Parse<ViewStates>(visibility, true);
			if (view is ViewGroup group)
				foreach (var child in element.Elements()) group.AddView(Build(context, child));
			return view;
		}

		// The commands of the phone's screen and its other apps.

		View Find(string id) => Top?.Content?.Find(Resources.Id("Id", id)) ?? throw new InvalidOperationException("no view " + id + " on the screen");

		View Touch(string id)
		{
			var view = Find(id);
			if (dialogs.Count > 0) throw new InvalidOperationException("a dialog is open: " + dialogs.Last().Description);
			if (pending != null) throw new InvalidOperationException("another app is open: " + pending.Description);
			for (var v = view; v != null; v = v.Parent)
				if (v.Visibility != ViewStates.Visible) throw new InvalidOperationException(id + " is not visible");
			return view;
		}

		public void Tap(string id) => Invoke(() =>
		{
			var view = Touch(id);
			if (view is CheckBox box) box.Checked = !box.Checked;
			view.PerformClick();
		});

		public void Item(string id, int row) => Invoke(() => ((ListView)Touch(id)).RaiseItemClick(Within((AdapterView)Find(id), row)));

		public void Pick(string id, int item) => Invoke(() => ((Spinner)Touch(id)).SetSelection(Within((AdapterView)Find(id), item)));

		static int Within(AdapterView view, int position) =>
			position >= 0 && position < (view.Adapter?.Count ?? 0) ? position : throw new InvalidOperationException("no item " + position);

		public void Type(string id, string text) => Invoke(() => ((TextView)Touch(id)).Text = text);

		/// <summary>left moves the finger from right to left; on the ViewPager it shows the next page.</summary>
		public void Swipe(string id, bool left) => Invoke(() =>
		{
			var view = Touch(id);
			if (view is ViewPager pager)
			{
				pager.SetCurrentItem(pager.CurrentItem + (left ? 1 : -1), true);
				return;
			}
			// A swipe is just a down and an up event at x 300 and 100, with none of the move
			// events a real finger would give in between.
			view.TouchListener?.OnTouch(view, new MotionEvent(MotionEventActions.Down, left ? 300 : 100));
			view.TouchListener?.OnTouch(view, new MotionEvent(MotionEventActions.Up, left ? 100 : 300));
		});

		public void Back() => Invoke(() => Finish(Top ?? throw new InvalidOperationException("no activity")));

		public void Ok() => Invoke(() =>
			(dialogs.LastOrDefault(d => d is AlertDialog && !(d is ProgressDialog)) as AlertDialog ?? throw new InvalidOperationException("no alert is open")).PressPositive());

		public void Date(DateTime date) => Invoke(() =>
			(dialogs.OfType<DatePickerDialog>().LastOrDefault() ?? throw new InvalidOperationException("no date picker is open")).Set(date));

		public void Time(int hourOfDay, int minute) => Invoke(() =>
			(dialogs.OfType<TimePickerDialog>().LastOrDefault() ?? throw new InvalidOperationException("no time picker is open")).Set(hourOfDay, minute));

		/// <summary>The camera saves the photo where the app asked; the gallery hands on its Uri.</summary>
		public void Photo(string path) => Invoke(() =>
		{
			var request = pending ?? throw new InvalidOperationException("neither the camera nor the gallery is open");
			if (request.Intent == null) throw new InvalidOperationException("the scanner takes scan TEXT");
			if (request.Intent.Action == MediaStore.ActionImageCapture)
			{
				// The camera writes the photo to the ExtraOutput Uri and returns no data Intent.
				File.Copy(path, ((Net.Uri)request.Intent.Extras[MediaStore.ExtraOutput]).FilePath, true);
				Deliver(request, Result.Ok, null);
				return;
			}
			Media.Add(Path.GetFullPath(path));
			// The gallery answers with a document Uri for image:N, which ContentResolver.Query
			// turns back into Media[N - 1].
			Deliver(request, Result.Ok, new Intent().SetData(new Net.Uri(Net.Uri.Documents + Uri.EscapeDataString("image:" + Media.Count))));
		});

		public void Scan(string text) => Invoke(() =>
		{
			var request = pending?.Intent == null ? pending : null;
			pending = null;
			(request ?? throw new InvalidOperationException("the scanner is not open")).Scan.SetResult(new ZXing.Result(text, null, null, ZXing.BarcodeFormat.CODE_128));
		});

		public void Cancel() => Invoke(() =>
		{
			var request = pending ?? throw new InvalidOperationException("no other app is open");
			if (request.Intent == null)
			{
				pending = null;
				request.Scan.SetResult(null);
			}
			else Deliver(request, Result.Canceled, null);
		});

		public void Gps(double latitude, double longitude) => Invoke(() =>
		{
			foreach (var listener in LocationManager.Listeners) listener.OnLocationChanged(new Location(latitude, longitude));
		});

		/// <summary>Starts an activity of the app by its class name, as Android's am start.</summary>
		public void Start(string activity) => Invoke(() =>
		{
			var type = app.GetTypes().FirstOrDefault(t => t.Name == activity && typeof(Activity).IsAssignableFrom(t))
				?? throw new InvalidOperationException("no activity " + activity);
			StartActivity(new Intent(null, type), null, -1);
			stack.Last().FromShell = true;
		});

		/// <summary>The top activity's screen: a line per view with an id, then the open dialog.</summary>
		public string Screen() => Invoke(() =>
		{
			var screen = new StringBuilder("== " + Top?.GetType().Name + " ==\n");
			foreach (var view in Top?.Content?.Tree() ?? Enumerable.Empty<View>())
				if (view.Id != 0) screen.Append(Line(view)).Append('\n');
			foreach (var dialog in dialogs) screen.Append("dialog: ").Append(dialog.Description).Append('\n');
			if (pending != null) screen.Append(pending.Description).Append('\n');
			return screen.ToString();
		});

		/// <summary>The screen's line for one view, by its id.</summary>
		public string Describe(string id) => Invoke(() => Line(Find(id)));

		string Line(View view) => Resources.Name("Id", view.Id) + " " + view.GetType().Name + (view.Describe() is var what && what != "" ? " " + what : "")
			+ (view.Visibility == ViewStates.Visible ? "" : " (" + view.Visibility.ToString().ToLowerInvariant() + ")");

		/// <summary>Waits for a condition read on the UI thread; a crash of the app ends the wait.</summary>
		public void WaitUntil(Func<bool> condition, int seconds = 120)
		{
			var limit = DateTime.UtcNow.AddSeconds(seconds);
			while (!Invoke(condition))
			{
				var crash = Log.FirstOrDefault(l => l.StartsWith("FATAL"));
				if (crash != null) throw new InvalidOperationException(crash);
				if (DateTime.UtcNow > limit) throw new TimeoutException("waited " + seconds + " s; the screen:\n" + Screen());
				Thread.Sleep(50);
			}
		}

		/// <summary>Waits until the UI thread has had nothing to do for a moment.</summary>
		public void Settle()
		{
			for (int quiet = 0; quiet < 10; Thread.Sleep(50))
				quiet = busy || queue.Count > 0 ? 0 : quiet + 1;
		}

		public void Dispose() => queue.CompleteAdding();

		sealed class Request
		{
			public Request(string description, Activity caller, int requestCode, Intent intent)
			{
				Description = description;
				Caller = caller;
				RequestCode = requestCode;
				Intent = intent;
			}

			public readonly string Description;
			public readonly Activity Caller;
			public readonly int RequestCode;
			public readonly Intent Intent;
			public readonly TaskCompletionSource<ZXing.Result> Scan = new TaskCompletionSource<ZXing.Result>();
		}
	}

	/// <summary>The app's Resource class and its Resources folder (values and layouts).</summary>
	sealed class ResourceTable
	{
		readonly Type resource;
		readonly Dictionary<string, string> strings = new Dictionary<string, string>();
		readonly Dictionary<string, List<string>> arrays = new Dictionary<string, List<string>>();

		public ResourceTable(Assembly app)
		{
			resource = app.GetTypes().Single(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
			Folder = Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
			foreach (var file in Directory.GetFiles(Path.Combine(Folder, "values"), "*.xml"))
				foreach (var element in XDocument.Load(file).Root.Elements())
				{
					string name = (string)element.Attribute("name");
					if (element.Name == "string") strings[name] = element.Value;
					if (element.Name == "string-array") arrays[name] = element.Elements("item").Select(i => i.Value).ToList();
				}
		}

		public string Folder { get; }

		public int Id(string kind, string name) => (int)(resource.GetNestedType(kind)?.GetField(name)
			?? throw new InvalidOperationException("no resource " + kind + "." + name)).GetValue(null);

		public string Name(string kind, int id) => resource.GetNestedType(kind)?.GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name
			?? throw new InvalidOperationException("no resource " + kind + " " + id);

		public string GetString(int id) => strings[Name("String", id)];

		public List<string> GetStringArray(int id) => arrays[Name("Array", id)];

		public string Text(string value) => value.StartsWith("@string/") ? strings[value.Substring(8)] : value;
	}
}
