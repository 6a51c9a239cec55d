/*
 * Supplies a ViewPager with one image page per entry of a CatalogoBotones, and a title for each
 * page in the chosen language. Count comes from the catalog's page count. InstantiateItem builds
 * an ImageView from the catalog's image for that position, swaps in an "activate" drawable when
 * the status string has a "1" for that page, then adds the view to the pager. DestroyItem removes
 * that same view, and IsViewFromObject matches pages by reference. The status string is rewritten
 * on every InstantiateItem call.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;

namespace WelroLia.Droid
{
	/// <summary>
	/// The view returned by InstantiateItem is also the key object the pager hands back to
	/// DestroyItem and IsViewFromObject, so page identity rests on that one reference.
	/// </summary>
	class AdaptadorCatalogoBotones : PagerAdapter
	{
		Context context; // Almacena una referencia al ambiente de la aplicación
		public CatalogoBotones catalogoBotones; // Contiene los datos del catálogo

		/* 14/03/2018
		 * Se añade unas variables para las pagnigas en distintos idiomas
		 * */
		private string Idioma;
		/// <summary>
		/// Each character flags one page, and "1" marks it as activated. InstantiateItem pads and
		/// cuts this field in place, so after the first page is built it holds exactly 9
		/// characters.
		/// </summary>
		private string EstadosExpediente;
		/// <summary>
		/// The references are only stored. The catalog's page count fixes Count, and Idioma must be
		/// one of the upper-case codes tested in GetPageTitleFormatted for titles to show.
		/// </summary>
		public AdaptadorCatalogoBotones(Context context, CatalogoBotones catalogoBotones, string Idioma, string EstadosExpediente) 
		{
			this.context = context;
			this.catalogoBotones = catalogoBotones;
			this.Idioma = Idioma;
			this.EstadosExpediente = EstadosExpediente;
		}

		/* Count() proporciona información sobre el catálogo */
		public override Int32 Count
		{
			get
			{
				// The pager asks for positions 0 to NumPaginas - 1, and both InstantiateItem and
				// the title lookup index by these positions.
				return catalogoBotones.NumPaginas;
			} // get
		} // Count

		// Creación de las Paginas
		public override Java.Lang.Object InstantiateItem(Android.Views.View container, int position)
		{
			// A new ImageView is built for each call and is never reused, so a page destroyed and
			// recreated gets a fresh view.
			ImageView view = new ImageView(context);

			// Cargar datos desde el Catálogo
			view.SetImageResource(catalogoBotones[position].imageId);
			// Fin Cargar datos desde el Catálogo

			/* cargar imagenes activados si el estado del expedientees es activo */
			EstadosExpediente = EstadosExpediente + "0000000000";
			// Appending ten zeros first means the string has at least 10 characters, so this
			// Substring and the single-character reads below cannot run past the end. A short
			// value such as "101" becomes "101000000". A null field concatenates as empty and
			// becomes "000000000", so no page is activated.
			EstadosExpediente = EstadosExpediente.Substring(0, 9);

			// Pages 0 to 6 each read the status character at their own index. A match replaces the
			// catalog image set just above, and any other character keeps the catalog image.
			if ((position == 0) && (EstadosExpediente.Substring(position, 1) == "1"))
			{
				view.SetImageResource(Resource.Drawable.radio_activate);
			}
			if ((position == 1) && (EstadosExpediente.Substring(position, 1) == "1"))
			{
				view.SetImageResource(Resource.Drawable.radio2_activate);
			}
			if ((position == 2) && (EstadosExpediente.Substring(position, 1) == "1"))
			{
				view.SetImageResource(Resource.Drawable.Radio3_activate);
			}
			if ((position == 3) && (EstadosExpediente.Substring(position, 1) == "1"))
			{
				view.SetImageResource(Resource.Drawable.Radio4_activate);
			}
			if ((position == 4) && (EstadosExpediente.Substring(position, 1) == "1"))
			{
				view.SetImageResource(Resource.Drawable.Radio5_activate);
			}
			if ((position == 5) && (EstadosExpediente.Substring(position, 1) == "1"))
			{
				view.SetImageResource(Resource.Drawable.Radio6_activate);
			}
			if ((position == 6) && (EstadosExpediente.Substring(position, 1) == "1"))
			{
				view.SetImageResource(Resource.Drawable.Radio7_activate);
			}
			// Unlike the pages before it, page 7 reads the character at index 8, not index 7.
			if ((position == 7) && (EstadosExpediente.Substring(8, 1) == "1"))
			{
				view.SetImageResource(Resource.Drawable.radio8_activate);
			}

			// The container arrives as a plain View, so it is cast to ViewPager to reach AddView.
			// The view must be added before it is returned, or the pager would hold a key with
			// nothing on screen.
			ViewPager viewPager = container.JavaCast<ViewPager>();
			viewPager.AddView(view);
			return view;
		} // InstantiateItem

		// Eliminación de las Paginas
		public override void DestroyItem(Android.Views.View container, int position, Java.Lang.Object view)
		{
			// The object passed in is the ImageView returned by InstantiateItem for this position,
			// so removing it undoes the AddView there.
			ViewPager viewPager = container.JavaCast<ViewPager>();
			viewPager.RemoveView(view as View);
		} // DestroyItem

		// Comprobación de las Imagenes
		public override Boolean IsViewFromObject(Android.Views.View view, Java.Lang.Object obj)
		{
			// Reference equality is enough because InstantiateItem returns the view itself as the
			// page's key object.
			return view == obj;
		} // IsViewFromObject

		/// <summary>
		/// The title is chosen by matching the exact, case-sensitive language code together with
		/// the position. Each test pairs a distinct code with a distinct position, so at most one
		/// assignment runs. For example, Idioma "FR" at position 3 gives "Sortir". An unlisted
		/// code, a null Idioma or a position above 7 leaves the empty string.
		/// </summary>
		public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
		{
			string strIdioma = "";
			// The Spanish titles here match the captions stored in the catalog. Those captions are
			// not read here, so a changed caption does not change the title.
			if ((Idioma == "ES") && (position == 0))
			{
				strIdioma = "En lugar de carga";
			}
			if ((Idioma == "ES") && (position == 1))
			{
				strIdioma = "Inicio carga";
			}
			if ((Idioma == "ES") && (position == 2))
			{
				strIdioma = "Carga finalizada";
			}
			if ((Idioma == "ES") && (position == 3))
			{
				strIdioma = "Salida";
			}
			if ((Idioma == "ES") && (position == 4))
			{
				strIdioma = "En lugar de descarga";
			}
			if ((Idioma == "ES") && (position == 5))
			{
				strIdioma = "Inicio descarga";
			}
			if ((Idioma == "ES") && (position == 6))
			{
				strIdioma = "Descargado";
			}
			if ((Idioma == "ES") && (position == 7))
			{
				strIdioma = "Enviar CMR";
			}

			// Every language block covers the same eight positions in the same order, so adding a
			// page to the catalog needs a new test in each block or its title stays empty.
			if ((Idioma == "FR") && (position == 0))
			{
				strIdioma = "Au lieu de charger";
			}
			if ((Idioma == "FR") && (position == 1))
			{
				strIdioma = "Commencez à charger";
			}
			if ((Idioma == "FR") && (position == 2))
			{
				strIdioma = "Chargement terminé";
			}
			if ((Idioma == "FR") && (position == 3))
			{
				strIdioma = "Sortir";
			}
			if ((Idioma == "FR") && (position == 4))
			{
				strIdioma = "Au lieu de décharge";
			}
			if ((Idioma == "FR") && (position == 5))
			{
				strIdioma = "Commencez à decharge";
			}
			if ((Idioma == "FR") && (position == 6))
			{
				strIdioma = "Téléchargé";
			}
			if ((Idioma == "FR") && (position == 7))
			{
				strIdioma = "Envoyer CMR";
			}

			if ((Idioma == "EN") && (position == 0))
			{
				strIdioma = "In the site to load";
			}
			if ((Idioma == "EN") && (position == 1))
			{
				strIdioma = "Start load";
			}
			if ((Idioma == "EN") && (position == 2))
			{
				strIdioma = "Load finished";
			}
			if ((Idioma == "EN") && (position == 3))
			{
				strIdioma = "Exit";
			}
			if ((Idioma == "EN") && (position == 4))
			{
				strIdioma = "In the site to unload";
			}
			if ((Idioma == "EN") && (position == 5))
			{
				strIdioma = "Start unload";
			}
			if ((Idioma == "EN") && (position == 6))
			{
				strIdioma = "Unloaded";
			}
			if ((Idioma == "EN") && (position == 7))
			{
				strIdioma = "Ship CMR";
			}

			if ((Idioma == "DE") && (position == 0))
			{
				strIdioma = "Am Ladeplatz";
			}
			if ((Idioma == "DE") && (position == 1))
			{
				strIdioma = "Beginn des Ladens";
			}
			if ((Idioma == "DE") && (position == 2))
			{
				strIdioma = "Fertigladung  o  Fertigstellung";
			}
			if ((Idioma == "DE") && (position == 3))
			{
				strIdioma = "Ausfahrt";
			}
			if ((Idioma == "DE") && (position == 4))
			{
				strIdioma = "An der Ladestelle";
			}
			if ((Idioma == "DE") && (position == 5))
			{
				strIdioma = "Entladebegin";
			}
			if ((Idioma == "DE") && (position == 6))
			{
				strIdioma = "Entladen o  heruntergeladen";
			}
			if ((Idioma == "DE") && (position == 7))
			{
				strIdioma = "CMR senden";
			}

			if ((Idioma == "CZ") && (position == 0))
			{
				strIdioma = "Na místě nakládky";
			}
			if ((Idioma == "CZ") && (position == 1))
			{
				strIdioma = "Začátek načítání";
			}
			if ((Idioma == "CZ") && (position == 2))
			{
				strIdioma = "Nakládka ukončena";
			}
			if ((Idioma == "CZ") && (position == 3))
			{
				strIdioma = "Východ";
			}
			if ((Idioma == "CZ") && (position == 4))
			{
				strIdioma = "V místě vykládky";
			}
			if ((Idioma == "CZ") && (position == 5))
			{
				strIdioma = "Začátek vykládky";
			}
			if ((Idioma == "CZ") && (position == 6))
			{
				strIdioma = "Vyloženo";
			}
			if ((Idioma == "CZ") && (position == 7))
			{
				strIdioma = "Zaslat CMR";
			}

			if ((Idioma == "HU") && (position == 0))
			{
				strIdioma = "A rakodási helyen";
			}
			if ((Idioma == "HU") && (position == 1))
			{
				strIdioma = "A rakodás megkezdése";
			}
			if ((Idioma == "HU") && (position == 2))
			{
				strIdioma = "Berakodás kész";
			}
			if ((Idioma == "HU") && (position == 3))
			{
				strIdioma = "Kijárat";
			}
			if ((Idioma == "HU") && (position == 4))
			{
				strIdioma = "A kirakodás helyén";
			}
			if ((Idioma == "HU") && (position == 5))
			{
				strIdioma = "A kirakodás kezdete";
			}
			if ((Idioma == "HU") && (position == 6))
			{
				strIdioma = "Kirakodás kész";
			}
			if ((Idioma == "HU") && (position == 7))
			{
				strIdioma = "Elküldeni a CMR-t";
			}

			if ((Idioma == "IT") && (position == 0))
			{
				strIdioma = "Nel luogo di carico";
			}
			if ((Idioma == "IT") && (position == 1))
			{
				strIdioma = "Inizio del caricamento";
			}
			if ((Idioma == "IT") && (position == 2))
			{
				strIdioma = "finito il carico";
			}
			if ((Idioma == "IT") && (position == 3))
			{
				strIdioma = "partenza";
			}
			if ((Idioma == "IT") && (position == 4))
			{
				strIdioma = "nel posto di scarico";
			}
			if ((Idioma == "IT") && (position == 5))
			{
				strIdioma = "inizio scarico";
			}
			if ((Idioma == "IT") && (position == 6))
			{
				strIdioma = "scaricato";
			}
			if ((Idioma == "IT") && (position == 7))
			{
				strIdioma = "inviare il documenti CMR";
			}

			if ((Idioma == "PO") && (position == 0))
			{
				strIdioma = "W miejscu załadunku";
			}
			if ((Idioma == "PO") && (position == 1))
			{
				strIdioma = "Początek ładowania";
			}
			if ((Idioma == "PO") && (position == 2))
			{
				strIdioma = "koniec zaladunku";
			}
			if ((Idioma == "PO") && (position == 3))
			{
				strIdioma = "wyjazd";
			}
			if ((Idioma == "PO") && (position == 4))
			{
				strIdioma = "na rozladunku";
			}
			if ((Idioma == "PO") && (position == 5))
			{
				strIdioma = "start rozladunku";
			}
			if ((Idioma == "PO") && (position == 6))
			{
				strIdioma = "rozladowany";
			}
			if ((Idioma == "PO") && (position == 7))
			{
				strIdioma = "wyslac CMR";
			}

			if ((Idioma == "RU") && (position == 0))
			{
				strIdioma = "La locul de încărcare";
			}
			if ((Idioma == "RU") && (position == 1))
			{
				strIdioma = "Începutul încărcării";
			}
			if ((Idioma == "RU") && (position == 2))
			{
				strIdioma = "Incarcare terminata";
			}
			if ((Idioma == "RU") && (position == 3))
			{
				strIdioma = "Iesire";
			}
			if ((Idioma == "RU") && (position == 4))
			{
				strIdioma = "Locul descarcari";
			}
			if ((Idioma == "RU") && (position == 5))
			{
				strIdioma = "A incepe incarcarea";
			}
			if ((Idioma == "RU") && (position == 6))
			{
				strIdioma = "Descarcat";
			}
			if ((Idioma == "RU") && (position == 7))
			{
				strIdioma = "Trimite CMR";
			}

			if ((Idioma == "SL") && (position == 0))
			{
				strIdioma = "Na nakladacom mieste";
			}
			if ((Idioma == "SL") && (position == 1))
			{
				strIdioma = "Začiatok načítania";
			}
			if ((Idioma == "SL") && (position == 2))
			{
				strIdioma = "Nakládka ukončená";
			}
			if ((Idioma == "SL") && (position == 3))
			{
				strIdioma = "Východ";
			}
			if ((Idioma == "SL") && (position == 4))
			{
				strIdioma = "V mieste vykládky";
			}
			if ((Idioma == "SL") && (position == 5))
			{
				strIdioma = "Začiatok vykládky";
			}
			if ((Idioma == "SL") && (position == 6))
			{
				strIdioma = "Vyložené";
			}
			if ((Idioma == "SL") && (position == 7))
			{
				strIdioma = "Zaslať CMR";
			}

			// The Java override needs an ICharSequence, so the managed string is wrapped in a
			// Java.Lang.String, which also happens when the title is empty.
			return new Java.Lang.String(strIdioma);
		} // GetPageTitleFormatted

	} // AdaptadorCatalogoBotones
} // WelroLia.Droid
