using Android.Graphics;

namespace WelroLia.Droid
{
    public static class BitmapHelpers
    {
        /// <summary>
        /// Decodes an image file scaled down by a whole-number factor so that it comes near the
        /// requested size.
        /// </summary>
        public static Bitmap LoadAndResizeBitmap(this string fileName, int width, int height)
        {
            // First we get the the dimensions of the file on disk
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            // With InJustDecodeBounds set, only the dimensions are read and no pixels are
            // allocated.
            BitmapFactory.DecodeFile(fileName, options);

            // Next we calculate the ratio that we need to resize the image by
            // in order to fit the requested dimensions.
            var outHeight = options.OutHeight;
            var outWidth = options.OutWidth;
            int inSampleSize = 1;

            if (outHeight > height || outWidth > width)
            {
                // The factor comes from the shorter side; e.g. 2000x1000 asked as 500x500 gives
                // 1000/500 = 2, decoding 1000x500.
                inSampleSize = outWidth > outHeight
                                   ? outHeight / height
                                   : outWidth / width;
            }

            options.InSampleSize = inSampleSize;

            // It must be cleared before the second decode, or no bitmap would be returned.
            options.InJustDecodeBounds = false;

            Bitmap resizedBitmap = BitmapFactory.DecodeFile(fileName, options);

            return resizedBitmap;
        }
    }
}
