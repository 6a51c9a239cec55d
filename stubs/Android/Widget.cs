// Stand-in for Android.Widget of Mono.Android: the widgets of the app's layouts, with only what the
// app calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;
using Android.Views;

namespace Android.Widget
{
	public class TextView : View
	{
		public TextView(Context context) : base(context) { }

		public string Text { get; set; } = "";

		internal override string Describe() => "\"" + Text + "\"";
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
	}

	public class CheckBox : Button
	{
		public CheckBox(Context context) : base(context) { }

		public bool Checked { get; set; }

		internal override string Describe() => (Checked ? "[x] " : "[ ] ") + base.Describe();
	}

	public class ImageView : View
	{
		internal int ImageResource;

		public ImageView(Context context) : base(context) { }

		public void SetImageResource(int resId) => ImageResource = resId;

		internal override string Describe() => ImageResource == 0 ? "" : "image " + Device.Current.Resources.Name("Drawable", ImageResource);
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }

		public int Max { get; set; }
		public int Progress { get; set; }

		internal override string Describe() => Progress + "/" + Max;
	}

	public class DatePicker
	{
		public long MinDate { get; set; }
	}

	public class AdapterView : ViewGroup
	{
		public AdapterView(Context context) : base(context) { }

		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public event EventHandler<ItemClickEventArgs> ItemClick;

		public virtual ArrayAdapter Adapter { get; set; }

		/// <summary>
		/// This stub gives a new Java string of the item's text rather than the item itself, which
		/// Android's adapter returns.
		/// </summary>
		public Java.Lang.Object GetItemAtPosition(int position) => new Java.Lang.String(Adapter.Items[position].ToString());

		internal void RaiseItemSelected(int position) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
		internal void RaiseItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));

		internal IEnumerable<string> Rows => Adapter == null ? Enumerable.Empty<string>() : Adapter.Items.Cast<object>().Select(o => o.ToString());

		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs(int position) { Position = position; }
			public int Position { get; }
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(int position) { Position = position; }
			public int Position { get; }
		}
	}

	public class Spinner : AdapterView
	{
		int selected = -1;
		int reported = -1;

		public Spinner(Context context) : base(context) { }

		/// <summary>A new adapter selects its first item and forgets the last one reported.</summary>
		public override ArrayAdapter Adapter
		{
			get => base.Adapter;
			set
			{
				base.Adapter = value;
				reported = -1;
				selected = value.Count > 0 ? 0 : -1;
				Report();
			}
		}

		public void SetSelection(int position)
		{
			selected = position;
			Report();
		}

		/// <summary>ItemSelected comes later on the UI thread, once, when the selection changed.</summary>
		void Report() => Device.Current.Post(() =>
		{
			if (selected < 0 || selected == reported) return;
			reported = selected;
			RaiseItemSelected(selected);
		});

		internal override string Describe() => "[" + string.Join(" | ", Rows.Select((row, i) => (i == selected ? "*" : "") + row)) + "]";
	}

	public class ListView : AdapterView
	{
		public ListView(Context context) : base(context) { }

		internal override string Describe() => "[" + string.Join(" | ", Rows) + "]";
	}

	public class ArrayAdapter : Java.Lang.Object
	{
		internal readonly IList Items;

		internal ArrayAdapter(IList items)
		{
			Items = items;
		}

		public int Count => Items.Count;

		/// <summary>
		/// The drop-down layout is ignored; on Android it only changes how the open list's rows
		/// look.
		/// </summary>
		public void SetDropDownViewResource(int resource) { }

		public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) =>
			new ArrayAdapter(Device.Current.Resources.GetStringArray(textArrayResId));
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Context context, int textViewResourceId) : base(new List<T>()) { }

		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base((IList)objects) { }

		public void Add(T @object) => Items.Add(@object);
	}

	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast : Java.Lang.Object
	{
		readonly string text;

		Toast(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// The duration is ignored and Show prints the text at once, where Android shows it on
		/// screen for a short or long time.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		public void Show() => Device.Current.Print("toast: " + text);
	}
}
