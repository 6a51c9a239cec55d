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
			// Implementación del catalog catalog
			PaginasBotones = treeBuiltInCatalog;
		} // CatalogoBotones()

		/* Implementación del indizador */
		public PaginaBotones this[int i]
		{
			// Throws when i is outside 0 to 7.
			get { return PaginasBotones[i]; }
		} // this

		/* Cada árbol sabe cuántos trees hay en el catálogo*/
		public int NumTrees
		{
			get { return PaginasBotones.Length; }
		} // NumTrees

		/*
		 * Árboles que contiene datos para mostrar en ViewPager el ImageView
		 */

		/* Almacena  los 8 árboles en el catálogo de árboles */
		private static PaginaBotones[] treeBuiltInCatalog = 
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
