// Stand-in for the rest of Mono.Android that the app calls (Android.Graphics, Android.Locations,
// Android.Net, Android.OS, Android.Provider, Android.Runtime, Android.Resource) and for
// Xamarin.Android.Support.v4, with the namespaces that the app imports but does not use.
using System;
using System.Collections.Generic;
using Android.StandIn;
using SkiaSharp;

namespace Android
{
	/// <summary>The framework's own resources that the app names.</summary>
	public static class Resource
	{
		public static class Layout
		{
			public const int SimpleListItem1 = 17367043;
			public const int SimpleSpinnerItem = 17367048;
			public const int SimpleSpinnerDropDownItem = 17367049;
		}
	}
}

namespace Android.Graphics
{
	public class Bitmap : Java.Lang.Object
	{
		internal readonly SKBitmap Pixels;

		internal Bitmap(SKBitmap pixels)
		{
			Pixels = pixels;
		}

		public int Width => Pixels.Width;
		public int Height => Pixels.Height;
	}

	/// <summary>Decodes image files with SkiaSharp, as Android's BitmapFactory does.</summary>
	public class BitmapFactory : Java.Lang.Object
	{
		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			using var codec = System.IO.File.Exists(pathName) ? SKCodec.Create(pathName) : null;
			opts.OutWidth = codec?.Info.Width ?? -1;
			opts.OutHeight = codec?.Info.Height ?? -1;
			if (codec == null || opts.InJustDecodeBounds) return null;
			using var full = SKBitmap.Decode(codec);
			if (full == null) return null;
			// Each side is divided by the exact sample size, so 3 gives a third; Android rounds
			// the sample size down to a power of 2 and would halve instead.
			int sample = Math.Max(1, opts.InSampleSize);
			var scaled = full.Resize(new SKImageInfo(Math.Max(1, full.Width / sample), Math.Max(1, full.Height / sample)), SKSamplingOptions.Default);
			opts.OutWidth = scaled.Width;
			opts.OutHeight = scaled.Height;
			return new Bitmap(scaled);
		}

		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutHeight { get; internal set; }
			public int OutWidth { get; internal set; }
		}
	}
}

namespace Android.Locations
{
	public enum Accuracy { Coarse = 2 }

	public enum Power { High = 3 }

	public enum Availability { Available = 2 }

	public interface ILocationListener
	{
		void OnLocationChanged(Location location);
	}

	public class Location : Java.Lang.Object
	{
		internal Location(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}

	public class Criteria : Java.Lang.Object
	{
		public Accuracy Accuracy { get; set; }
		public Power PowerRequirement { get; set; }
	}

	/// <summary>GPS is enabled; every registered listener gets the fixes that the device is given.</summary>
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";

		internal readonly List<ILocationListener> Listeners = new List<ILocationListener>();

		/// <summary>
		/// Only gps is ever enabled in this stub, unlike Android, where the answer follows the
		/// device's location settings.
		/// </summary>
		public bool IsProviderEnabled(string provider) => provider == GpsProvider;

		/// <summary>
		/// The provider, time and distance are ignored, and a listener registered twice is added
		/// twice; Android replaces the earlier request of the same listener.
		/// </summary>
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener) => Listeners.Add(listener);
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		internal const string Documents = "content://com.android.providers.media.documents/document/";
		readonly string texto;

		internal Uri(string texto)
		{
			this.texto = texto;
		}

		public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path);

		/// <summary>The file that a file: Uri names.</summary>
		internal string FilePath => texto.StartsWith("file://") ? texto.Substring(7) : null;

		public override string ToString() => texto;
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
	}

	/// <summary>The phone's shared storage is a folder in the device's folder.</summary>
	public static class Environment
	{
		public static string DirectoryPictures => "Pictures";

		public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
			new Java.IO.File(System.IO.Path.Combine(Device.Current.Folder, "storage", type));
	}
}

namespace Android.Provider
{
	public class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";

		public class Images
		{
			public class Media
			{
				public static Net.Uri ExternalContentUri => new Net.Uri("content://media/external/images/media");

				public class InterfaceConsts
				{
					public const string Data = "_data";
				}
			}

			public class ImageColumns
			{
				public const string Id = "_id";
			}
		}
	}
}

namespace Android.Runtime
{
	public class JavaList<T> : List<T>
	{
	}

	public static class Extensions
	{
		public static TResult JavaCast<TResult>(this Java.Lang.Object instance) where TResult : class => (TResult)(object)instance;
	}
}

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }
		public abstract Java.Lang.Object InstantiateItem(global::Android.Views.View container, int position);
		public abstract void DestroyItem(global::Android.Views.View container, int position, Java.Lang.Object @object);
		public abstract bool IsViewFromObject(global::Android.Views.View view, Java.Lang.Object @object);
		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
	}

	/// <summary>Shows one page at a time; only the shown page is instantiated.</summary>
	public class ViewPager : global::Android.Views.ViewGroup
	{
		PagerAdapter adapter;
		Java.Lang.Object page;

		public ViewPager(global::Android.Content.Context context) : base(context) { }

		public int CurrentItem { get; private set; }

		public PagerAdapter Adapter
		{
			get => adapter;
			set
			{
				if (page != null) adapter.DestroyItem(this, CurrentItem, page);
				page = null;
				adapter = value;
				CurrentItem = 0;
				// A null adapter throws here on Count, while Android's ViewPager accepts null and
				// shows no page.
				if (adapter.Count > 0) page = adapter.InstantiateItem(this, 0);
			}
		}

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			// smoothScroll is ignored, and an empty adapter clamps the item to 0 and still
			// instantiates page 0, where Android's ViewPager returns without doing anything.
			item = Math.Max(0, Math.Min(item, adapter.Count - 1));
			if (item == CurrentItem && page != null) return;
			if (page != null) adapter.DestroyItem(this, CurrentItem, page);
			CurrentItem = item;
			page = adapter.InstantiateItem(this, item);
		}

		internal override string Describe() =>
			"page " + CurrentItem + " \"" + adapter?.GetPageTitleFormatted(CurrentItem) + "\" " + (page as global::Android.Views.View)?.Describe();
	}
}

namespace Android.Support.V4.Content
{
	public class FileProvider : Java.Lang.Object
	{
	}
}

namespace Android.Support.V4.App
{
	// Stand-in: the app imports this namespace and uses none of its types.
	class Vacio { }
}

namespace Android.Support.V4.Widget
{
	// Stand-in: the app imports this namespace and uses none of its types.
	class Vacio { }
}

namespace Android.Annotation { class Vacio { } }
namespace Android.Media { class Vacio { } }
namespace Android.Telephony { class Vacio { } }
namespace Android.Speech.Tts { class Vacio { } }
