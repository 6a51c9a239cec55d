namespace WelroLia.Droid
{
	/// <summary>
	/// State shared by the activities while a photo is being taken: the photo's file, the folder
	/// of the photos and the last decoded bitmap.
	/// </summary>
	public static class App
	{
		public static Java.IO.File _file;
		public static Java.IO.File _dir;
		public static Android.Graphics.Bitmap bitmap;
	}
}
