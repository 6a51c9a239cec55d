// Stand-in for Android.App of Mono.Android: activities, dialogs and toasts on the device of
// Android.StandIn.Device.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public bool MainLauncher { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	public enum Result { Canceled = 0, Ok = -1 }

	public class Application : Context
	{
		internal static readonly Application Instance = new Application();
	}

	public class Activity : Context
	{
		internal View Content;
		internal Activity Caller;
		internal int RequestCode = -1;
		internal bool FromShell;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;

		public Intent Intent { get; set; }
		public Window Window { get; } = new Window();
		public Application Application => Application.Instance;

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		internal void PerformCreate() => OnCreate(null);
		internal void PerformResume() => OnResume();
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

		/// <summary>
		/// Ignores the feature and returns true. On Android, this call must come before
		/// SetContentView and, with NoTitle, removes the title bar.
		/// </summary>
		public bool RequestWindowFeature(WindowFeatures featureId) => true;

		public void SetContentView(int layoutResID) => Content = Device.Current.Inflate(this, layoutResID);

		public T FindViewById<T>(int id) where T : View => (T)Content?.Find(id);

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		public void Finish() => Device.Current.Finish(this);

		public void RunOnUiThread(Action action) => Device.Current.RunOnUiThread(action);

		public void StartActivityForResult(Intent intent, int requestCode) => Device.Current.StartActivity(intent, this, requestCode);
	}

	public class Dialog : Java.Lang.Object
	{
		internal readonly Context Owner;

		public Dialog(Context context)
		{
			Owner = context;
		}

		internal virtual string Description => GetType().Name;

		public void Show() => Device.Current.ShowDialog(this);
		public void Dismiss() => Device.Current.DismissDialog(this);
		/// <summary>
		/// Both setters ignore their flag here, whereas on Android they decide whether a touch
		/// outside or the back key cancels the dialog.
		/// </summary>
		public void SetCanceledOnTouchOutside(bool cancel) { }
		public void SetCancelable(bool flag) { }
	}

	public class AlertDialog : Dialog
	{
		internal string Title;
		internal string Message;
		internal EventHandler<DialogClickEventArgs> Positive;

		protected AlertDialog(Context context) : base(context) { }

		internal override string Description => "alert " + Title + ": " + Message;

		internal void PressPositive()
		{
			Dismiss();
			Positive?.Invoke(this, new DialogClickEventArgs());
		}

		public class Builder
		{
			readonly AlertDialog dialog;

			public Builder(Context context)
			{
				dialog = new AlertDialog(context);
			}

			public Builder SetTitle(string title) { dialog.Title = title; return this; }
			public Builder SetMessage(string message) { dialog.Message = message; return this; }

			/// <summary>
			/// The button text is dropped here; Android shows it on the button.
			/// </summary>
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.Positive = handler;
				return this;
			}

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }

		public bool Indeterminate { get; set; }
		public void SetMessage(string message) => Message = message;

		internal override string Description => "progress " + Message;
	}

	public class DatePickerDialog : Dialog
	{
		readonly EventHandler<DateSetEventArgs> callBack;

		/// <summary>
		/// The starting date is ignored here; Android's picker opens on it.
		/// </summary>
		public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
		{
			this.callBack = callBack;
		}

		public Widget.DatePicker DatePicker { get; } = new Widget.DatePicker();

		internal override string Description => "date picker (date YYYY-MM-DD)";

		internal void Set(DateTime date)
		{
			Dismiss();
			callBack(this, new DateSetEventArgs(date));
		}

		public class DateSetEventArgs : EventArgs
		{
			public DateSetEventArgs(DateTime date) { Date = date; }
			public DateTime Date { get; }
		}
	}

	public class TimePickerDialog : Dialog
	{
		readonly EventHandler<TimeSetEventArgs> callBack;

		public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			this.callBack = callBack;
		}

		internal override string Description => "time picker (time HH:MM)";

		internal void Set(int hourOfDay, int minute)
		{
			Dismiss();
			callBack(this, new TimeSetEventArgs(hourOfDay, minute));
		}

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}
}
