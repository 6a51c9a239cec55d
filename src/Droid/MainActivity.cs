/*
 * Runs a single portrait screen for a vehicle driver: it tracks one chosen load ("expediente") for
 * a vehicle plate and sends status updates for it to an FTP server. Startup reads the plate, PIN
 * and last selected load from small ini files in the personal folder, loads the language, and
 * downloads the plate's Cargas.xml. It then fills a spinner with the loads whose PIN fits, and
 * shows the selected load (or one of its sub-folders) in the text views. A send builds a small
 * status XML, or takes and crops a CMR photo, and uploads it to the plate's "in" folder. After a
 * successful upload it records the send time, the pager page and a nine-flag state string in
 * per-load ini files, which the display step reads back. Expediente_Seleccionado,
 * Subcarpeta_Actual and Tope_Subcarpetas, the GPS fields and the localized mensaje strings are
 * shared state. CargarExpedientes does nothing until a plate is present, so the plate must be
 * loaded first.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.Res;
using System.Xml;
using System.IO;
using Android.Locations;
using System.Collections;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Debug = System.Diagnostics.Debug;

using ZXing.Common;
using ZXing.Mobile;
using ZXing.Net.Mobile.Android;
using Android.Support.V4.View;
using Android.Support.V4.App;

namespace WelroLia.Droid
{
	/// <summary>
	/// Launcher activity locked to portrait. It listens for GPS updates and for touches, which it
	/// reads as horizontal swipes between sub-folders of the current load.
	/// </summary>
	[Activity(Label = "WelroLia", Icon = "@drawable/icon_01047", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : Activity, ILocationListener, View.IOnTouchListener
	{
		/// <summary>
		/// Created in OnCreate after MobileBarcodeScanner.Initialize; the camera button awaits its
		/// Scan().
		/// </summary>
		MobileBarcodeScanner scanner;
		/// <summary>
		/// Rebuilt every time the pager adapter is replaced; its NumPaginas is the upper bound used
		/// when moving the pager to the next page.
		/// </summary>
		CatalogoBotones catalogoBotones;

		/// <summary>
		/// FTP credentials and folders are read from string resources once in OnCreate and reused
		/// by every download and upload.
		/// </summary>
		string ftpUser;
		string ftpPassword;
		string ftpDirectorio;
		/// <summary>
		/// Uploads go to ftpDirectorioIn plus the plate, and the plate's Cargas.xml is read from
		/// ftpDirectorioOut plus the plate.
		/// </summary>
		string ftpDirectorioIn;
		string ftpDirectorioOut;

		/// <summary>
		/// Coordinates as text with '.' as the decimal separator; they stay empty until the first
		/// GPS fix and are written as such into status XML and incident intents.
		/// </summary>
		string Ultima_Longitud = "";
		string Ultima_Latitud = "";
		/// <summary>
		/// Id of the load being worked on; an empty value means none, and the send, incident and
		/// notes buttons then only show mensaje6.
		/// </summary>
		string Expediente_Seleccionado = "";
		/// <summary>
		/// One '0'/'1' character per state code 0 to 8; a '1' means that state was already sent for
		/// the current load or sub-folder, and the pager adapter receives it.
		/// </summary>
		string Estados_Expediente_Seleccionado = "000000000";
		/// <summary>
		/// 0 means the load has no sub-folder in view; otherwise it runs from 1 to Tope_Subcarpetas
		/// and is appended as "_N" to the per-load ini file names.
		/// </summary>
		int Subcarpeta_Actual = 0;
		/// <summary>
		/// Number of "subcarpeta" elements in the selected load, set while the load is displayed
		/// and used to clamp swipes.
		/// </summary>
		int Tope_Subcarpetas = 0;
		/// <summary>
		/// X positions of a touch's down and up events, compared in OnTouch to detect a swipe.
		/// </summary>
		float Iniciox = 0;
		float Finx = 0;
		/// <summary>
		/// Time of the most recent GPS fix, updated in OnLocationChanged.
		/// </summary>
		DateTime Ultima_Lectura = new DateTime(2005, 1, 1, 0, 0, 0);
		/// <summary>
		/// Request codes that OnActivityResult uses to tell which child activity returned.
		/// </summary>
		int  PEDIR_MATRICULA=1;
		int  GRABAR_INCIDENCIA=2;
		
		/// <summary>
		/// Request codes for the CMR photo capture and for the crop step that follows it.
		/// </summary>
		int FOTO_CMR = 10;
		int RECORTAR_CMR = 20;
		/// <summary>
		/// File URI of the captured CMR photo; the crop step reads from it and writes back to it.
		/// </summary>
		Android.Net.Uri contentUri;
		/// <summary>
		/// Modal wait dialog shown while a status XML is built and sent, and dismissed when
		/// crearXml finishes.
		/// </summary>
		ProgressDialog indicadorEspera;
		/// <summary>
		/// Two-letter language code from idioma.ini; it selects the UI texts and the
		/// language-specific incident type file.
		/// </summary>
		string Idioma ="ES";
		
		/// <summary>
		/// Spanish defaults for the user-facing texts; Cargar_Idioma overwrites them when
		/// idioma.ini names a known language.
		/// </summary>
		string mensaje1 = "Centre el Código de barras sobre la línea roja";
		string mensaje2 = "Espere a que se efectúe la lectura automáticamente";
		string mensaje3 ="Enviando datos al sistema remoto. Espere por favor ...";
		string mensaje4 ="No se puede efectuar el recorte de la foto del CMR.";
		string mensaje5 = "Ultimo envío: ";
		string mensaje6 ="Debe seleccionar un expediente";
		string mensaje7 ="Enviando datos al sistema remoto. Espere por favor ...";
		string mensaje8 = "Código encontrado: ";
		string mensaje9 ="Lectura cancelada";
		string mensaje10 ="Ha surgido un problema al generar los datos para enviar. Inténtelo más tarde. Si el problema persiste póngase en contacto con su proveedor.";
		string mensaje11 ="Ha surgido un problema al efectuar el envío de los datos. Asegúrese de que tiene cobertura y datos móviles activados e inténtelo más tarde. Si el problema persiste póngase en contacto con su proveedor.";
		string mensaje12 ="Debe indicar una matrícula";
		/// <summary>
		/// PIN that goes with the current plate; loads in Cargas.xml that carry a non-empty pin are
		/// listed only when it equals this value.
		/// </summary>
		String PIN = "";
		

		/// <summary>
		/// Setup order matters: the plate, PIN and last load are read before the downloads that use
		/// the plate, and the language is loaded before the incident file whose name contains
		/// Idioma.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			
			// The scanner library must be initialized with the application before a
			// MobileBarcodeScanner is created.
			MobileBarcodeScanner.Initialize(Application);
			RequestWindowFeature(WindowFeatures.NoTitle);
			ftpUser = GetString(Resource.String.FTPUsuario);
			ftpPassword = GetString(Resource.String.FTPPassword);
			string cl = GetString(Resource.String.cl);
			// The three FTP folders share the same base resource plus cl; "/in/" and "/out/" end
			// with a slash, so a plate name can be appended directly.
			ftpDirectorio = GetString(Resource.String.FTPdirectorio) + cl;
			ftpDirectorioIn = GetString(Resource.String.FTPdirectorio) + cl + "/in/";
			ftpDirectorioOut = GetString(Resource.String.FTPdirectorio) + cl + "/out/";

			SetContentView(Resource.Layout.Main);
			scanner = new MobileBarcodeScanner();
			
			// textView3 to textView14 hold the load's data fields; textView15 and textView16 are
			// the origin and destination labels that Cargar_Idioma translates, so only the first
			// twelve are cleared.
			TextView t1 = FindViewById<TextView>(Resource.Id.textView3);
			TextView t2 = FindViewById<TextView>(Resource.Id.textView4);
			TextView t3 = FindViewById<TextView>(Resource.Id.textView5);
			TextView t4 = FindViewById<TextView>(Resource.Id.textView6);
			TextView t5 = FindViewById<TextView>(Resource.Id.textView7);
			TextView t6 = FindViewById<TextView>(Resource.Id.textView8);
			TextView t7 = FindViewById<TextView>(Resource.Id.textView9);
			TextView t8 = FindViewById<TextView>(Resource.Id.textView10);
			TextView t9 = FindViewById<TextView>(Resource.Id.textView11);
			TextView t10 = FindViewById<TextView>(Resource.Id.textView12);
			TextView t11 = FindViewById<TextView>(Resource.Id.textView13);
			TextView t12 = FindViewById<TextView>(Resource.Id.textView14);
			TextView t13 = FindViewById<TextView>(Resource.Id.textView15);
			TextView t14 = FindViewById<TextView>(Resource.Id.textView16);
			
			t1.Text = "";
			t2.Text = "";
			t3.Text = "";			
			t4.Text = "";			
			t5.Text = "";
			t6.Text = "";
			t7.Text = "";
			t8.Text = "";
			t9.Text = "";
			t10.Text = "";
			t11.Text = "";						
			t12.Text = "";
			
			ImageButton btnMenu = FindViewById<ImageButton>(Resource.Id.imageButtonMatricula);
			Button btnEnviar = FindViewById<Button>(Resource.Id.btnEnviar);

			ImageButton botonIncidencia = FindViewById<ImageButton>(Resource.Id.imageButtonIncidencia);
			Button btnNotas = FindViewById<Button>(Resource.Id.btnnotas);
			
			ImageButton camara = FindViewById<ImageButton>(Resource.Id.imageButtonCMR);
			

			ViewPager  viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
			
			
			ImageButton botonSiguienteSubcarpeta = FindViewById<ImageButton>(Resource.Id.imageButtonSiguienteSubcarpeta);
			ImageButton botonAnteriorSubcarpeta = FindViewById<ImageButton>(Resource.Id.imageButtonAnteriorSubcarpeta);

			// The sub-folder counter, the arrows and the extra data line stay hidden until
			// Mostrar_Datos_Expediente finds sub-folders in the selected load.
			TextView t15 = FindViewById<TextView>(Resource.Id.textViewLugar);
			t15.Visibility = ViewStates.Invisible;
			
			botonSiguienteSubcarpeta.Visibility = ViewStates.Invisible;
			botonAnteriorSubcarpeta.Visibility = ViewStates.Invisible;
			LinearLayout lineaDatos = FindViewById<LinearLayout>(Resource.Id.linearLayout2);
			lineaDatos.Visibility = ViewStates.Gone;

			LinearLayout camposUbicacion = FindViewById<LinearLayout>(Resource.Id.linearOrigen);
			LinearLayout lineaRef = FindViewById<LinearLayout>(Resource.Id.linearLayout1);
			LinearLayout lineaIdentificacion = FindViewById<LinearLayout>(Resource.Id.linearIdentificacion);
			LinearLayout lineaContenido = FindViewById<LinearLayout>(Resource.Id.linearContenido);
			LinearLayout lineaDestino = FindViewById<LinearLayout>(Resource.Id.linearLayout3);
			LinearLayout lineaHoras = FindViewById<LinearLayout>(Resource.Id.linearLayout4);
			
			// Every data view and row reports to OnTouch, so a swipe anywhere over the load
			// details moves between sub-folders.
			t1.SetOnTouchListener(this);
			t2.SetOnTouchListener(this);
			t3.SetOnTouchListener(this);
			t4.SetOnTouchListener(this);
			t5.SetOnTouchListener(this);
			t6.SetOnTouchListener(this);
			t7.SetOnTouchListener(this);
			t8.SetOnTouchListener(this);
			t9.SetOnTouchListener(this);
			t10.SetOnTouchListener(this);
			t11.SetOnTouchListener(this);
			t12.SetOnTouchListener(this);
			t13.SetOnTouchListener(this);
			t14.SetOnTouchListener(this);
			lineaRef.SetOnTouchListener(this);
			lineaIdentificacion.SetOnTouchListener(this);
			lineaContenido.SetOnTouchListener(this);
			lineaDestino.SetOnTouchListener(this);
			camposUbicacion.SetOnTouchListener(this);
			lineaHoras.SetOnTouchListener(this);
			
			Leer_Valores_Defecto();
			Cargar_Idioma();
			
			catalogoBotones = new CatalogoBotones();
			// First adapter, built with the default all-zero state string;
			// Mostrar_Datos_Expediente replaces it once a load is shown.
			viewPager.Adapter = new AdaptadorCatalogoBotones(this,catalogoBotones,Idioma,Estados_Expediente_Seleccionado);

			// Downloads run synchronously here; a failed download keeps whatever local copy
			// already exists.
			Cargar_Incidencias_Web();
			Cargar_Expedientes_Web();
			// Passing the saved selection lets CargarExpedientes preselect it, or add it as a new
			// entry and download its single-load file when it is not in Cargas.xml.
			CargarExpedientes(Expediente_Seleccionado);
			

			btnEnviar.Click += new EventHandler(this.btnEnviar_Click);
			botonIncidencia.Click += new EventHandler(this.btnIncidencia_Click) ;
			btnNotas.Click += new EventHandler(this.btnNotas_Click);

			// MatriculaF returns the new plate and PIN, which OnActivityResult handles under
			// PEDIR_MATRICULA.
			btnMenu.Click += delegate {
				var matricularF = new Intent(this, typeof(MatriculaF));
			StartActivityForResult(matricularF, PEDIR_MATRICULA );
			};
			botonSiguienteSubcarpeta.Click += new EventHandler(this.btnSiguienteSubcarpeta_Click);
			botonAnteriorSubcarpeta.Click += new EventHandler(this.btnAnteriorSubcarpeta_Click);

			// The scan is awaited on the UI thread, and its result, or null when the scan is
			// cancelled, goes to HandleScanResult.
			camara.Click += async delegate {
				scanner.UseCustomOverlay = false;
				scanner.TopText = mensaje1 ;
				scanner.BottomText = mensaje2;
				
				var result = await scanner.Scan();
				HandleScanResult(result);
			};
			

            Criteria criteria = new Criteria();
			criteria.Accuracy = Accuracy.Coarse;
			criteria.PowerRequirement = Power.High;
			// Location updates are requested only when the GPS provider is enabled, with a minimum
			// of 1 ms and 1 metre between updates; otherwise the coordinates stay empty.
			LocationManager locationManager = GetSystemService("location") as LocationManager;
			
			if (locationManager.IsProviderEnabled(LocationManager.GpsProvider))
			{
				locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 1, 1, this);
			}
			
			// The photo folder in App._dir is created only when some app can handle image capture,
			// and TomarFotoCMR relies on that folder.
			if (IsThereAnAppToTakePictures())
			{
				CreateDirectoryForPictures();
			}
		}
		
		/// <summary>
		/// Reads the first line of idioma.ini and sets the labels and the mensaje texts for ES, FR,
		/// EN, IT, DE, RU, PO, CZ, HU or SL. A missing or unreadable file lands in the catch, which
		/// resets Idioma to "ES" and leaves the Spanish defaults in place. An unknown code, or null
		/// from an empty file, matches no branch and leaves the texts unchanged while Idioma keeps
		/// that value.
		/// </summary>
		void Cargar_Idioma()
		{
			try
			{
				// These locals are the static labels, the two buttons and the status line, not the
				// data fields that OnCreate clears under the same names.
				TextView t1 = FindViewById<TextView>(Resource.Id.textView2);
				TextView t2 = FindViewById<TextView>(Resource.Id.textView15);
				TextView t3 = FindViewById<TextView>(Resource.Id.textView16);
				
				Button t4 = FindViewById<Button>(Resource.Id.btnEnviar);
				Button t5 = FindViewById<Button>(Resource.Id.btnnotas);
				
				// Every known language overwrites the status line with its "State..." text,
				// replacing any last-send text already shown there.
				TextView t6 = FindViewById<TextView>(Resource.Id.TextViewEstado);
				
				Idioma = "ES";
				String Nombre_Fichero = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				Nombre_Fichero = Path.Combine(Nombre_Fichero, "idioma.ini");
				StreamReader sr = new StreamReader(Nombre_Fichero);
				Idioma = sr.ReadLine();
				sr.Close();
				sr.Dispose();
				if (Idioma=="ES"){
				
				t1.Text = "Ref.:";
				t2.Text = "Origen:";
				t3.Text = "Destino:";
				t4.Text = "ENVIAR SITUACION";
				t5.Text = "NOTAS";
				t6.Text = "Estado...";
				
				mensaje1 = "Centre el Código de barras sobre la línea roja";
				mensaje2 = "Espere a que se efectúe la lectura automáticamente";
				mensaje3 ="Enviando datos al sistema remoto. Espere por favor ...";
				mensaje4 ="No se puede efectuar el recorte de la foto del CMR.";
				mensaje5 = "Ultimo envío: ";
				mensaje6 ="Debe seleccionar un expediente";
				mensaje7 ="Enviando datos al sistema remoto. Espere por favor ...";
				mensaje8 = "Código encontrado: ";
				mensaje9 ="Lectura cancelada";
				mensaje10 ="Ha surgido un problema al generar los datos para enviar. Inténtelo más tarde. Si el problema persiste póngase en contacto con su proveedor.";
				mensaje11 ="Ha surgido un problema al efectuar el envío de los datos. Asegúrese de que tiene cobertura y datos móviles activados e inténtelo más tarde. Si el problema persiste póngase en contacto con su proveedor.";
				mensaje12 = "Debe indicar una matrícula";
				
				}
				
				if (Idioma=="FR"){
				t1.Text = "Ref.:";
				t2.Text = "Charge:";
				t3.Text = "Decharge:";
				t4.Text = "ENVOYER SITUATION";
				t5.Text = "NOTES";
				t6.Text = "Etat...";
				
				mensaje1 = "Centrer le code à barres sur la ligne rouge";
				mensaje2 = "Attendez que la lecture ait lieu automatiquement";
				mensaje3 ="Envoi de données au système distant. Attendez s'il vous plaît ...";
				mensaje4 ="Il n'est pas possible de couper la photo CMR.";
				mensaje5 ="Dernier envoi:";
				mensaje6 ="Vous devez sélectionner un dossier";
				mensaje7 ="Envoi de données au système distant. Attendez s'il vous plaît ...";
				mensaje8 = "Code trouvé: ";
				mensaje9 ="Lecture annulée";
				mensaje10 ="Un problème est survenu lors de la génération des données à envoyer. Réessayez plus tard Si le problème persiste, contactez votre fournisseur.";
				mensaje11 ="Un problème est survenu lors de l'envoi des données. Assurez-vous que vous avez activé les données mobiles et la couverture et réessayez plus tard. Si le problème persiste, contactez votre fournisseur.";
				mensaje12 = "Il doit indiquer une plaque";
				
				}
				
				if (Idioma=="EN"){
				t1.Text = "Ref.:";
				t2.Text = "Load:";
				t3.Text = "Unload:";
				t4.Text = "SEND SITUATION";
				t5.Text = "NOTES";
				t6.Text = "State...";
	
				mensaje1 = "Center the Barcode on the red line";
				mensaje2 = "Wait for the reading to take place automatically";
				mensaje3 ="Sending data to the remote system. Please wait ...";
				mensaje4 ="It is not possible to cut the CMR photo.";
				mensaje5 ="Last shipping: ";
				mensaje6 ="You must select a dossier";
				mensaje7 ="Sending data to the remote system. Please wait ...";
				mensaje8 = "Code found: ";
				mensaje9 ="Canceled reading";
				mensaje10 ="A problem has occurred when generating the data to send. Try again later If the problem persists, contact your provider.";
				mensaje11 ="A problem has occurred when sending the data. Make sure you have activated mobile data and coverage and try later. If the problem persists, contact your provider.";
				mensaje12 = "Must indicate a plate";
				}
				
				if (Idioma=="IT"){
				t1.Text = "Ref.:";
				t2.Text = "Luogo di carico:";
				t3.Text = "Destinazione:";
				t4.Text = "Invia stato";
				t5.Text = "Notes";
				t6.Text = "Stato...";
				
				mensaje1 = "Centra il codice a barre sulla linea rossa";
				mensaje2 = "Attendi che la lettura avvenga automaticamente";
				mensaje3 ="Invio di dati al sistema remoto. Per favore aspetta ...";
				mensaje4 ="Non è possibile tagliare la foto CMR.";
				mensaje5 ="Ultima spedizione: ";
				mensaje6 ="Devi selezionare un file";
				mensaje7 ="Invio di dati al sistema remoto. Per favore aspetta ...";
				mensaje8 = "Codice trovato: ";
				mensaje9 ="Lettura cancellata";
				mensaje10 ="Si è verificato un problema durante la generazione dei dati da inviare. Riprova più tardi Se il problema persiste, contatta il tuo fornitore.";
				mensaje11 ="Si è verificato un problema durante l'invio dei dati. Assicurati di aver attivato i dati mobili e la copertura e riprova più tardi. Se il problema persiste, contatta il tuo fornitore.";
				mensaje12 = "Deve indicare una registrazione";
				}
				
				if (Idioma=="DE"){
				t1.Text = "Ref.:";
				t2.Text = "Herkunft :";
				t3.Text = "Ort:";
				t4.Text = "Sende den Status";
				t5.Text = "Anmerkungen";
				t6.Text = "Staat...";
				
				mensaje1 = "Zentriere den Barcode auf der roten Linie";
				mensaje2 = "Warten Sie, bis der Lesevorgang automatisch ausgeführt wird";
				mensaje3 ="Senden von Daten an das Remote-System. Bitte warten ...";
				mensaje4 ="Es ist nicht möglich, das CMR-Foto zu schneiden.";
				mensaje5 ="Letzte Lieferung: ";
				mensaje6 ="Sie müssen eine Datei auswählen";
				mensaje7 ="Senden von Daten an das Remote-System. Bitte warten ...";
				mensaje8 = "Code gefunden: ";
				mensaje9 ="Abgelesenes Lesen";
				mensaje10 ="Beim Generieren der zu sendenden Daten ist ein Problem aufgetreten. Versuchen Sie es später noch einmal Wenn das Problem weiterhin besteht, wenden Sie sich an Ihren Anbieter.";
				mensaje11 ="Beim Senden der Daten ist ein Problem aufgetreten. Stellen Sie sicher, dass Sie die mobilen Daten und die Abdeckung aktiviert haben und versuchen Sie es später erneut. Wenn das Problem weiterhin besteht, wenden Sie sich an Ihren Anbieter.";
				mensaje12 = "Muss eine Registrierung angeben";
				}
				
				if (Idioma=="RU"){
				t1.Text = "Ref.:";
				t2.Text = "Incarcare:";
				t3.Text = "Descarcare :";
				t4.Text = "Trimiteți starea";
				t5.Text = "Note ";
				t6.Text = "Stat...";
				
				mensaje1 = "Centrează codul de bare pe linia roșie";
				mensaje2 = "Așteptați ca citirea să aibă loc automat";
				mensaje3 ="Trimiterea datelor către sistemul la distanță. Vă rugăm să așteptați ...";
				mensaje4 ="Nu este posibilă tăierea fotografiei CMR.";
				mensaje5 ="Ultima expediere: ";
				mensaje6 ="Trebuie să selectați un fișier";
				mensaje7 ="Trimiterea datelor către sistemul la distanță. Vă rugăm să așteptați ...";
				mensaje8 = "Cod găsit: ";
				mensaje9 ="Anulat citit";
				mensaje10 ="A apărut o problemă la generarea datelor de trimis. Încercați din nou mai târziu Dacă problema persistă, contactați furnizorul.";
				mensaje11 ="A apărut o problemă la trimiterea datelor. Asigurați-vă că ați activat datele și acoperirea mobilă și că încercați mai târziu. Dacă problema persistă, contactați furnizorul.";
				mensaje12 = "Trebuie să indice o înregistrare a unui automobil";
				}
				
				if (Idioma=="PO"){
				t1.Text = "Ref.:";
				t2.Text = "Z kad:";
				t3.Text = "Dokad:";
				t4.Text = "Wyślij status";
				t5.Text = "Notatki";
				t6.Text = "Państwo...";
				
				mensaje1 = "Wyśrodkuj kod kreskowy na czerwonej linii";
				mensaje2 = "Zaczekaj, aż odczyt nastąpi automatycznie";
				mensaje3 ="Przesyłanie danych do zdalnego systemu. Proszę czekać ...";
				mensaje4 ="Nie można wyciąć zdjęcia CMR.";
				mensaje5 ="Ostatnia dostawa: ";
				mensaje6 ="Musisz wybrać plik";
				mensaje7 ="Przesyłanie danych do zdalnego systemu. Proszę czekać ...";
				mensaje8 = "Znaleziono kod: ";
				mensaje9 ="Anulowane czytanie";
				mensaje10 ="Wystąpił problem podczas generowania danych do wysłania. Spróbuj ponownie później Jeśli problem będzie się powtarzał, skontaktuj się z dostawcą.";
				mensaje11 ="Wystąpił problem podczas wysyłania danych. Upewnij się, że aktywowałeś mobilne dane i zasięg i spróbuj później. Jeśli problem będzie się powtarzał, skontaktuj się z dostawcą.";
				mensaje12 = "Musi wskazywać rejestrację samochodu";
				}
				
				if (Idioma=="CZ"){
				t1.Text = "Ref.:";
				t2.Text = "Puvod:";
				t3.Text = "Místo určení:";
				t4.Text = "Stav odesílání";
				t5.Text = "Poznámky";
				t6.Text = "Stát...";
				
				mensaje1 = "Zarovnejte čárový kód na červenou čáru";
				mensaje2 = "Počkejte, až se odečte automaticky";
				mensaje3 ="Odesílání dat do vzdáleného systému. Čekejte prosím ...";
				mensaje4 ="Není možné snížit fotografii CMR.";
				mensaje5 ="Poslední zásilka: ";
				mensaje6 ="Musíte vybrat soubor";
				mensaje7 ="Odesílání dat do vzdáleného systému. Čekejte prosím ...";
				mensaje8 = "Našel kód: ";
				mensaje9 ="Zrušeno čtení";
				mensaje10 ="Při generování dat, které chcete odeslat, vznikl problém. Zkuste to znovu později Pokud problém přetrvává, obraťte se na svého poskytovatele.";
				mensaje11 ="Při odesílání dat došlo k problému. Ujistěte se, že jste aktivovali mobilní data a pokrytí a zkuste to později. Pokud problém přetrvává, obraťte se na svého poskytovatele.";
				mensaje12 = "Musí uvést registraci vozidla";
				}
				
				if (Idioma=="HU"){
				t1.Text = "Ref.:";
				t2.Text = "Származás:";
				t3.Text = "Rendeltetési hely:";
				t4.Text = "Küldés állapota";
				t5.Text = "Megjegyzések";
				t6.Text = "állami...";
				
				mensaje1 = "A Vonalkódot a piros vonalra állítsa";
				mensaje2 = "Várja meg, hogy az olvasás automatikusan megtörténjen";
				mensaje3 ="Adatok küldése a távoli rendszerbe. Kérjük várjon ...";
				mensaje4 ="Nem lehet vágni a CMR-képet.";
				mensaje5 ="Utolsó szállítás:";
				mensaje6 ="Válasszon ki egy fájlt";
				mensaje7 ="Adatok küldése a távoli rendszerbe. Kérjük várjon ...";
				mensaje8 = "Megtalált kód: ";
				mensaje9 ="Megszakított olvasás";
				mensaje10 ="Probléma merült fel a küldeni kívánt adatok generálásakor. Próbálja újra később Ha a probléma továbbra is fennáll, lépjen kapcsolatba szolgáltatójával.";
				mensaje11 ="Probléma merült fel az adatok küldésekor. Győződjön meg róla, aktiválta a mobiladatokat és a lefedettséget, és próbálja meg később. Ha a probléma továbbra is fennáll, lépjen kapcsolatba szolgáltatójával.";
				mensaje12 = "Jeleznie kell egy személygépkocsi-regisztrációt";
				}
				
				if (Idioma=="SL"){
				t1.Text = "Ref.:";
				t2.Text = "Pôvod:";
				t3.Text = "Miesto určenia:";
				t4.Text = "Stav odoslania";
				t5.Text = "Poznámky";
				t6.Text = "Atáť...";
				
				
				mensaje1 = "Upravte čiarový kód na červenú čiaru";
				mensaje2 = "Čakajte na automatické prečítanie";
				mensaje3 ="Odosielanie údajov do vzdialeného systému. Čakajte prosím ...";
				mensaje4 ="Nie je možné snímať fotografiu CMR.";
				mensaje5 ="Posledná zásielka:";
				mensaje6 ="Musíte vybrať súbor";
				mensaje7 ="Odosielanie údajov do vzdialeného systému. Čakajte prosím ...";
				mensaje8 = "Nájdený kód: ";
				mensaje9 ="Zrušené čítanie";
				mensaje10 ="Pri generovaní údajov na odoslanie sa vyskytol problém. Skúste znova neskôr Ak problém pretrváva, obráťte sa na poskytovateľa.";
				mensaje11 ="Pri odosielaní údajov sa vyskytol problém. Uistite sa, že ste aktivovali mobilné dáta a pokrytie a skúste neskôr. Ak problém pretrváva, obráťte sa na poskytovateľa.";
				mensaje12 = "Musí uviesť registráciu vozidla";
				}
			}
			catch(Exception ex)
			{
				Idioma ="ES";
			}

		}
		
		
		/// <summary>
		/// Dispatches on the request code. The plate and crop results reload data, an incident
		/// result rereads the saved defaults, and the photo result moves on to cropping.
		/// </summary>
		protected override async void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			if (requestCode == PEDIR_MATRICULA)
			{
				if (resultCode == Result.Ok)
				{		TextView textViewMatricula = FindViewById<TextView>(Resource.Id.textViewMatricula);
					// Plate and PIN come back as intent extras; the PIN then controls which loads
					// CargarExpedientes lists.
					textViewMatricula.Text = data.GetStringExtra("MATRICULA");
					PIN = data.GetStringExtra("PIN");
				
					TextView t1 = FindViewById<TextView>(Resource.Id.textView3);
					TextView t2 = FindViewById<TextView>(Resource.Id.textView4);
					TextView t3 = FindViewById<TextView>(Resource.Id.textView5);
					TextView t4 = FindViewById<TextView>(Resource.Id.textView6);
					TextView t5 = FindViewById<TextView>(Resource.Id.textView7);
					TextView t6 = FindViewById<TextView>(Resource.Id.textView8);
					TextView t7 = FindViewById<TextView>(Resource.Id.textView9);
					TextView t8 = FindViewById<TextView>(Resource.Id.textView10);
					TextView t9 = FindViewById<TextView>(Resource.Id.textView11);
					TextView t10 = FindViewById<TextView>(Resource.Id.textView12);
					TextView t11 = FindViewById<TextView>(Resource.Id.textView13);						
					TextView t12 = FindViewById<TextView>(Resource.Id.textView14);
					
					t1.Text = "";
					t2.Text = "";
					t3.Text = "";			
					t4.Text = "";			
					t5.Text = "";
					t6.Text = "";
					t7.Text = "";
					t8.Text = "";
					t9.Text = "";
					t10.Text = "";
					t11.Text = "";						
					t12.Text = "";
					
					// The language is reloaded, the new plate's Cargas.xml is downloaded, and the
					// spinner is rebuilt with no load preselected.
					Cargar_Idioma();
					Cargar_Expedientes_Web();
					CargarExpedientes("");
				}
				
			}
			
			if (requestCode == GRABAR_INCIDENCIA)
			{
				if (resultCode == Result.Ok)
				{		
			
					// Rereads matricula.ini, UltimoExpediente.ini, UltimoEnvio.ini and
					// matriculapin.ini, so the plate, PIN and selection go back to the saved
					// values.
					Leer_Valores_Defecto();
				}
				
			}
			
			if (requestCode == FOTO_CMR)
			{
				if (resultCode == Result.Ok)
				{
					
					// The media scanner broadcast lets the new photo be seen by other apps before
					// the crop activity opens it.
					Intent mediaScanIntent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
					contentUri = Android.Net.Uri.FromFile(App._file);
					mediaScanIntent.SetData(contentUri);
					this.SendBroadcast(mediaScanIntent);
					// Source and output are the same URI, so the crop result overwrites the
					// captured photo in App._file.
					recortar_foto(contentUri,contentUri);
				}
				
			}
			
			if (requestCode == RECORTAR_CMR)
			{
				if (resultCode == Result.Ok)
				{
					// Remote name pattern: load id, underscore, local time as yyyyMMddHHmmss, then
					// "_CMR.jpg".
					String Foto = App._file.Path;
					string filename = Expediente_Seleccionado +"_"+ System.DateTime.Now.Year.ToString("0000") + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") + System.DateTime.Now.Hour.ToString("00") + System.DateTime.Now.Minute.ToString("00") + System.DateTime.Now.Second.ToString("00");
					
					filename += "_CMR.jpg";
					
					// The full name is passed as fechaHora with an empty extension and an empty
					// state, so enviarArchivoFtp keeps the local photo and skips the state-flag
					// update.
					await Task.Run(() => enviarArchivoFtp(App._file.Path,filename,"",""));
					
					App.bitmap = null;
					
					// Once the photo is uploaded, a state "8" status XML is sent; crearXml then
					// also clears UltimoExpediente.ini.
					indicadorEspera = new ProgressDialog(this);
					indicadorEspera.SetMessage(mensaje3);
					indicadorEspera.Indeterminate = true;
					indicadorEspera.Show();
					indicadorEspera.SetCanceledOnTouchOutside(false);
					indicadorEspera.SetCancelable(false);
					
					// The worker thread only posts back to the UI thread; the short delay gives
					// the modal dialog a chance to draw before crearXml runs.
					new Thread(new ThreadStart(delegate
					{
						RunOnUiThread(async () => {
							await Task.Delay(50);
							await crearXml("8");
							indicadorEspera.Dismiss();
							});
					})).Start();
					
					
				}
				
				
			}
			
			
		}

		
		/// <summary>
		/// Starts the system crop activity on the photo with request code RECORTAR_CMR. The output
		/// size 1050 x 1485 is 5 times the 210:297 aspect values, so the requested ratio is kept.
		/// When no crop activity exists, mensaje4 is shown and the photo is not uploaded.
		/// </summary>
		private void recortar_foto(Android.Net.Uri UriOrigen, Android.Net.Uri UriDestino)
        {
            //Intent of sistem operative"com.android.camera.action.CROP" that needs as data in the URI where the picture is stored.
            try
            {
                Intent cropIntent = new Intent("com.android.camera.action.CROP");
                cropIntent.SetDataAndType(UriOrigen, "image/*");
                cropIntent.PutExtra("crop", "true");
                cropIntent.PutExtra("aspectX", 210);
                cropIntent.PutExtra("aspectY", 297);
                cropIntent.PutExtra("outputX", 1050);
                cropIntent.PutExtra("outputY", 1485);
                cropIntent.PutExtra("return-data", false);
                cropIntent.PutExtra("output", UriDestino);
                cropIntent.PutExtra("scale", "true");

                //We start the activity of Cropping of the operative system giving it the image:
                StartActivityForResult(cropIntent, RECORTAR_CMR);
            }
            catch (ActivityNotFoundException excepcionDeDispositivoNoSoportado)
            {
                Toast toast = Toast.MakeText(this, mensaje4, ToastLength.Long);
                toast.Show();
            }

        }
		
		/// <summary>
		/// Clears the plate, PIN and selection first and then fills them from the ini files in the
		/// personal folder. The first missing required file throws and stops the reading. A missing
		/// matricula.ini leaves everything empty, and a missing matriculapin.ini leaves PIN empty
		/// but keeps the plate and load already read.
		/// </summary>
		void Leer_Valores_Defecto()
		{
			TextView Matricula = FindViewById<TextView>(Resource.Id.textViewMatricula);
			Matricula.Text = "";
			
			try 
			{
				string m ;
				string Fecha_Ultimo_Envio;
				string texto = "";
				m = "" ;
				PIN = "" ;
				Expediente_Seleccionado = "";
				Fecha_Ultimo_Envio = "";

				String Nombre_Fichero = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				Nombre_Fichero = Path.Combine(Nombre_Fichero, "matricula.ini");
				StreamReader sr = new StreamReader(Nombre_Fichero);
				m = sr.ReadLine() ;
				sr.Close();
				sr.Dispose();
				
				Matricula.Text = m;

				String Nombre_Fichero_UEnvio = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				Nombre_Fichero_UEnvio = Path.Combine(Nombre_Fichero_UEnvio, "UltimoEnvio.ini");
				// The last-send line is optional; when present it is shown after mensaje5 in the
				// status view.
				if (File.Exists(Nombre_Fichero_UEnvio))
				{
					StreamReader sr_UE = new StreamReader(Nombre_Fichero_UEnvio);
					Fecha_Ultimo_Envio = sr_UE.ReadLine() ;
					sr_UE.Close();
					sr_UE.Dispose();

					TextView Estado = FindViewById<TextView>(Resource.Id.TextViewEstado);
					Estado.Text = mensaje5 + Fecha_Ultimo_Envio ;
				}
				
				String Nombre_Fichero_UE = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				Nombre_Fichero_UE = Path.Combine(Nombre_Fichero_UE, "UltimoExpediente.ini");
				// UltimoExpediente.ini may hold an empty line after a CMR send, which leaves no
				// load selected.
				if (File.Exists(Nombre_Fichero_UE))
				{
					StreamReader sr1 = new StreamReader(Nombre_Fichero_UE);
					texto = sr1.ReadLine();
					Expediente_Seleccionado = texto;
					sr1.Close();
					sr1.Dispose();
				}

				//Leo fichero con el PIN
				String Nombre_Fichero_PIN = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				Nombre_Fichero_PIN = Path.Combine(Nombre_Fichero_PIN, "matriculapin.ini");
				StreamReader sr2 = new StreamReader(Nombre_Fichero_PIN);
				PIN = sr2.ReadLine();
				sr2.Close();
				sr2.Dispose();
				
			}
			catch (Exception ex)
			{
				
			}
			
			
		}
		
		
		
		
		
		/// <summary>
		/// Downloads the incident type list to TipoIncidencias.txt in the personal folder. It tries
		/// the language file "TipoIncidencias" + Idioma + ".txt" first and, on a WebException, the
		/// generic "TipoIncidencias.txt". Only WebException is caught; if both attempts fail, the
		/// local copy from an earlier run is kept.
		/// </summary>
		private void Cargar_Incidencias_Web()
		{
			string resultado;
			byte[] buffer = new byte[2048];
			int read = 0; 
			
			string fichero= "TipoIncidencias" + Idioma + ".txt" ;
			string relativo = ftpDirectorio ;
			string absoluto = relativo + "/" + fichero; 

			String Nombre_Fichero = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			Nombre_Fichero = Path.Combine(Nombre_Fichero, "TipoIncidencias.txt");

			try
			{
				
				FtpWebRequest ftp = (FtpWebRequest)WebRequest.Create(absoluto);
				ftp.Credentials = new NetworkCredential(ftpUser, ftpPassword);
				ftp.KeepAlive = true;
				ftp.UseBinary = true;
				ftp.Method = WebRequestMethods.Ftp.DownloadFile;

				FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
				Stream stream = response.GetResponseStream();
				// The local file is truncated only after the server has answered, so a failed
				// request leaves the earlier copy untouched.
				FileStream outfile = new FileStream(Nombre_Fichero, FileMode.Create);    
				
				// Copies in chunks of up to 2048 bytes, writing only the bytes actually read in
				// each chunk.
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					for(int i=0; i< read; i++){
						outfile.WriteByte(buffer[i]);
					}
				}

				outfile.Close();
				response.Close();
				ftp.Abort();

				resultado = "S";
			}
			catch (WebException e)
			{
				resultado = "N";
			}
			
			if (resultado=="N")
			{
				try
				{
					fichero= "TipoIncidencias.txt" ;
					relativo = ftpDirectorio ; 
					absoluto = relativo + "/" + fichero; 

					FtpWebRequest ftp = (FtpWebRequest)WebRequest.Create(absoluto);
					ftp.Credentials = new NetworkCredential(ftpUser, ftpPassword);
					ftp.KeepAlive = true;
					ftp.UseBinary = true;
					ftp.Method = WebRequestMethods.Ftp.DownloadFile;

					FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
					Stream stream = response.GetResponseStream();
					FileStream outfile = new FileStream(Nombre_Fichero, FileMode.Create);    
					
					while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						for(int i=0; i< read; i++){
							outfile.WriteByte(buffer[i]);
						}
					}

					outfile.Close();
					response.Close();
					ftp.Abort();

				}
				catch (WebException e)
				{
				}
			}

			
		}

		/// <summary>
		/// Downloads the plate's load list into the local Cargas.xml, reading it from
		/// ftpDirectorioOut + plate + "/Cargas.xml", so plate "1234ABC" gives
		/// ".../out/1234ABC/Cargas.xml". A WebException is swallowed and the earlier local copy
		/// stays in use.
		/// </summary>
		private void Cargar_Expedientes_Web()
		{
			byte[] buffer = new byte[2048];
			int read = 0; 
			
			string fichero = "Cargas.xml";
			string relativo = "";
			TextView matri = FindViewById<TextView>(Resource.Id.textViewMatricula);
			relativo = ftpDirectorioOut + matri.Text;
			string absoluto = relativo + "/" + fichero; 

			String Nombre_Fichero = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			Nombre_Fichero = Path.Combine(Nombre_Fichero, "Cargas.xml");

			try
			{
				
				FtpWebRequest ftp = (FtpWebRequest)WebRequest.Create(absoluto);
				ftp.Credentials = new NetworkCredential(ftpUser, ftpPassword);
				ftp.KeepAlive = true;
				ftp.UseBinary = true;
				ftp.Method = WebRequestMethods.Ftp.DownloadFile;

				FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
				Stream stream = response.GetResponseStream();
				FileStream outfile = new FileStream(Nombre_Fichero, FileMode.Create);    
				
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					for(int i=0; i< read; i++){
						outfile.WriteByte(buffer[i]);
					}
				}

				outfile.Close();
				response.Close();
				ftp.Abort();
			}
			catch (WebException e)
			{
			}


		}

		/// <summary>
		/// The arrows are hidden at the first and last sub-folder by Mostrar_Datos_Expediente,
		/// which keeps these steps within 1 to Tope_Subcarpetas.
		/// </summary>
		private void btnSiguienteSubcarpeta_Click(object sender, EventArgs e)
		{
			Subcarpeta_Actual++;

			Mostrar_Datos_Expediente();
		}
		private void btnAnteriorSubcarpeta_Click(object sender, EventArgs e)
		{
			Subcarpeta_Actual--;
			Mostrar_Datos_Expediente();
		}

		/// <summary>
		/// Sends a status for the selected load once a load and a plate are both present. The pager
		/// page number is used as the state code. Page 7 starts the CMR photo flow instead, which
		/// ends by sending state "8".
		/// </summary>
		private void btnEnviar_Click(object sender, EventArgs e)
		{
			ViewPager viewE;
			
			if (Expediente_Seleccionado == "") {
				Mostrar_Alarma(mensaje6);
			} else {
				TextView Matri = FindViewById<TextView>(Resource.Id.textViewMatricula);
				if (Matri.Text == "")
				{
					Mostrar_Alarma(mensaje12);
				} else {
					viewE = FindViewById<ViewPager>(Resource.Id.viewpager);
					if(viewE.CurrentItem.ToString() == "7")
					{
						TomarFotoCMR();
					}
					else
					{
						indicadorEspera = new ProgressDialog(this);
						indicadorEspera.SetMessage(mensaje7);
						indicadorEspera.Indeterminate = true;
						indicadorEspera.Show();
						indicadorEspera.SetCanceledOnTouchOutside(false);
						indicadorEspera.SetCancelable(false);
						new Thread(new ThreadStart(delegate
						{
							RunOnUiThread(async () => {
								await Task.Delay(50);
								// CurrentItem is read when the posted lambda runs, which is after
								// the dialog is shown and the delay has passed.
								await crearXml(viewE.CurrentItem.ToString());
								indicadorEspera.Dismiss();
								});
						})).Start();
					}
				}
			}		
		}

		/// <summary>
		/// Captures to a new GUID-named jpg in App._dir; App._file is shared static state that
		/// OnActivityResult reads back for FOTO_CMR and RECORTAR_CMR.
		/// </summary>
		private void TomarFotoCMR()
		{
			var intent = new Intent(MediaStore.ActionImageCapture);
			
			App._file = new Java.IO.File(App._dir, String.Format("myPhoto_{0}.jpg", Guid.NewGuid()));
			intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(App._file));
				
			StartActivityForResult(intent, FOTO_CMR);

		}
		
		/// <summary>
		/// Same capture as TomarFotoCMR, started under request code 99.
		/// </summary>
		private void TomarFoto()
		{
			
			var intent = new Intent(MediaStore.ActionImageCapture);
			
			App._file = new Java.IO.File(App._dir, String.Format("myPhoto_{0}.jpg", Guid.NewGuid()));
			intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(App._file));
				
			StartActivityForResult(intent, 99);

		}
		
		
		
		/// <summary>
		/// Opens the incident screen with the load and the last coordinates; a Result.Ok return
		/// triggers Leer_Valores_Defecto.
		/// </summary>
		private void btnIncidencia_Click(object sender, EventArgs e)
		{
			if (Expediente_Seleccionado == "") {
				Mostrar_Alarma(mensaje6);
			} else {
				TextView Matri = FindViewById<TextView>(Resource.Id.textViewMatricula);
				if (Matri.Text == "")
				{
					Mostrar_Alarma(mensaje12);
				} else {
				
					
					Intent Incidenciaf = new Intent(this, typeof(IncidenciaF));
					Incidenciaf.PutExtra("Expediente_Seleccionado" , Expediente_Seleccionado);
					Incidenciaf.PutExtra("Ultima_Latitud" , Ultima_Latitud);
					Incidenciaf.PutExtra("Ultima_Longitud" , Ultima_Longitud);
					StartActivityForResult(Incidenciaf, GRABAR_INCIDENCIA);

				}
			}
		}
		
		/// <summary>
		/// Opens the notes screen for the selected load; no result is expected.
		/// </summary>
		private void btnNotas_Click(object sender, EventArgs e)
		{
			if (Expediente_Seleccionado == "") {
				Mostrar_Alarma(mensaje6);
			} else {
				TextView Matri = FindViewById<TextView>(Resource.Id.textViewMatricula);
				if (Matri.Text == "")
				{
					Mostrar_Alarma(mensaje12);
				} else {
				
					
					Intent Noticaf = new Intent(this, typeof(Notasf));
					Noticaf.PutExtra("Expediente_Seleccionado" , Expediente_Seleccionado);
					this.StartActivity(Noticaf);

				}
			}
		}
		

		/// <summary>
		/// Handles the spinner's item selection: it makes the chosen load current and resets the
		/// sub-folder state. It hides the navigation and saves the choice to UltimoExpediente.ini
		/// so that Leer_Valores_Defecto restores it on the next start. It then redraws the details,
		/// and also runs for selections that the code makes on the spinner.
		/// </summary>
		private void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
		
			Spinner s = (Spinner)sender;

			Expediente_Seleccionado = String.Format("{0}", s.GetItemAtPosition(e.Position));
			
			Subcarpeta_Actual = 0;
			Tope_Subcarpetas = 0;
			ImageButton botonSiguienteSubcarpeta = FindViewById<ImageButton>(Resource.Id.imageButtonSiguienteSubcarpeta);
			ImageButton botonAnteriorSubcarpeta = FindViewById<ImageButton>(Resource.Id.imageButtonAnteriorSubcarpeta);
			TextView t15 = FindViewById<TextView>(Resource.Id.textViewLugar);
			LinearLayout lineaDatos = FindViewById<LinearLayout>(Resource.Id.linearLayout2);
			t15.Visibility = ViewStates.Invisible;
			
			botonSiguienteSubcarpeta.Visibility = ViewStates.Invisible;
			botonAnteriorSubcarpeta.Visibility = ViewStates.Invisible;
			lineaDatos.Visibility = ViewStates.Gone;

			//Escribo fichero con el ultimo expediente seleccionado
			String Nombre_Fichero = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			Nombre_Fichero = Path.Combine(Nombre_Fichero, "UltimoExpediente.ini");
			
			StreamWriter outfile = new StreamWriter(Nombre_Fichero,false); 
			outfile.WriteLine(Expediente_Seleccionado);
			outfile.Close();
			
			
			Mostrar_Datos_Expediente();
		}

		/// <summary>
		/// Redraws the current load: it reloads the state flags and the pager, fills the fields
		/// from Cargas.xml and then CargasCB.xml, and handles sub-folders. Files are keyed by the
		/// load id, or by "id_N" for sub-folder N. For load "E1", sub-folder 2, the page index is
		/// in E1_2.ini and the flags are in E1_2.ini_Estados.ini, the same names enviarArchivoFtp
		/// writes.
		/// </summary>
		void Mostrar_Datos_Expediente()
		{
			string nombre = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			string expediente = Expediente_Seleccionado;
			if (Subcarpeta_Actual != 0) {
				expediente = expediente + "_" + Subcarpeta_Actual.ToString();
			}

			nombre = Path.Combine(nombre, expediente + ".ini");
			string Nombre_Fichero_Estados = "";
			string Estados = "";
			string texto2 = "";
			
			
			Nombre_Fichero_Estados = "" + nombre + "_Estados.ini";
			if (File.Exists(Nombre_Fichero_Estados))
			{
				StreamReader sr = new StreamReader(Nombre_Fichero_Estados);
				Estados = sr.ReadLine();
				sr.Close();
				sr.Dispose();
			}

			// Pads and trims to exactly nine flags: "101" becomes "1010000000000" and then
			// "101000000", and a missing file gives "000000000".
			Estados = Estados + "0000000000";
			Estados = Estados.Substring(0, 9);
			Estados_Expediente_Seleccionado = Estados;
			
			texto2 = "0";
			int indi_catalogo = 0;
			
			
			ViewPager  viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
			// A new adapter is created so that the pages reflect the flags of this load or
			// sub-folder.
			catalogoBotones = new CatalogoBotones();
			viewPager.Adapter = new AdaptadorCatalogoBotones(this,catalogoBotones,Idioma,Estados_Expediente_Seleccionado);
			
			TextView t1 = FindViewById<TextView>(Resource.Id.textView3);
			TextView t2 = FindViewById<TextView>(Resource.Id.textView4);
			TextView t3 = FindViewById<TextView>(Resource.Id.textView5);
			TextView t4 = FindViewById<TextView>(Resource.Id.textView6);
			TextView t5 = FindViewById<TextView>(Resource.Id.textView7);
			TextView t6 = FindViewById<TextView>(Resource.Id.textView8);
			TextView t7 = FindViewById<TextView>(Resource.Id.textView9);
			TextView t8 = FindViewById<TextView>(Resource.Id.textView10);
			TextView t9 = FindViewById<TextView>(Resource.Id.textView11);
			TextView t10 = FindViewById<TextView>(Resource.Id.textView12);
			TextView t11 = FindViewById<TextView>(Resource.Id.textView13);						
			TextView t12 = FindViewById<TextView>(Resource.Id.textView14);

			t1.Text = "";
			t2.Text = "";
			t3.Text = "";			
			t4.Text = "";			
			t5.Text = "";
			t6.Text = "";
			t7.Text = "";
			t8.Text = "";
			t9.Text = "";
			t10.Text = "";
			t11.Text = "";						
			t12.Text = "";

			// The notes button becomes visible only when at least one of obser1 to obser6 is
			// non-empty for the matching load.
			Button botonObservaciones = FindViewById<Button>(Resource.Id.btnnotas);
			botonObservaciones.Visibility = ViewStates.Invisible;
			
			ImageButton botonSiguienteSubcarpeta = FindViewById<ImageButton>(Resource.Id.imageButtonSiguienteSubcarpeta);
			ImageButton botonAnteriorSubcarpeta = FindViewById<ImageButton>(Resource.Id.imageButtonAnteriorSubcarpeta);
			TextView t15 = FindViewById<TextView>(Resource.Id.textViewLugar);
			LinearLayout lineaDatos = FindViewById<LinearLayout>(Resource.Id.linearLayout2);
			
			
			// Two passes over the same tags: the plate's Cargas.xml and then CargasCB.xml, the
			// single-load file from a barcode lookup. A match in the second file overwrites the
			// first. Any exception, such as a missing file or missing tag, ends only that pass and
			// skips its page-index read.
			for (int k =0; k < 2; k++) {
				try {
					String Nombre_Fichero = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
					if (k == 0) {
						Nombre_Fichero = Path.Combine(Nombre_Fichero, "Cargas.xml");
					}
					if (k == 1) {
						Nombre_Fichero = Path.Combine(Nombre_Fichero, "CargasCB.xml");
					}
					
					XmlDocument Expedientes_Xml = new XmlDocument();
					Expedientes_Xml.Load(Nombre_Fichero);
					XmlElement columna_nodo;
					for (int i = 0; i < Expedientes_Xml.GetElementsByTagName("carga").Count; i++) {
						columna_nodo = (XmlElement)Expedientes_Xml.GetElementsByTagName("carga")[i];
						string c = columna_nodo.GetElementsByTagName("expediente")[0].InnerText;
						
						if (c == Expediente_Seleccionado) {
							
							t1.Text = columna_nodo.GetElementsByTagName("origen1")[0].InnerText;
							t2.Text = columna_nodo.GetElementsByTagName("origen2")[0].InnerText;
							t3.Text = columna_nodo.GetElementsByTagName("origen3")[0].InnerText;
							t6.Text = columna_nodo.GetElementsByTagName("destino1")[0].InnerText;
							t7.Text = columna_nodo.GetElementsByTagName("destino2")[0].InnerText;
							t8.Text = columna_nodo.GetElementsByTagName("destino3")[0].InnerText;
							t4.Text = columna_nodo.GetElementsByTagName("bultos")[0].InnerText + " " + columna_nodo.GetElementsByTagName("tcarga")[0].InnerText + " " + columna_nodo.GetElementsByTagName("marcas")[0].InnerText;
							t5.Text = columna_nodo.GetElementsByTagName("refcli")[0].InnerText;
							t9.Text = columna_nodo.GetElementsByTagName("fechasalida")[0].InnerText;
							t10.Text = columna_nodo.GetElementsByTagName("horasalida")[0].InnerText;
							t11.Text = columna_nodo.GetElementsByTagName("fechallegada")[0].InnerText;
							t12.Text = columna_nodo.GetElementsByTagName("horallegada")[0].InnerText;
							
							if (columna_nodo.GetElementsByTagName("obser1")[0].InnerText != "")
							{
								botonObservaciones.Visibility = ViewStates.Visible;
							}
							if (columna_nodo.GetElementsByTagName("obser2")[0].InnerText != "")
							{
								botonObservaciones.Visibility = ViewStates.Visible;
							}
							if (columna_nodo.GetElementsByTagName("obser3")[0].InnerText != "")
							{
								botonObservaciones.Visibility = ViewStates.Visible;
							}
							if (columna_nodo.GetElementsByTagName("obser4")[0].InnerText != "")
							{
								botonObservaciones.Visibility = ViewStates.Visible;
							}
							if (columna_nodo.GetElementsByTagName("obser5")[0].InnerText != "")
							{
								botonObservaciones.Visibility = ViewStates.Visible;
							}
							if (columna_nodo.GetElementsByTagName("obser6")[0].InnerText != "")
							{
								botonObservaciones.Visibility = ViewStates.Visible;
							}
							
							
							
							// Each sub-folder sets the counter text, such as "2 / 3", and shows
							// the arrows, hiding "previous" at 1 and "next" at the last one. A
							// value of 0 is raised to 1, so a load with sub-folders always shows
							// one of them.
							for (int j = 0; j < columna_nodo.GetElementsByTagName("subcarpeta").Count; j++) {
								if (Subcarpeta_Actual == 0) {
									Subcarpeta_Actual = 1;
								}
								Tope_Subcarpetas = columna_nodo.GetElementsByTagName("subcarpeta").Count;
								t15.Visibility = ViewStates.Visible;
								botonSiguienteSubcarpeta.Visibility = ViewStates.Visible;
								botonAnteriorSubcarpeta.Visibility = ViewStates.Visible;
								lineaDatos.Visibility = ViewStates.Visible;
								
								t15.Text = Subcarpeta_Actual.ToString() + " / " + Tope_Subcarpetas.ToString();
								if (Subcarpeta_Actual == 1) {
									botonAnteriorSubcarpeta.Visibility = ViewStates.Invisible;
								}
								if (Subcarpeta_Actual == Tope_Subcarpetas) {
									botonSiguienteSubcarpeta.Visibility = ViewStates.Invisible;
								}
								
								
								XmlElement subcolumna_nodo;
								subcolumna_nodo = (XmlElement)columna_nodo.GetElementsByTagName("subcarpeta")[j];
								string s = subcolumna_nodo.GetElementsByTagName("expediente")[0].InnerText;
								
								// Sub-folder ids are the parent id, a comma and the number padded
								// to three digits: parent "E1" at sub-folder 2 matches "E1,002",
								// whose fields then replace the parent's.
								if (s == c + "," + Subcarpeta_Actual.ToString("000")) {
									
									t1.Text = subcolumna_nodo.GetElementsByTagName("origen1")[0].InnerText;
									t2.Text = subcolumna_nodo.GetElementsByTagName("origen2")[0].InnerText;
									t3.Text = subcolumna_nodo.GetElementsByTagName("origen3")[0].InnerText;
									t6.Text = subcolumna_nodo.GetElementsByTagName("destino1")[0].InnerText;
									t7.Text = subcolumna_nodo.GetElementsByTagName("destino2")[0].InnerText;
									t8.Text = subcolumna_nodo.GetElementsByTagName("destino3")[0].InnerText;
									t4.Text = subcolumna_nodo.GetElementsByTagName("bultos")[0].InnerText + " " + subcolumna_nodo.GetElementsByTagName("tcarga")[0].InnerText + " " + subcolumna_nodo.GetElementsByTagName("marcas")[0].InnerText;
									t5.Text = subcolumna_nodo.GetElementsByTagName("refcli")[0].InnerText;
									t9.Text = subcolumna_nodo.GetElementsByTagName("fechasalida")[0].InnerText;
									t10.Text = subcolumna_nodo.GetElementsByTagName("horasalida")[0].InnerText;
									t11.Text = subcolumna_nodo.GetElementsByTagName("fechallegada")[0].InnerText;
									t12.Text = subcolumna_nodo.GetElementsByTagName("horallegada")[0].InnerText;

								}
							}
						}
					}
					// The key is rebuilt here because the loop above may have changed
					// Subcarpeta_Actual from 0 to 1; the flag file read earlier used the value
					// from before the loop.
					string Nombre_Fichero_UE = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
					string expediente2 = Expediente_Seleccionado;
					if (Subcarpeta_Actual != 0) {
						expediente2 = expediente2 + "_" + Subcarpeta_Actual.ToString();
					}

					Nombre_Fichero_UE = Path.Combine(Nombre_Fichero_UE, expediente2 + ".ini" );
					StreamReader sr = new StreamReader(Nombre_Fichero_UE);
					texto2 = sr.ReadLine() ;
					sr.Close();
					sr.Dispose();
					
					// The stored page is the last page sent, so the next page is shown: saved "3"
					// gives 4, capped at NumPaginas. A missing file or non-numeric text throws and
					// keeps the earlier value.
					indi_catalogo = int.Parse(texto2) ;
					indi_catalogo++;
					if (indi_catalogo > catalogoBotones.NumPaginas)
					{
						indi_catalogo = catalogoBotones.NumPaginas;
					}
				}
				catch (Exception ex)
				{
				}
			}
			// The pager goes to the first page and then to the computed one, so with no saved page
			// it rests on page 0.
			viewPager.SetCurrentItem( 0 ,true);
			viewPager.SetCurrentItem( indi_catalogo ,true);
			
		}
		
		protected override void OnResume(){
			base.OnResume();
			
			// Asks for the scanner library's runtime permissions on every resume while any of them
			// is still missing.
			if(PermissionsHandler.NeedsPermissionRequest(this))
				PermissionsHandler.RequestPermissionsAsync(this);
		}

		/// <summary>
		/// Drops the first two characters of the scanned text and treats the rest as a load id or
		/// client reference: "XXE1" gives "E1". Exactly two characters give "", which
		/// CargarExpedientes treats as no new id. A null or shorter result shows mensaje9.
		/// </summary>
		void HandleScanResult(ZXing.Result result)
		{
			string msg = "";
			string msg2 = "";
			if (result != null && !string.IsNullOrEmpty(result.Text) && result.Text.Length >= 2)
			{
				msg2 = result.Text;
				msg2 = msg2.Substring(2);
				msg = mensaje8 +  msg2 ;
				CargarExpedientes(msg2);
			}
			else
				msg = mensaje9;
			// The toast is posted to the UI thread.
			RunOnUiThread(() => Toast.MakeText(this, msg, ToastLength.Short).Show());
		}
		
		
		/// <summary>
		/// Accepts only a bare file name: "a/b" fails because GetFileName returns "b", and ".",
		/// ".." and names with invalid file-name characters also fail. The id is later used in a
		/// remote file name.
		/// </summary>
		private static bool EsNombreFichero(string nombre)
		{
			return nombre == Path.GetFileName(nombre) && nombre != "." && nombre != ".."
				&& nombre.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
		}
		
		/// <summary>
		/// Rebuilds the spinner from the local Cargas.xml for the current plate. A load is listed
		/// when it has no pin element, an empty pin, or a pin equal to PIN. NuevoExpediente is
		/// matched against each listed load's id or client reference to pick the selection. An id
		/// that matches nothing and is a valid file name is added and looked up in a single-load
		/// file on the server.
		/// </summary>
		protected void CargarExpedientes(string NuevoExpediente)
		{
			TextView Matricula = FindViewById<TextView>(Resource.Id.textViewMatricula);
			if (Matricula.Text == "")
			{	
				return;
			}
			
			
			int selected = -1;
			int i = -1;
			bool ya_existe = false;
			ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Resource.Layout.spinner_item);
			adapter.SetDropDownViewResource(Resource.Layout.spinner_item);
			
			
			try {
				String Nombre_Fichero = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				Nombre_Fichero = Path.Combine(Nombre_Fichero, "Cargas.xml");
				if (File.Exists(Nombre_Fichero)) {
					XmlDocument Expedientes_Xml = new XmlDocument();
					Expedientes_Xml.Load(Nombre_Fichero);
					XmlElement columna_nodo;
					for (int l = 0; l < Expedientes_Xml.GetElementsByTagName("carga").Count; l++) {
						columna_nodo = (XmlElement)Expedientes_Xml.GetElementsByTagName("carga")[l];
						// InnerXml returns the element's markup, so characters escaped in the XML
						// stay escaped in the spinner and in the comparisons below.
						string expe = columna_nodo.GetElementsByTagName("expediente")[0].InnerXml;
						string  clien = columna_nodo.GetElementsByTagName("refcli")[0].InnerXml;
						string pinCarga = "";
						if (columna_nodo.GetElementsByTagName("pin").Count > 0) {
							pinCarga = columna_nodo.GetElementsByTagName("pin")[0].InnerXml;
						}
						if (pinCarga == "" || pinCarga == PIN) {
							// i counts only listed loads, so selected is an index in the adapter
							// and not in the XML.
							i++;
							adapter.Add(expe);
							if (NuevoExpediente != "") {
								if (NuevoExpediente == expe || NuevoExpediente == clien) {
									ya_existe = true;
									selected = i;
								}
							}
						}
					}
				}
			} catch (Exception ex) {
				// Any parse or read error is shown in full in an alert, and the spinner keeps
				// whatever loads were added before the error.
				Mostrar_Alarma(ex.ToString());
			}

			if (NuevoExpediente != "") {
				if (!ya_existe && EsNombreFichero(NuevoExpediente)) {
					// An unknown but valid id is added at the end and selected, so a scanned code
					// shows up even before its data is downloaded.
					adapter.Add(NuevoExpediente);
					selected = adapter.Count -1;
				}
			}
			
			Spinner spinner = FindViewById<Spinner>(Resource.Id.spinner2);
			
			// Removing the handler before adding it keeps exactly one subscription across repeated
			// calls.
			spinner.ItemSelected -= new EventHandler<AdapterView.ItemSelectedEventArgs>(spinner_ItemSelected);
			spinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spinner_ItemSelected);
			spinner.Adapter = adapter;

			if (selected != -1) //Si no se ha añadido un nuevo expediente al spinner no hago foco sobre ninguno
			{
				spinner.SetSelection(selected);
			}
			
			// Downloads "<id>.xml" from a sub-folder of ftpDirectorio into CargasCB.xml, the
			// second file Mostrar_Datos_Expediente searches. Only after a successful download does
			// the id become the saved, displayed load.
			if (NuevoExpediente != "") {
				if (!ya_existe && EsNombreFichero(NuevoExpediente)) {
					string resultado;
					byte[] buffer = new byte[2048];
					int read = 0; 
					
					string fichero= NuevoExpediente + ".xml";
					string relativo = ftpDirectorio + "/Obsalia";
					string absoluto = relativo + "/" + fichero; 

					String Nombre_Fichero = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
					Nombre_Fichero = Path.Combine(Nombre_Fichero, "CargasCB.xml");

					try
					{
						
						FtpWebRequest ftp = (FtpWebRequest)WebRequest.Create(absoluto);
						ftp.Credentials = new NetworkCredential(ftpUser, ftpPassword);
						ftp.KeepAlive = true;
						ftp.UseBinary = true;
						ftp.Method = WebRequestMethods.Ftp.DownloadFile;

						FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
						Stream stream = response.GetResponseStream();
						FileStream outfile = new FileStream(Nombre_Fichero, FileMode.Create);    
						
						while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
						{
							for(int l=0; l< read; l++){
								outfile.WriteByte(buffer[l]);
							}
						}

						outfile.Close();
						response.Close();
						ftp.Abort();
						resultado = "S";
					}
					catch (WebException e)
					{
						resultado = "N";
					}
					
					if (resultado == "S")
					{	
						Expediente_Seleccionado= NuevoExpediente;
					
						

						//Escribo fichero con el ultimo expediente seleccionado
						String Nombre_Fichero_UE = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
						Nombre_Fichero_UE = Path.Combine(Nombre_Fichero_UE, "UltimoExpediente.ini");
						
						StreamWriter outfile = new StreamWriter(Nombre_Fichero_UE,false); 
						outfile.WriteLine(Expediente_Seleccionado);
						outfile.Close();
						
						Mostrar_Datos_Expediente();
					}
					
				}
			}
		}
		
		/// <summary>
		/// Builds the status XML for a state code and uploads it. Codes "0" to "8" map to Spanish
		/// descriptions, such as "3" to "Salida", and any other code leaves the description empty.
		/// A sub-folder number is added in brackets, such as "Salida (2)". The awaited delays hand
		/// control back to the UI loop between steps while the wait dialog is up.
		/// </summary>
		private async Task crearXml(String Estado){
			await Task.Delay(50);
			string texto = "";
			if(Estado == "0")
				{texto = "En lugar de carga";}
			if(Estado == "1")
				{texto = "Inicio de la carga";}
			if(Estado == "2")
				{texto = "Fin de la carga";}
			if(Estado == "3")
				{texto = "Salida";}
			if(Estado == "4")
				{texto = "En lugar de descarga";}
			if(Estado == "5")
				{texto = "Inicio de la descarga";}
			if(Estado == "6")
				{texto = "Fin de la descarga";}
			if(Estado == "7")
				{texto = "Incidencia";}
			if(Estado == "8")
				{texto = "CMR";}
				
			if (Subcarpeta_Actual != 0) {
				texto = texto + " (" + Subcarpeta_Actual.ToString() + ")";
			}
			
			await Task.Delay(50);
			TextView Matricula = FindViewById<TextView>(Resource.Id.textViewMatricula);
			// Local time as yyyyMMddHHmmss; it is both the local and the remote file name, so two
			// sends in the same second reuse one name.
			string fechaHora = System.DateTime.Now.Year.ToString("0000") + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") + System.DateTime.Now.Hour.ToString("00") + System.DateTime.Now.Minute.ToString("00") + System.DateTime.Now.Second.ToString("00") ;

			
			string Nombre_Fichero = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			Nombre_Fichero = Path.Combine(Nombre_Fichero, fechaHora + ".xml");

			
			await Task.Delay(50);
			try{

				await Task.Delay(50);
				// A same-second leftover file is deleted before XmlWriter creates the new one.
				if (File.Exists(Nombre_Fichero)){
					Java.IO.File file = new Java.IO.File(Nombre_Fichero);
						bool deleted = file.Delete();
				}

				XmlWriterSettings settings = new XmlWriterSettings();
				
				await Task.Delay(50);
				
				settings.Indent = true;
				XmlWriter writer = XmlWriter.Create(Nombre_Fichero, settings);
				
				// Writes a standalone document with one Cabecera element: plate, load, state code,
				// description, coordinates, timestamp and empty observations.
				writer.WriteStartDocument(true);
				writer.WriteStartElement("Cabecera");
				writer.WriteElementString("matricula", Matricula.Text);
				writer.WriteElementString("expediente", Expediente_Seleccionado);
				writer.WriteElementString("estado", Estado);
				writer.WriteElementString("descripcion", texto);
				writer.WriteElementString("latitud", Ultima_Latitud );
				writer.WriteElementString("longitud", Ultima_Longitud );
				writer.WriteElementString("fecha", fechaHora );
				writer.WriteElementString("observaciones", "");
				
				writer.WriteEndElement();
				writer.Flush();

				
				
				await Task.Delay(50);
				writer.Close();
				await Task.Delay(50);
				
				// The upload runs on a pool thread; enviarArchivoFtp handles its own errors, so
				// this await does not throw for a failed upload.
				await Task.Run(() => enviarArchivoFtp(Nombre_Fichero,fechaHora,".xml",Estado));

				await Task.Delay(50);
				// After a CMR send the saved selection is blanked, whether or not the upload
				// itself succeeded, so the next start begins with no load selected.
				if (Estado == "8") {
					//Escribir fichero UltimoExpediente.ini en blanco
					String Nombre_Fichero_UEP = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
					Nombre_Fichero_UEP = Path.Combine(Nombre_Fichero_UEP, "UltimoExpediente.ini");
					StreamWriter sr = new StreamWriter(Nombre_Fichero_UEP,false); 
					sr.WriteLine("");
					sr.Close();
					sr.Dispose();
				}
				
			}catch (Exception ex){
				// Only failures while building the XML reach this alert, which shows mensaje10.
				AlertDialog.Builder alerta = new AlertDialog.Builder(this);
				alerta.SetTitle("WelroLia");
				alerta.SetMessage(mensaje10);
				alerta.SetPositiveButton("Ok", delegate(object senderAlert, DialogClickEventArgs args) {
				});
				alerta.Show();
			}
			
			
		}
		
		/// <summary>
		/// Uploads a local file to ftpDirectorioIn + plate + "/" + fechaHora + extension and, on
		/// success, updates the local bookkeeping. It writes UltimoEnvio.ini and the status line,
		/// stores the pager page in the load's ini file, sets the sent state's flag, and advances
		/// the pager. It runs on a pool thread, so UI changes go through RunOnUiThread. An empty
		/// Estado, as for the CMR photo, skips the flag update.
		/// </summary>
		public void enviarArchivoFtp(String Nombre_Fichero, string fechaHora, string extension ,string Estado) 
		{
					String Fichero = fechaHora + extension;
					
					string absoluto = "";
					TextView matri = FindViewById<TextView>(Resource.Id.textViewMatricula);
					absoluto = ftpDirectorioIn + matri.Text;
					string destino = absoluto + "/" + Fichero;
					
					// Creamos el objeto de la clase FtpWebRequest
					FtpWebRequest ftp = (FtpWebRequest)WebRequest.Create(destino);
					ftp.Credentials = new NetworkCredential(ftpUser, ftpPassword);
					// Establecemos la propiedad KeepAlive a true para que la conexión no se cierre
					// al concluir
					// cada llamada.
					ftp.KeepAlive = true;
					ftp.UseBinary = true;
					// Los métodos de envío de archivos son STOR y APPE. Con este último permitimos
					//escribir al
					// final de los archivos existentes concatenando con los que estamos enviando. Ideal
					//para
					// reanudar una carga que haya sufrido problemas de conexión.
					ftp.Method = WebRequestMethods.Ftp.UploadFile;
					try {
					// Leemos el archivo mediante un buffer y lo escribimos en la corriente
					//de la solicitud
					// FTP para su transmisión.
					using (FileStream fs = File.OpenRead(Nombre_Fichero)) {
						// The whole file is read into one buffer sized to its length and written
						// to the request stream in a single call.
						byte[] buffer = new byte[fs.Length];
						fs.Read(buffer, 0, buffer.Length);
						
						fs.Close();
						Stream stream = ftp.GetRequestStream();
						stream.Write(buffer, 0, buffer.Length);
						stream.Close();
					}
						
						// Borramos el archivo original para que no se vuelva a reenviar por error
						//y sature la red.
						if (extension == ".xml") {
							Java.IO.File file = new Java.IO.File(Nombre_Fichero);
						bool deleted = file.Delete();
							
						}

						string Nombre_Fichero_UEnvio;
						string Nombre_Fichero_Expediente;
						string Fecha_Ultimo_Envio;

						//Escribo fichero UltimoEnvio.ini
						Nombre_Fichero_UEnvio = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
						Nombre_Fichero_UEnvio = Path.Combine(Nombre_Fichero_UEnvio, "UltimoEnvio.ini");
						StreamWriter sr = new StreamWriter(Nombre_Fichero_UEnvio,false); 
						// Send time as dd/MM/yyyy HH:mm:ss, the form Leer_Valores_Defecto shows
						// after mensaje5 on the next start.
						Fecha_Ultimo_Envio = System.DateTime.Now.Day.ToString("00") + "/" + System.DateTime.Now.Month.ToString("00") + "/" + System.DateTime.Now.Year.ToString("0000")
							+ " "
							+ System.DateTime.Now.Hour.ToString("00") + ":" + System.DateTime.Now.Minute.ToString("00") + ":" + System.DateTime.Now.Second.ToString("00") ;
						sr.WriteLine(Fecha_Ultimo_Envio); 
						sr.Close();
						sr.Dispose();

						Publicar_Estado(mensaje5 + Fecha_Ultimo_Envio);
						
						Nombre_Fichero_Expediente = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
						string expediente = Expediente_Seleccionado;
						if (Subcarpeta_Actual != 0) {
							expediente = expediente + "_" + Subcarpeta_Actual.ToString();
						}
						
						Nombre_Fichero_Expediente = Path.Combine(Nombre_Fichero_Expediente, expediente + ".ini" );
						StreamWriter sr1 = new StreamWriter(Nombre_Fichero_Expediente,false); 
						
						ViewPager  viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
						
						// Saves the page just sent for this load or sub-folder;
						// Mostrar_Datos_Expediente later reads it and shows the following page.
						sr1.WriteLine(viewPager.CurrentItem.ToString());
						sr1.Close();
						sr1.Dispose();
						
						if (Estado !="")
						{
							//Modifico el fichero .ini de estados con un uno en la posicion del estado recién enviado
							string Nombre_Fichero3 = "";
							string texto3 ="";
						    Nombre_Fichero3 = "" + Nombre_Fichero_Expediente + "_Estados.ini";
							if (File.Exists(Nombre_Fichero3))
							{
								StreamReader sr2 = new StreamReader(Nombre_Fichero3);
								texto3 = sr2.ReadLine();
								sr2.Close();
								sr2.Dispose();
							}

							// Marks the sent state in the nine-character flag string. For Estado
							// "3" and "000000000": Substring(0,3) "000" + "1" + Substring(4,5)
							// "00000" gives "000100000". Code 0 and code 8 are handled separately
							// because they have no prefix or no suffix. A non-numeric Estado
							// throws and reaches the catch below; other numbers outside 0 to 8
							// rewrite the file unchanged.
							texto3 = texto3 + "0000000000";
							texto3 = texto3.Substring(0, 9);
							
							int Posicion;
							Posicion = 0;
							Posicion = System.Convert.ToInt32(Estado);
							if (Posicion == 0)
							{
								texto3 = "1" + texto3.Substring(1,8);
							}
							if ((Posicion >= 1) && (Posicion <= 7))
							{
								texto3 = texto3.Substring(0, Posicion) + "1" + texto3.Substring(Posicion + 1, 8 - Posicion);
							}
							
							if (Posicion == 8)
							{
								texto3 = texto3.Substring(0, Posicion) + "1";
							}
							
							StreamWriter sr3 = new StreamWriter(Nombre_Fichero3,false); 
							sr3.WriteLine(texto3);
							sr3.Close();
							sr3.Dispose();
						}
						
						// The next page, capped at NumPaginas, is set on the UI thread; the redraw
						// that follows also moves the pager to the saved page + 1.
						int indi_catalogo = viewPager.CurrentItem;
						indi_catalogo++;
						if (indi_catalogo > catalogoBotones.NumPaginas)
						{
							indi_catalogo = catalogoBotones.NumPaginas;
						}

						RunOnUiThread(() => viewPager.SetCurrentItem(indi_catalogo ,true));
						
						RunOnUiThread(() => Mostrar_Datos_Expediente());

					}
					catch (Exception ex) {
						// The alert is built on the worker thread but shown on the UI thread, with
						// mensaje11 followed by the exception text.
						AlertDialog.Builder alerta = new AlertDialog.Builder(this);
						alerta.SetTitle("WelroLia");
						alerta.SetMessage(mensaje11 + ex.ToString());
						alerta.SetPositiveButton("Ok", delegate(object senderAlert, DialogClickEventArgs args) {
						});
						RunOnUiThread(() => alerta.Show());
					}
					

		}

		/// <summary>
		/// Posts a long toast to the UI thread, so it can be called from any thread.
		/// </summary>
		public void Mostrar_Mensaje(string Mensaje )
		{
			RunOnUiThread(() => Toast.MakeText(this, Mensaje, ToastLength.Long).Show());
		}

		/// <summary>
		/// Shows a modal alert with a single Ok button; it calls Show directly, so callers must be
		/// on the UI thread.
		/// </summary>
		public void Mostrar_Alarma(string Mensaje)
		{
			AlertDialog.Builder alerta = new AlertDialog.Builder(this);
			alerta.SetTitle("WelroLia");
			alerta.SetMessage(Mensaje);
			alerta.SetPositiveButton("Ok", delegate(object senderAlert, DialogClickEventArgs args) {
			});
			alerta.Show();
		}
		
		/// <summary>
		/// Updates the status line through RunOnUiThread so that the pool-thread upload code can
		/// call it.
		/// </summary>
		public void Publicar_Estado(string Estado){
			RunOnUiThread(() => { TextView Estad = FindViewById<TextView>(Resource.Id.TextViewEstado); Estad.Text = Estado; } );
		}

		#region ILocationListener implementation

		public void OnProviderEnabled(string provider)
		{
		}

		public void OnProviderDisabled(string provider)
		{
		}

		public void OnStatusChanged(string provider, Availability status, Bundle extras)
		{
		}

		/// <summary>
		/// Stores the fix as text; ToString follows the current culture, so the comma is replaced
		/// to always give a '.' decimal separator, turning "40,41" into "40.41".
		/// </summary>
		public void OnLocationChanged(Android.Locations.Location location)
		{
			Ultima_Longitud = location.Longitude.ToString();
			
			Ultima_Latitud = location.Latitude.ToString();

			Ultima_Longitud = Ultima_Longitud.Replace(",", ".");
			Ultima_Latitud = Ultima_Latitud.Replace(",", ".");
			Ultima_Lectura = System.DateTime.Now;

		}
		
		
		#endregion
		
		#region Fotos
 
       /// <summary>
       /// Points App._dir at an app-named folder under the shared Pictures directory and creates
       /// it, with any missing parents, when it does not exist.
       /// </summary>
       void CreateDirectoryForPictures()
       {
           App._dir = new Java.IO.File(
                Android.OS.Environment.GetExternalStoragePublicDirectory(
                    Android.OS.Environment.DirectoryPictures), "WelroLia");
           if (!App._dir.Exists())
           {
               App._dir.Mkdirs();
           }
       }
 
       /// <summary>
       /// True when at least one activity can handle ACTION_IMAGE_CAPTURE with the default
       /// category.
       /// </summary>
       bool IsThereAnAppToTakePictures()
       {
       	   Intent intent = new Intent(MediaStore.ActionImageCapture);
           IList<Android.Content.PM.ResolveInfo> availableActivities =
               this.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
           return availableActivities != null && availableActivities.Count > 0;
       }
		
		#endregion
		
		/// <summary>
		/// Reads a horizontal swipe over any registered view. A move to the right of more than 0.5
		/// px steps back a sub-folder, with a floor of 0; a move to the left steps forward, up to
		/// Tope_Subcarpetas. Stepping back from 1 gives 0, which Mostrar_Datos_Expediente raises to
		/// 1 again when the load has sub-folders. Returning true consumes every touch event on
		/// these views.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			LinearLayout lineaDatos = FindViewById<LinearLayout>(Resource.Id.linearLayout2);
			switch (e.Action) {
				case MotionEventActions.Down:
					Iniciox = e.GetX();
					break;
				case MotionEventActions.Move:
					break;
				case MotionEventActions.Up:
					Finx = e.GetX();
					if (Finx - Iniciox > 0.5) {
						Subcarpeta_Actual--;
						if (Subcarpeta_Actual < 0) {
							Subcarpeta_Actual = 0;
						}
						Mostrar_Datos_Expediente();
					}
					if (Iniciox - Finx > 0.5) {
						Subcarpeta_Actual++;
						if (Subcarpeta_Actual > Tope_Subcarpetas) {
							Subcarpeta_Actual = Tope_Subcarpetas;
						}
						Mostrar_Datos_Expediente();
					}
					break;
			}

			return true;
		}
	}
	
}
