// Stand-in for Android.Views of Mono.Android: the view tree that the device inflates from the
// app's layouts, with only what the app calls.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum MotionEventActions { Down = 0, Up = 1, Move = 2 }

	public enum WindowFeatures { NoTitle = 1 }

	[Flags]
	public enum WindowManagerFlags { KeepScreenOn = 128 }

	public class View : Java.Lang.Object
	{
		internal readonly Context Context;
		internal int Id;
		internal ViewGroup Parent;
		internal IOnTouchListener TouchListener;

		public View(Context context)
		{
			Context = context;
		}

		public event EventHandler Click;

		public ViewStates Visibility { get; set; }

		public void SetOnTouchListener(IOnTouchListener l) => TouchListener = l;

		internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

		internal virtual View Find(int id) => Id == id ? this : null;

		internal virtual IEnumerable<View> Tree() { yield return this; }

		/// <summary>What the screen shows of this view, after its id and type.</summary>
		internal virtual string Describe() => "";

		public interface IOnTouchListener
		{
			bool OnTouch(View v, MotionEvent e);
		}
	}

	public class ViewGroup : View
	{
		internal readonly List<View> Children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		public void AddView(View child)
		{
			// A child that already has a parent is moved here without complaint; Android throws
			// IllegalStateException instead.
			child.Parent = this;
			Children.Add(child);
		}

		public void RemoveView(View view)
		{
			if (Children.Remove(view)) view.Parent = null;
		}

		internal override View Find(int id)
		{
			if (Id == id) return this;
			foreach (var child in Children)
			{
				var found = child.Find(id);
				if (found != null) return found;
			}
			return null;
		}

		internal override IEnumerable<View> Tree()
		{
			yield return this;
			foreach (var child in Children)
				foreach (var view in child.Tree())
					yield return view;
		}
	}

	public class MotionEvent : Java.Lang.Object
	{
		readonly float x;

		internal MotionEvent(MotionEventActions action, float x)
		{
			Action = action;
			this.x = x;
		}

		public MotionEventActions Action { get; }
		public float GetX() => x;
	}

	public class Window : Java.Lang.Object
	{
		/// <summary>
		/// Both flag calls do nothing in this stub, so KeepScreenOn has no effect, unlike Android,
		/// which applies the flags to the window.
		/// </summary>
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { }
		public void AddFlags(WindowManagerFlags flags) { }
	}
}
