/*
 * Screen that shows the six notes (obser1 to obser6) stored for one record in Cargas.xml. The
 * record key arrives as the "Expediente_Seleccionado" Intent extra. OnCreate stores that key
 * first, then Leer_Valores_Defecto fills the labels using it, and Cargar_Idioma translates the
 * title and back button from idioma.ini. The back button just closes the screen, while the menu
 * button first returns Result.Ok to the calling activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Speech;
using Android.Speech.Tts;
using System.IO;
using Java.Util;
using System.Xml;
namespace WelroLia.Droid
{
	[Activity(Label = "NotasF", ScreenOrientation = ScreenOrientation.Portrait)]
	public class Notasf : Activity
	{
		/// <summary>
		/// Record key used by Leer_Valores_Defecto to pick the matching carga; it stays empty until
		/// OnCreate copies the Intent extra into it.
		/// </summary>
		private string Expediente_Seleccionado="";
		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate (savedInstanceState);
			RequestWindowFeature (WindowFeatures.NoTitle);
			SetContentView (Resource.Layout.Notasf);
			// Keeps the display awake only while this activity's window is showing.
			Window.SetFlags (WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
			// GetStringExtra returns null when the extra is absent, and then no carga can match,
			// so all six notes stay blank.
			Expediente_Seleccionado = Intent.GetStringExtra ("Expediente_Seleccionado");
			Android.Widget.Button btnVolver = FindViewById<Android.Widget.Button> (Resource.Id.button1);
			Android.Widget.ImageButton btnMenu0 = FindViewById<Android.Widget.ImageButton> (Resource.Id.imageButton1);
			// Must run after the key is read above, since the XML lookup compares against it.
			Leer_Valores_Defecto ();
			Cargar_Idioma ();
			btnMenu0.Click += new System.EventHandler (btnMenu00_Click);
			btnVolver.Click += new System.EventHandler (btnVolver_Click);
		}
		//====================================================================================================
		//Evento cuando el usuario pulsa el botón VOLVER
		//====================================================================================================
		void btnVolver_Click(object sender, EventArgs e) {
			// No SetResult is called here, so a caller waiting for a result gets the default
			// Canceled code, unlike the menu button.
			this.Finish ();
		}
		//====================================================================================================
		//Leer los parámetros iniciales del fichero de matricula
		//====================================================================================================
		private void Leer_Valores_Defecto() {
			try {
				//======================================================
				//Iniciar Directorio de los ficheros XML y datos
				//======================================================
				string Directorio_Datos = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				//======================================================
				//Leer los datos del fichero matricula y lo ensmblo con el directorio
				//======================================================
				Directorio_Datos = System.IO.Path.Combine (Directorio_Datos, "matricula.ini");
				// Only the first line of matricula.ini is used; an empty file gives ReadLine null,
				// which shows as empty text.
				System.IO.StreamReader streamReader = new StreamReader(Directorio_Datos);
				string s = "";
				//Leer la matricula del cabezón y cerrar el fichero
				s = streamReader.ReadLine();
				streamReader.Close();
				//pasar a la etiqueta el valor de la matricula del cabezón
				this.FindViewById<Android.Widget.TextView>(Resource.Id.textView2).Text = s;

				Android.Widget.TextView obser1 = this.FindViewById<Android.Widget.TextView>(Resource.Id.textView5);
				Android.Widget.TextView obser2 = this.FindViewById<Android.Widget.TextView>(Resource.Id.textView6);
				Android.Widget.TextView obser3 = this.FindViewById<Android.Widget.TextView>(Resource.Id.textView7);
				Android.Widget.TextView obser4 = this.FindViewById<Android.Widget.TextView>(Resource.Id.textView8);
				Android.Widget.TextView obser5 = this.FindViewById<Android.Widget.TextView>(Resource.Id.textView9);
				Android.Widget.TextView obser6 = this.FindViewById<Android.Widget.TextView>(Resource.Id.textView10);

				// Clearing the six labels first means a record with no matching carga shows empty
				// notes rather than layout placeholder text.
				obser1.Text = "";
				obser2.Text = "";
				obser3.Text = "";
				obser4.Text = "";
				obser5.Text = "";
				obser6.Text = "";


				//======================================================
				//Abrir y leer los parámetros iniciales del fichero XML
				//======================================================
				Directorio_Datos = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				Directorio_Datos = System.IO.Path.Combine (Directorio_Datos, "Cargas.xml");
				XmlDocument documento = new XmlDocument ();
				documento.Load (Directorio_Datos);
				// Every carga is checked and nothing stops the loop, so if two cargas share the
				// key the later one's notes win; for example, with keys "A10", "A12", "A12", the
				// third element fills the labels.
				for (int i = 0; i < documento.GetElementsByTagName("carga").Count; i++) { 
					XmlElement elementosXML =(XmlElement)documento.GetElementsByTagName ("carga").Item (i);
					string Expediente_Act = "";
					// Item(0) is null when a carga has no expediente child, and reading InnerText
					// then throws; the catch below handles that.
					Expediente_Act = elementosXML.GetElementsByTagName ("expediente").Item (0).InnerText;
					if (Expediente_Act == Expediente_Seleccionado) {
						obser1.Text = elementosXML.GetElementsByTagName("obser1").Item(0).InnerText;
						obser2.Text = elementosXML.GetElementsByTagName("obser2").Item(0).InnerText;
						obser3.Text = elementosXML.GetElementsByTagName("obser3").Item(0).InnerText;
						obser4.Text = elementosXML.GetElementsByTagName("obser4").Item(0).InnerText;
						obser5.Text = elementosXML.GetElementsByTagName("obser5").Item(0).InnerText;
						obser6.Text = elementosXML.GetElementsByTagName("obser6").Item(0).InnerText;
					}
				}
			} catch (Exception ex) {
				this.FindViewById<Android.Widget.TextView>(Resource.Id.textView2).Text = "";
				return;
			}
		}
		//====================================================================================================
		//Ponemos los Textos según el Idioma definido en "Idioma.ini"
		private void Cargar_Idioma(){
			string s = "ES";
			Android.Widget.Button btnVolver = FindViewById<Android.Widget.Button>(Resource.Id.button1);
			Android.Widget.TextView txt_Titulo = FindViewById<Android.Widget.TextView>(Resource.Id.textView0);

			// If idioma.ini is missing or unreadable, no branch runs and the title and button keep
			// the texts from the layout.
			try {
				//======================================================
				//Iniciar Directorio de los ficheros XML y datos
				//======================================================
				string Directorio_Datos = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				//======================================================
				//Leer los datos del fichero idewioma y lo ensmblo con el directorio
				//======================================================
				Directorio_Datos = System.IO.Path.Combine (Directorio_Datos, "idioma.ini");
				System.IO.StreamReader streamReader = new StreamReader(Directorio_Datos);
				s= streamReader.ReadLine();
				streamReader.Close();
				//==================
				if (s == "ES") {
					txt_Titulo.Text="NOTAS";
					btnVolver.Text="VOLVER";
				}
				if (s == "FR") {
					txt_Titulo.Text="COMMENTAIRES";
					btnVolver.Text="RETOUR";
				}
				if (s == "EN") {
					txt_Titulo.Text="NOTES";
					btnVolver.Text="BACK";
				}
				if (s == "IT") {
					txt_Titulo.Text="NOTES";
					btnVolver.Text="TORNARE INDIETRO";
				}
				if (s == "DE") {
					txt_Titulo.Text="ANMERKUNGEN";
					btnVolver.Text="KOMM ZURUCK";
				}
				if (s == "RU") {
					txt_Titulo.Text="NOTE";
					btnVolver.Text="A se intoarce";
				}
				if (s == "PO") {
					txt_Titulo.Text="NOTAKI";
					btnVolver.Text="wrócic";
				}
				if (s == "CZ") {
					txt_Titulo.Text="Poznámky";
					btnVolver.Text="Vrátit se ";
				}
				if (s == "HU") {
					txt_Titulo.Text="Megjegyzések";
					btnVolver.Text="Visszatérni ";
				}
				if (s == "SL") {
					txt_Titulo.Text="Poznámky";
					btnVolver.Text="Vrátiť sa";
				}
			} catch (Exception ex) {
				s = "ES";
			}
		}
		//====================================================================================================
		//Evento del botón de OPCIONES del Menú
		//====================================================================================================
		void btnMenu00_Click(object sender,EventArgs e ){
			// The Intent carries no extras; SetResult delivers it with Result.Ok to whichever
			// activity started this one for a result.
			Intent returnIntent = new Intent(this, typeof(MainActivity));
			//El valor retorno es -1 indica opciones desde el menú principal
			SetResult (Result.Ok, returnIntent);
			this.Finish ();
		}
	}
}
