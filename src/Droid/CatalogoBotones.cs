using Xamarin.Forms;
using Android.Views;
using Android.Widget;

namespace WelroLia.Droid
{
	/// <summary>
	/// One pager page: the drawable shown while the step is pending, plus a Spanish caption.
	/// </summary>
	public class PaginaBotones
	{
		public int imageId;
		public string caption;
		public int ImageID => imageId;
		public string Caption => caption;
	}

	/// <summary>
	/// Fixed catalog of the eight delivery steps, in the order the pager shows them.
	/// </summary>
	public class CatalogoBotones
	{
		private PaginaBotones[] PaginasBotones; // Almacena un catálogo

		/* Implementación del Constructor */
		public CatalogoBotones()
		{
			// Implementación del catálogo
			PaginasBotones = catalogoPredefinido;
		} // CatalogoBotones()

		/* Implementación del indizador */
		public PaginaBotones this[int i]
		{
			// Throws when i is outside 0 to 7.
			get { return PaginasBotones[i]; }
		} // this

		/* Cuántas páginas hay en el catálogo*/
		public int NumPaginas
		{
			get { return PaginasBotones.Length; }
		} // NumPaginas

		/*
		 * Páginas que contienen los datos para mostrar en el ImageView del ViewPager
		 */

		/* Almacena las 8 páginas en el catálogo */
		private static PaginaBotones[] catalogoPredefinido = 
			{
				new PaginaBotones ()
				{
					// Each array index is the step position, which the adapter also uses for
					// titles and activated images.
					imageId = Resource.Drawable.radio,
					caption = "En lugar de carga" },
				new PaginaBotones ()
				{
					imageId = Resource.Drawable.radio2,
					caption = "Inicio carga"},
				new PaginaBotones ()
				{
					imageId = Resource.Drawable.Radio3,
					caption = "Carga finalizada" },
				new PaginaBotones ()
				{
					imageId = Resource.Drawable.Radio4,
					caption = "Salida"},
				new PaginaBotones ()
				{
					imageId = Resource.Drawable.Radio5,
					caption = "En lugar de descarga"},
				new PaginaBotones ()
				{
					imageId = Resource.Drawable.Radio6,
					caption = "Inicio descarga"},
				new PaginaBotones ()
				{
					imageId = Resource.Drawable.Radio7,
					caption = "Descargado"},
				new PaginaBotones ()
				{
					imageId = Resource.Drawable.radio8,
					caption = "Enviar CMR"}
			};
	}
} // WelroLia.Droid
