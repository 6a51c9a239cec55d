// Stand-in for ZXing.Net.Mobile (MobileBarcodeScanner, PermissionsHandler): the scanner waits for
// the device's `scan TEXT` or `cancel`. ZXing.Result itself comes from the real ZXing.Net.
using System.Threading.Tasks;
using Android.StandIn;

namespace ZXing.Mobile
{
	public class MobileBarcodeScanner
	{
		public static void Initialize(global::Android.App.Application app) { }

		public bool UseCustomOverlay { get; set; }
		public string TopText { get; set; }
		public string BottomText { get; set; }

		public Task<ZXing.Result> Scan() => Device.Current.OpenScanner(TopText, BottomText);
	}
}

namespace ZXing.Net.Mobile.Android
{
	/// <summary>Every permission is granted on the device.</summary>
	public static class PermissionsHandler
	{
		public static bool NeedsPermissionRequest(global::Android.Content.Context context) => false;

		public static Task<bool> RequestPermissionsAsync(global::Android.App.Activity activity) => Task.FromResult(true);
	}
}
