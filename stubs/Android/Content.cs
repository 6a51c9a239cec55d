// Stand-in for Android.Content, Android.Content.PM, Android.Content.Res and Android.Database of
// Mono.Android: only what the app calls.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Database;
using Android.StandIn;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public PackageManager PackageManager { get; } = new PackageManager();
		public ContentResolver ContentResolver { get; } = new ContentResolver();

		public string GetString(int resId) => Device.Current.Resources.GetString(resId);

		public void StartActivity(Intent intent) => Device.Current.StartActivity(intent, this as App.Activity, -1);

		// No receiver is registered on the device.
		public void SendBroadcast(Intent intent) { }

		/// <summary>
		/// Any name other than location gives null here, whereas Android returns the matching
		/// system service.
		/// </summary>
		public Java.Lang.Object GetSystemService(string name) => name == "location" ? Device.Current.LocationManager : null;
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		internal const string ActionChooser = "android.intent.action.CHOOSER";

		internal readonly Type Component;
		internal string Action;
		internal Intent Target;
		internal readonly SortedDictionary<string, object> Extras = new SortedDictionary<string, object>();

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(Context packageContext, Type type) { Component = type; }

		public Net.Uri Data { get; private set; }

		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtra(string name, int value) => Put(name, value);
		public Intent PutExtra(string name, bool value) => Put(name, value);
		public Intent PutExtra(string name, Net.Uri value) => Put(name, value);

		Intent Put(string name, object value)
		{
			Extras[name] = value;
			return this;
		}

		public string GetStringExtra(string name) => Extras.TryGetValue(name, out var value) ? value as string : null;

		/// <summary>
		/// The MIME type is ignored here. On Android, SetType records it and clears any data Uri,
		/// and SetDataAndType keeps both.
		/// </summary>
		public Intent SetType(string type) => this;
		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Net.Uri data) { Data = data; return this; }
		public Intent SetDataAndType(Net.Uri data, string type) { Data = data; return this; }

		public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser) { Target = target };
	}

	public class DialogClickEventArgs : EventArgs
	{
	}

	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException(string message) : base(message) { }
	}

	/// <summary>Answers the gallery's document Uri and the media store's images table.</summary>
	public class ContentResolver : Java.Lang.Object
	{
		public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			var media = Device.Current.Media;
			if (uri.ToString().StartsWith(Net.Uri.Documents))
				return new Cursor(new[] { "document_id" }, System.Uri.UnescapeDataString(uri.ToString().Substring(Net.Uri.Documents.Length)));
			if (uri.ToString() == Provider.MediaStore.Images.Media.ExternalContentUri.ToString() && selection == Provider.MediaStore.Images.ImageColumns.Id + "=?"
				&& int.TryParse(selectionArgs[0], out int id) && id >= 1 && id <= media.Count)
				return new Cursor(new[] { Provider.MediaStore.Images.ImageColumns.Id, Provider.MediaStore.Images.Media.InterfaceConsts.Data }, selectionArgs[0], media[id - 1]);
			return null;
		}

		class Cursor : ICursor
		{
			readonly string[] columns;
			readonly string[] row;

			public Cursor(string[] columns, params string[] row)
			{
				this.columns = columns;
				this.row = row;
			}

			/// <summary>
			/// Always true here, although Android's MoveToFirst gives false on an empty cursor;
			/// each cursor of this stub has exactly one row.
			/// </summary>
			public bool MoveToFirst() => true;
			public string GetString(int columnIndex) => row[columnIndex];

			public int GetColumnIndexOrThrow(string columnName)
			{
				int index = Array.IndexOf(columns, columnName);
				if (index < 0) throw new ArgumentException("column '" + columnName + "' does not exist");
				return index;
			}

			public void Dispose() { }
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Portrait = 1 }

	public enum PackageInfoFlags { MatchDefaultOnly = 65536 }

	public class ResolveInfo : Java.Lang.Object
	{
	}

	public class PackageManager : Java.Lang.Object
	{
		/// <summary>The phone has a camera app and no other.</summary>
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
		{
			var found = new List<ResolveInfo>();
			if (intent.Action == Provider.MediaStore.ActionImageCapture) found.Add(new ResolveInfo());
			return found;
		}
	}
}

namespace Android.Content.Res
{
	// Stand-in: the app imports this namespace and uses none of its types.
	class Vacio { }
}

namespace Android.Database
{
	public interface ICursor : System.IDisposable
	{
		bool MoveToFirst();
		string GetString(int columnIndex);
		int GetColumnIndexOrThrow(string columnName);
	}
}
