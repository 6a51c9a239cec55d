/*
 * Records a road incident for the selected case file, attaches photos from the camera or the
 * gallery, and uploads everything by FTP. OnCreate reads the plate number, the language and the
 * incident types from small files in the app's personal folder. It also wires the buttons and
 * builds the remote upload folder from string resources. Photos gather in lista_fotos, which is
 * mirrored by the ListView. On send, an async chain first builds and uploads an XML header through
 * crearXml, then pushes each photo through enviarArchivoFtp, and finally closes the activity with
 * an Ok result.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Text;
using System.Threading;
using System.Xml;
using Android.App;
using Android.Content;
using Android.Content.PM;
using AlertDialog = Android.App.AlertDialog;
using Result = Android.App.Result;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Android.Provider;
using Android.Database;
using Android.Net;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using 	Android;


namespace WelroLia.Droid
{
	/// <summary>
	/// Locked to portrait. Every upload goes into a remote folder named after the plate shown in
	/// lblMatricula.
	/// </summary>
	[Activity(Label = "IncidenciaF",ScreenOrientation = ScreenOrientation.Portrait)]
	public class IncidenciaF : Activity
	{

		/// <summary>
		/// Holds the spinner's current text. It starts empty, so sending before the spinner fires
		/// ItemSelected fails validation.
		/// </summary>
		private String Incidencia_Seleccionada="";
		private String ftpUser;
		private String ftpPassword;
		/// <summary>
		/// Base remote path for uploads, ending in "/in/". The plate number and the file name are
		/// appended to it in enviarArchivoFtp.
		/// </summary>
		private String ftpDirectorioIn;
		private String ftpDirectorioOut;
		private string Ultima_Longitud="";
		private string Ultima_Latitud="";
		private string Expediente_Seleccionado="";
		/// <summary>
		/// Local paths of the photos waiting to be sent. The ListView adapter is rebuilt from this
		/// list after every change, so list positions and ListView positions match.
		/// </summary>
		private Android.Runtime.JavaList<string> lista_fotos = new Android.Runtime.JavaList<string>();
		private String uris;
		/// <summary>
		/// Index of the photo tapped in the ListView, or -1 when nothing is selected. EliminarFoto
		/// resets it to -1 after each removal.
		/// </summary>
		private int Foto_Seleccionada=-1;
		/// <summary>
		/// Folder of the last camera photo, with a trailing separator. It is joined to the renamed
		/// file name when the photo is added to the list.
		/// </summary>
		private String directorio_fotos = "";
		/// <summary>
		/// Created lazily on the first valid send and then reused by this activity instance.
		/// </summary>
		private ProgressDialog indicadorEspera;
		private String Idioma;
		/// <summary>
		/// The mensaje fields default to Spanish text. Cargar_Idioma overwrites them when the
		/// language file names a supported language.
		/// </summary>
		private String mensaje1="Ha surgido un problema al efectuar el envío de los datos. Asegúrese de que tiene cobertura y datos móviles activados e inténtelo más tarde. Si el problema persiste póngase en contacto con su proveedor.";
		private String mensaje2="Debe seleccionar un tipo de incidencia";
		private String mensaje3="Enviando datos al sistema remoto. Espere por favor ...";
		private String mensaje4="Ha surgido un problema al generar los datos para enviar. Inténtelo más tarde. Si el problema persiste póngase en contacto con su proveedor.";
		private String mensaje5="Ha surgido un problema al enviar las fotos al sistema remoto (2). Inténtelo más tarde. Si el problema persiste póngase en contacto con su proveedor.";
		private String mensaje6="Enviando datos... ";
		private String mensaje7="Ha surgido un problema al configurar los tipos de incidencias. ";
		private String mensaje8 ="Enviando foto ";
		private String mensaje9 = "Seleccionar foto";
		private String mensaje10 = "Ha surgido un problema al mover foto.";
		private String mensaje11 = " Seleccione incidencia ";


		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.incidenciasF);
			Window.AddFlags(WindowManagerFlags.KeepScreenOn);
			// The FTP credentials and the base folder come from string resources, not from user
			// input.
			ftpUser = GetString (Resource.String.FTPUsuario);
			ftpPassword = GetString (Resource.String.FTPPassword);
			var empresaFtp = GetString (Resource.String.cl);
			// Example: a base of "root/" and a company code of "X" give "root/X/in/".
			ftpDirectorioIn = GetString (Resource.String.FTPdirectorio)+empresaFtp+ "/in/";
			ftpDirectorioOut = GetString (Resource.String.FTPdirectorio)+empresaFtp+ "/out/";
			//Configuramos la barra de progreso
			var barra = FindViewById<ProgressBar>(Resource.Id.progressBarframeIn) ;
			barra.Max = 100;
			barra.Progress = 0;
			//Recuperamos los datos recibidos de la anterior actividad
			Ultima_Longitud = Intent.GetStringExtra ("Ultima_Longitud");
			Ultima_Latitud = Intent.GetStringExtra ("Ultima_Latitud");
			Expediente_Seleccionado = Intent.GetStringExtra ("Expediente_Seleccionado");
			Button btnfoto = FindViewById<Button>(Resource.Id.btnFoto); 
			Button btngaleria = FindViewById<Button>(Resource.Id.btnGaleria); 
			Button btneliminar = FindViewById<Button>(Resource.Id.btnEliminar);
			btnfoto.Click += TomarFoto;
			btngaleria.Click += AnadirGaleria;
			btneliminar.Click += EliminarFoto;
			Button btnEnviar = FindViewById<Button>(Resource.Id.btnEnviar);
			btnEnviar.Click += btnEnviar_Click;

			//Mostramos la matrícula desde el último logueo en lugar de la que acabamos de utilizar desde la actividad anterior
			var lblmatricula=FindViewById<TextView>(Resource.Id.lblMatricula);
			var lblestado=FindViewById<TextView>(Resource.Id.lblEstado);
			lblestado.Text="";
			var listView1 = FindViewById<ListView>(Resource.Id.listView1);
			listView1.ItemClick+=ListView1_ItemClick;


			//Vemos qué idioma tenemos instalado y mostramos la opción adecuada
			Leer_Valores_Defecto();
			// Must run before CargarIncidencias so that the spinner's placeholder (mensaje11) is
			// already in the chosen language.
			Cargar_Idioma ();
			//Configuramos el botón de menu
			var imgbtnMenu00 = FindViewById<ImageButton>(Resource.Id.btnMenu00);
			imgbtnMenu00.Click += btnMenu00_Click;
			//Cargamos los distintos tipos de incidencias
			CargarIncidencias ();
			// The pictures folder in App._dir is created only when some app can handle the
			// image-capture intent.
			if (IsThereAnAppToTakePictures ()) {
				CreateDirectoryForPictures ();
			}
		}
		/// <summary>
		/// Shows the first line of matricula.ini as the plate. Any read failure, such as a missing
		/// file, leaves the label empty, and uploads then go to a folder named with an empty plate.
		/// </summary>
		private void Leer_Valores_Defecto()
		{
			try
			{
				var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);  
				var filename = Path.Combine(documentsPath, "matricula.ini");
				StreamReader leerdeinterno = new StreamReader (filename);
				String matriculaval="";
				matriculaval = leerdeinterno.ReadLine();
				leerdeinterno.Close();
				leerdeinterno.Dispose();
				var lblmatricula=FindViewById<TextView>(Resource.Id.lblMatricula);
				lblmatricula.Text=matriculaval;
			}
			catch (System.Exception)
			{
				var lblmatricula=FindViewById<TextView>(Resource.Id.lblMatricula);
				lblmatricula.Text="";
			}
		}

		/// <summary>
		/// Relabels the controls and swaps every user message for the language code on the first
		/// line of idioma.ini.
		/// </summary>
		private void Cargar_Idioma()
		{
			Button btnfoto = FindViewById<Button>(Resource.Id.btnFoto); 
			Button btngaleria = FindViewById<Button>(Resource.Id.btnGaleria); 
			Button btneliminar = FindViewById<Button>(Resource.Id.btnEliminar);
			Button btnEnviar = FindViewById<Button>(Resource.Id.btnEnviar);
			TextView txtIncidencia = FindViewById<TextView>(Resource.Id.textView2);
			TextView txtObserv = FindViewById<TextView>(Resource.Id.textView4);
			try
			{
				// Preset so that a read failure still leaves a known value. The catch below also
				// resets it to "ES".
				Idioma = "ES";
				var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);  
				var filename = Path.Combine(documentsPath, "idioma.ini");
				StreamReader leerdeinterno = new StreamReader (filename);
				Idioma = leerdeinterno.ReadLine();
				leerdeinterno.Close();
				leerdeinterno.Dispose();
				// The checks are independent ifs. An unknown code matches none of them, so the
				// layout labels and the Spanish defaults stay on screen while Idioma keeps the
				// unknown code.
				if (Idioma == "ES") {
					txtIncidencia.Text = "Incidencia:";
					txtObserv.Text = "Observaciones";
					btnEnviar.Text = "ENVIAR INCIDENCIA";
					btnfoto.Text = "FOTO";
					btngaleria.Text = "GALERIA";
					btneliminar.Text = "ELIMINAR";
					mensaje1 = "Ha surgido un problema al efectuar el envío de los datos. Asegúrese de que tiene cobertura y datos móviles activados e inténtelo más tarde. Si el problema persiste póngase en contacto con su proveedor.";
					mensaje2 = "Debe seleccionar un tipo de incidencia";
					mensaje3 = "Enviando datos al sistema remoto. Espere por favor ...";
					mensaje4 = "Ha surgido un problema al generar los datos para enviar. Inténtelo más tarde. Si el problema persiste póngase en contacto con su proveedor.";
					mensaje5 = "Ha surgido un problema al enviar las fotos al sistema remoto (2). Inténtelo más tarde. Si el problema persiste póngase en contacto con su proveedor.";
					mensaje6 = "Enviando datos... ";
					mensaje7 = "Ha surgido un problema al configurar los tipos de incidencias. ";
					mensaje8 ="Enviando foto ";
					mensaje9 = "Seleccionar foto";
					mensaje10 = "Ha surgido un problema al mover foto.";
					mensaje11 = " Seleccione incidencia ";
				}
				if (Idioma == "FR")
				{
					txtIncidencia.Text = "Incident:";
					txtObserv.Text = "Observations";
					btnEnviar.Text = "ENVOYER INCIDENCE";
					btnfoto.Text = "PHOTO";
					btngaleria.Text = "GALERIE";
					btneliminar.Text = "ELIMINER";
					mensaje1 = "Un problème est survenu lors de l'envoi des données. Assurez-vous que vous avez activé les données mobiles et la couverture et réessayez plus tard. Si le problème persiste, contactez votre fournisseur";
					mensaje2 = "Vous devez sélectionner un type d'incidence";
					mensaje3="Envoi de données au système distant. Attendez s'il vous plaît ...";
					mensaje4="Un problème est survenu lors de la génération des données à envoyer. Réessayez plus tard Si le problème persiste, contactez votre fournisseur";
					mensaje5="Un problème est survenu lors de l'envoi des photos au système distant (2). Réessayez plus tard Si le problème persiste, contactez votre fournisseur. ";
					mensaje6 = "Envoi de données ...";
					mensaje7="Un problème est survenu lors de la configuration des types d'incidents.";
					mensaje8 ="Envoi de photo ";
					mensaje9 = "Choisir une photo";
					mensaje10 ="Un problème est survenu lors du déplacement de la photo.";
					mensaje11 = " Sélectionner l'incidence";
					
				}
				if (Idioma == "EN")
				{
					txtIncidencia.Text = "Incidence:";
					txtObserv.Text = "Remarks";
					btnEnviar.Text = "SEND INCIDENCE";
					btnfoto.Text = "PHOTO";
					btngaleria.Text = "GALLERY";
					btneliminar.Text = "REMOVE";
					mensaje1 = "A problem has occurred sending the data. Make sure you have activated mobile data and coverage and try later. If the problem persists, contact your provider";
					mensaje2 = "You must select an incidence type";
					mensaje3="Sending data to the remote system. Please wait ...";
					mensaje4="A problem has arisen when generating the data to send. Try again later If the problem persists, contact your provider.";
					mensaje5="A problem has arisen when sending the photos to the remote system (2). Try again later If the problem persists, contact your provider.";
					mensaje6 = "Sending data ... ";
					mensaje7="A problem has arisen when configuring the types of incidents.";
					mensaje8 ="Sending photo ";
					mensaje9 = "Select photo";
					mensaje10 ="A problem has arisen when moving photo.";
					mensaje11 = " Select incidence";
				}
				if (Idioma == "IT")
				{
					txtIncidencia.Text = "Incidenti:";
					txtObserv.Text = "Osservazioni";
					btnEnviar.Text = "Invia incidenza";
					btnfoto.Text = "Immagini";
					btngaleria.Text = "Galleria fotografica";
					btneliminar.Text = "Annulazioni";
					mensaje1 = "Si è verificato un problema durante l'invio dei dati. Assicurati di aver attivato i dati mobili e la copertura e riprova più tardi. Se il problema persiste, contatta il tuo fornitore.";
					mensaje2 = "Devi selezionare un tipo di incidenza";
					mensaje3="Invio di dati al sistema remoto. Per favore aspetta ...";
					mensaje4="Si è verificato un problema durante la generazione dei dati da inviare. Riprova più tardi Se il problema persiste, contatta il tuo fornitore.";
					mensaje5="Si è verificato un problema durante l'invio delle foto al sistema remoto (2). Riprova più tardi Se il problema persiste, contatta il tuo fornitore.";
					mensaje6 = "Invio di dati ...";
					mensaje7="Si è verificato un problema durante la configurazione dei tipi di incidenti.";
					mensaje8 ="Invio di foto";
					mensaje9 = "Seleziona foto";
					mensaje10 ="Un problema è sorto quando si sposta la foto.";
					mensaje11 = " Seleziona l'incidenza";
				}

				if (Idioma == "DE")
				{
					txtIncidencia.Text = "Inzidenz:";
					txtObserv.Text = "Bemerkungen ";
					btnEnviar.Text = "Einreichen";
					btnfoto.Text = "Bild";
					btngaleria.Text = "Fotogalerie";
					btneliminar.Text = "Abbrechen";
					mensaje1 = "Beim Senden der Daten ist ein Problem aufgetreten. Stellen Sie sicher, dass Sie die mobilen Daten und die Abdeckung aktiviert haben und versuchen Sie es später erneut. Wenn das Problem weiterhin besteht, wenden Sie sich an Ihren Anbieter.";
					mensaje2 = "Sie müssen einen Inzidenztyp auswählen";
					mensaje3="Senden von Daten an das Remote-System. Bitte warten ...";
					mensaje4="Beim Generieren der zu sendenden Daten ist ein Problem aufgetreten. Versuchen Sie es später noch einmal Wenn das Problem weiterhin besteht, wenden Sie sich an Ihren Anbieter.";
					mensaje5="Beim Senden der Fotos an das Remote-System (2) ist ein Problem aufgetreten. Versuchen Sie es später noch einmal Wenn das Problem weiterhin besteht, wenden Sie sich an Ihren Anbieter.";
					mensaje6 = "Daten senden ...";
					mensaje7="Bei der Konfiguration der Vorfalltypen ist ein Problem aufgetreten.";
					mensaje8 ="Foto senden";
					mensaje9 = "Wählen Sie ein Foto aus";
					mensaje10 ="Beim Verschieben eines Fotos ist ein Problem aufgetreten.";
					mensaje11 = " Wählen Sie die Häufigkeit aus";
				}
				if (Idioma == "RU")
				{
					txtIncidencia.Text = "Incidente:";
					txtObserv.Text = "Attentie";
					btnEnviar.Text = "Trimiteți incidența";
					btnfoto.Text = "Zdjecie";
					btngaleria.Text = "Galeria (zdiecia)";
					btneliminar.Text = "Usunac";
					mensaje1 = "A apărut o problemă la trimiterea datelor. Asigurați-vă că ați activat datele și acoperirea mobilă și că încercați mai târziu. Dacă problema persistă, contactați furnizorul.";
					mensaje2 = "Trebuie să selectați un tip de incidență";
					mensaje3="Trimiterea datelor către sistemul la distanță. Vă rugăm să așteptați ...";
					mensaje4="A apărut o problemă la generarea datelor de trimis. Încercați din nou mai târziu Dacă problema persistă, contactați furnizorul.";
					mensaje5="A apărut o problemă la trimiterea fotografiilor către sistemul la distanță (2). Încercați din nou mai târziu Dacă problema persistă, contactați furnizorul.";
					mensaje6 = "Trimiterea datelor ...";
					mensaje7="A apărut o problemă la configurarea tipurilor de incidente.";
					mensaje8 ="Trimiterea unei fotografii";
					mensaje9 = "Selectați fotografia";
					mensaje10 ="A apărut o problemă la deplasarea fotografiei.";
					mensaje11 = " Selectați incidența";
				}
				if (Idioma == "PO")
				{
					txtIncidencia.Text = "Obserwacje:";
					txtObserv.Text = "Uwagi";
					btnEnviar.Text = "Prześlij zapadalność";
					btnfoto.Text = "Zdjecie";
					btngaleria.Text = "Galeria (zdiecia)";
					btneliminar.Text = "Usunac";
					mensaje1 = "Wystąpił problem podczas wysyłania danych. Upewnij się, że aktywowałeś mobilne dane i zasięg i spróbuj później. Jeśli problem będzie się powtarzał, skontaktuj się z dostawcą.";
					mensaje2 = "Musisz wybrać typ zapadalności";
					mensaje3="Przesyłanie danych do zdalnego systemu. Proszę czekać ...";
					mensaje4="Wystąpił problem podczas generowania danych do wysłania. Spróbuj ponownie później Jeśli problem będzie się powtarzał, skontaktuj się z dostawcą.";
					mensaje5="Wystąpił problem podczas wysyłania zdjęć do systemu zdalnego (2). Spróbuj ponownie później Jeśli problem będzie się powtarzał, skontaktuj się z dostawcą.";
					mensaje6 = "Trimiterea datelor ...";
					mensaje7="Wystąpił problem podczas konfigurowania typów zdarzeń.";
					mensaje8 ="Wysyłam zdjęcie";
					mensaje9 = "Wybierz zdjęcie";
					mensaje10 ="Pojawił się problem podczas przenoszenia zdjęcia.";
					mensaje11 = " Wybierz częstotliwość występowania";
				}
				if (Idioma == "CZ")
				{
					txtIncidencia.Text = "Incidenty:";
					txtObserv.Text = "Připomínky";
					btnEnviar.Text = "Prześlij zapadalność";
					btnfoto.Text = "Foto";
					btngaleria.Text = "Fotogalerie";
					btneliminar.Text = "Eliminovat";
					mensaje1 = "Při odesílání dat došlo k problému. Ujistěte se, že jste aktivovali mobilní data a pokrytí a zkuste to později. Pokud problém přetrvává, obraťte se na svého poskytovatele.";
					mensaje2 = "Musíte zvolit typ výskytu";
					mensaje3="Odesílání dat do vzdáleného systému. Čekejte prosím ...";
					mensaje4="Při generování dat, které chcete odeslat, vznikl problém. Zkuste to znovu později Pokud problém přetrvává, obraťte se na svého poskytovatele.";
					mensaje5="Při odesílání fotografií do vzdáleného systému došlo k problému (2). Zkuste to znovu později Pokud problém přetrvává, obraťte se na svého poskytovatele.";
					mensaje6 = "Odesílání dat ...";
					mensaje7="Při konfigurování typů událostí došlo k problému.";
					mensaje8 ="Odesílání fotografií";
					mensaje9 = "Vyberte fotografii";
					mensaje10 ="Při přemísťování fotografie došlo k problému.";
					mensaje11 = " Vyberte výskyt";
				}
				if (Idioma == "HU")
				{
					txtIncidencia.Text = "Incidens:";
					txtObserv.Text = "Megjegyzések";
					btnEnviar.Text = "Előfordulási gyakoriság";
					btnfoto.Text = "Fotó";
					btngaleria.Text = "Fotógaléria";
					btneliminar.Text = "Megszüntetni";
					mensaje1 = "Probléma merült fel az adatok küldésekor. Győződjön meg róla, aktiválta a mobiladatokat és a lefedettséget, és próbálja meg később. Ha a probléma továbbra is fennáll, lépjen kapcsolatba szolgáltatójával.";
					mensaje2 = "Ki kell választania az előfordulási módot";
					mensaje3="Adatok küldése a távoli rendszerbe. Kérjük várjon ...";
					mensaje4="Probléma merült fel a küldeni kívánt adatok generálásakor. Próbálja újra később Ha a probléma továbbra is fennáll, lépjen kapcsolatba szolgáltatójával.";
					mensaje5="Probléma merült fel, amikor a fényképeket elküldte a távoli rendszerbe (2). Próbálja újra később Ha a probléma továbbra is fennáll, lépjen kapcsolatba szolgáltatójával.";
					mensaje6 = "Adatok küldése ...";
					mensaje7="Probléma merült fel az események típusának beállításakor.";
					mensaje8 ="Fotó küldése";
					mensaje9 = "Válasszon fényképet";
					mensaje10 ="Probléma merült fel a fénykép mozgatásakor.";
					mensaje11 = " Válasszon előfordulást";
				}
				if (Idioma == "SL")
				{
					txtIncidencia.Text = "Incidenty:";
					txtObserv.Text = "Pripomienky";
					btnEnviar.Text = "Odošlite výskyt";
					btnfoto.Text = "Foto";
					btngaleria.Text = "Fotogaléria";
					btneliminar.Text = "Eliminovať";
					mensaje1 = "Pri odosielaní údajov sa vyskytol problém. Uistite sa, že ste aktivovali mobilné dáta a pokrytie a skúste neskôr. Ak problém pretrváva, obráťte sa na poskytovateľa.";
					mensaje2 = "Musíte vybrať typ výskytu";
					mensaje3="Odosielanie údajov do vzdialeného systému. Čakajte prosím ...";
					mensaje4="Pri generovaní údajov na odoslanie sa vyskytol problém. Skúste znova neskôr Ak problém pretrváva, obráťte sa na poskytovateľa.";
					mensaje5="Vyskytol sa problém pri odosielaní fotografií do vzdialeného systému (2). Skúste znova neskôr Ak problém pretrváva, obráťte sa na poskytovateľa.";
					mensaje6 = "Odosielanie údajov ...";
					mensaje7="Pri konfigurácii typov nehôd vznikol problém.";
					mensaje8 ="Odosielanie fotografií";
					mensaje9 = "Vyberte fotografiu";
					mensaje10 ="Pri premiestňovaní fotografií vznikol problém.";
					mensaje11 = " Vyberte výskyt";
				}
			}
			catch (System.Exception) {
				// When the file can't be read, the controls keep their layout text and the
				// messages keep their Spanish defaults.
				Idioma = "ES";
			}
		}


		/// <summary>
		/// Goes back to the caller with an Ok result and sends nothing.
		/// </summary>
		private void btnMenu00_Click(object sender, EventArgs e)
		{
			var activityMenu00 = new Intent(this, typeof(MainActivity));
			SetResult (Result.Ok, activityMenu00);
			Finish ();
		}
		/// <summary>
		/// Only remembers the position. Removal happens when the delete button is pressed.
		/// </summary>
		private void ListView1_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			Foto_Seleccionada = e.Position;
		}

		/// <summary>
		/// Validates the incident type, shows a blocking wait dialog and starts the upload chain.
		/// </summary>
		private  void btnEnviar_Click(object sender, EventArgs e)
		{
			var lbl = FindViewById<TextView>(Resource.Id.lblEstado);
			//Validamos los datos recibidos
			if (Incidencia_Seleccionada.Length == 0 || Incidencia_Seleccionada.Substring(0,1)==" ")
			{
				Mostrar_Alarma (mensaje2);
			}
			else
			{
				//Todo correcto, mostramos el indicador de espera y enviamos los datos
				lbl.Text =mensaje6;
				// Built only the first time. The dialog can't be cancelled by touching outside or
				// by the back button, so it stays up until the chain finishes.
				if (indicadorEspera==null)
				{
					indicadorEspera = new ProgressDialog(this);   
					indicadorEspera.SetMessage(mensaje3);
					indicadorEspera.Indeterminate=true;
					indicadorEspera.Show();  
					indicadorEspera.SetCanceledOnTouchOutside(false);
					indicadorEspera.SetCancelable(false);
				}
				// The worker thread only posts an async lambda back to the UI thread. The awaits
				// inside let the UI thread keep drawing while crearXml and Enviar_Fotos run on
				// pool threads.
				new Thread(new ThreadStart(delegate{
					
					RunOnUiThread(async () => {

						await Task.Delay(50);
						await enviarDatos ();

						// Runs after both the XML and the photo uploads have returned, whether
						// they succeeded or not.
						indicadorEspera.Dismiss();
					}
					);}
				)).Start();
			}
		}

		/// <summary>
		/// Runs the two stages in a fixed order: first the XML header with state "7", then the
		/// photos. The count is read only after the XML stage ends, so a photo added meanwhile is
		/// still included.
		/// </summary>
		private async Task enviarDatos (){
			await Task.Delay(50);
			var Numero_Fotos=0;
			await Task.Delay(50);
			await Task.Run(() => crearXml ("7"));  
			await Task.Delay(50);
			await Task.Delay(50);

			Numero_Fotos = lista_fotos.Count;
			await Task.Delay(50);
			await Task.Factory.StartNew(() => Enviar_Fotos (Numero_Fotos));
			await Task.Delay(50);
		}

		/// <summary>
		/// Uploads each listed photo, updates the progress bar and label on the UI thread, and then
		/// closes the activity.
		/// </summary>
		private void Enviar_Fotos(int Numero_Fotos ){
			String ficheros = "";

			// File paths are read from the ListView items, which hold the same strings as
			// lista_fotos.
			var ListView1 = FindViewById<ListView>(Resource.Id.listView1);
			var barra = FindViewById<ProgressBar>(Resource.Id.progressBarframeIn) ;
			var lbl = FindViewById<TextView>(Resource.Id.lblEstado);   
			try
			{
				//Enviamos las fotografías, si hubiera, al sistema remoto


				barra.Max = Numero_Fotos*2;
				barra.Progress = 0;
				var numero_actual = 0;
				var contador_barra = 0;
				for(var i=0;i<Numero_Fotos;i++) {
					contador_barra = contador_barra + 1; 
					RunOnUiThread(() => barra.Progress = contador_barra);
					ficheros = ListView1.GetItemAtPosition(i).ToString();
					numero_actual=i+1;
					RunOnUiThread(() =>  lbl.Text = mensaje8 + numero_actual.ToString() + " de " + Numero_Fotos.ToString());
					// The remote name is the case file, an underscore, a 14-digit yyyyMMddHHmmss
					// timestamp and the photo's 1-based number. For case "E1", the second photo
					// becomes "E1_" plus the timestamp plus "2", and then ".jpg".
					var sNombreFichero = Expediente_Seleccionado + "_" + DateTime.Now.Year.ToString("0000")
						+ DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + DateTime.Now.Hour.ToString("00")
						+ DateTime.Now.Minute.ToString("00") + DateTime.Now.Second.ToString("00") + numero_actual.ToString();
					sNombreFichero = sNombreFichero + ".jpg";
					// The extension argument is empty because sNombreFichero already ends in
					// ".jpg". enviarArchivoFtp catches its own errors, so one failed photo shows
					// mensaje1 and the loop goes on.
					enviarArchivoFtp (ficheros, sNombreFichero, "");
					contador_barra = contador_barra + 1; 
					RunOnUiThread(() => barra.Progress = contador_barra);
				}
			}
			catch (System.Exception)
			{
				// Reached only for errors thrown outside enviarArchivoFtp. The remaining photos
				// are then skipped.
				Mostrar_Mensaje(mensaje5);
			}
			// Runs whatever the outcome, so the activity always returns Ok to its caller after a
			// send.
			var activityMain = new Intent(this, typeof(MainActivity));
			SetResult (Result.Ok, activityMain);
			Finish ();
		}
		/// <summary>
		/// Stores the chosen entry's text. crearXml later splits it into a code and a description.
		/// </summary>
		private void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var spinner = (Spinner)sender;
			Incidencia_Seleccionada = string.Format("{0}", spinner.GetItemAtPosition(e.Position));
		}

		private void CreateDirectoryForPictures(){
			// Shared through App so that TomarFoto and OnActivityResult can use the same folder.
			// It is a "WelroLia" subfolder of the public Pictures directory.
			App._dir=new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures),"WelroLia");
			if (!App._dir.Exists())
			{
				App._dir.Mkdirs();

			}

		}
		/// <summary>
		/// Asks the package manager which activities answer the image-capture intent. True only
		/// when at least one does.
		/// </summary>
		private bool IsThereAnAppToTakePictures(){
			Intent intent = new Intent(MediaStore.ActionImageCapture);
			var availableActivities=this.PackageManager.QueryIntentActivities(intent,Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
			return availableActivities != null && availableActivities.Count > 0;
		}

		/// <summary>
		/// Reserves a unique file in App._dir and asks the camera to write the full-size image
		/// there. Request code 0 is handled in OnActivityResult.
		/// </summary>
		private void TomarFoto(object sender, EventArgs eventArgs)
		{
				Intent intent = new Intent(MediaStore.ActionImageCapture);
				// The GUID keeps repeated shots from overwriting each other before they are
				// renamed.
				App._file = new Java.IO.File(App._dir, String.Format("myPhoto_{0}.jpg", Guid.NewGuid()));
				intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(App._file));
				StartActivityForResult(intent, 0);
			
		}
		/// <summary>
		/// Removes the selected photo from the pending list. It does not delete the file on the
		/// device.
		/// </summary>
		private void EliminarFoto(object sender, EventArgs eventArgs)
		{
			//Eliminamos la foto seleccionada de la lista
			var listView1 = FindViewById<ListView>(Resource.Id.listView1);
			if (Foto_Seleccionada != -1) {
				lista_fotos.RemoveAt (Foto_Seleccionada);
				Foto_Seleccionada = -1;
			}
			// The adapter is rebuilt even when nothing was removed, so the list always shows the
			// current contents of lista_fotos.
			var adapter= new ArrayAdapter<String> (this,Android.Resource.Layout.SimpleListItem1,lista_fotos);
			listView1.Adapter= adapter;
		}
		/// <summary>
		/// Opens a chooser for any image type, titled with mensaje9. Request code 90 routes the
		/// result to the gallery branch of OnActivityResult. Any failure to start it is ignored.
		/// </summary>
		private void AnadirGaleria(object sender, EventArgs eventArgs)
		{
			try
			{
				Intent intent= new Intent();
				intent.SetType("image/*");
				intent.SetAction(Intent.ActionGetContent);
				StartActivityForResult(Intent.CreateChooser(intent,mensaje9),90);
			}
			catch (System.Exception)
			{
			}
			
		}
		// Recuperamos la imagen seleccionada en la galeria o la foto tomada con la camara
		// y la añadimos a la lista
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Handles the two request codes: 90 for the gallery and 0 for the camera.
			base.OnActivityResult(requestCode, resultCode, data);
			if (requestCode == 90 && resultCode == Result.Ok && data != null)
			{
				// Turns the content Uri into a file path, which enviarArchivoFtp can open
				// directly.
				uris = GetPathToImage(data.Data);
				var listView1 = FindViewById<ListView>(Resource.Id.listView1);
				lista_fotos.Add (uris);
				var adapter= new ArrayAdapter<String> (this,Android.Resource.Layout.SimpleListItem1,lista_fotos);
				listView1.Adapter= adapter;
			}
			// The camera result code is not checked. A loadable bitmap at App._file is taken as
			// proof that a photo was saved.
			if (requestCode == 0)
			{
				// Only used as an existence check. The bitmap is cleared once the photo has been
				// added to the list.
				App.bitmap = App._file.Path.LoadAndResizeBitmap( 10, 10);
				if (App.bitmap != null)
				{
					string path = App._file.Path;
					// Strips the file name to keep its folder. For ".../WelroLia/myPhoto_x.jpg" it
					// leaves ".../WelroLia/", with the trailing separator.
					int lon = path.Length - App._file.Name.Length;  
					path = path.Substring(0, lon);
					directorio_fotos = path;
					// Renames the shot to case file, underscore and yyyyMMddHHmmss. Unlike the
					// upload names there is no index, so two shots in the same second aim at the
					// same name.
					var sNombreFichero = Expediente_Seleccionado + "_" + DateTime.Now.Year.ToString("0000")
						+ DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + DateTime.Now.Hour.ToString("00")
						+ DateTime.Now.Minute.ToString("00") + DateTime.Now.Second.ToString("00");
					sNombreFichero = sNombreFichero + ".jpg";
					try
					{
						// If this fails, for example because the target name already exists, the
						// catch keeps the original GUID name so that the listed path still points
						// at the real file.
						File.Move(App._file.Path, path + sNombreFichero);
					}
					catch (System.Exception ex1)
					{
						AlertDialog.Builder alerta = new AlertDialog.Builder (this);
						alerta.SetTitle ("WelroLia");
						alerta.SetMessage (mensaje10+ ex1.ToString());
						alerta.SetPositiveButton ("Ok", (senderAlert, args) => {});
						alerta.Show ();
						sNombreFichero = App._file.Name;
					}
					var listView1 = FindViewById<ListView> (Resource.Id.listView1);
					lista_fotos.Add (directorio_fotos+sNombreFichero);
					var adapter = new ArrayAdapter<string> (this, Android.Resource.Layout.SimpleListItem1, lista_fotos);
					listView1.Adapter = adapter;
					App.bitmap = null;
				}
			}
		}

		/// <summary>
		/// Fills the incident spinner: first the localized placeholder, then one entry per line of
		/// TipoIncidencias.txt.
		/// </summary>
		protected void CargarIncidencias()
		{
			try
			{
				var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);  
				var filename = Path.Combine(documentsPath, "TipoIncidencias.txt");
				var adapter = new ArrayAdapter<string> (this, Resource.Layout.spinner_item);
				adapter.SetDropDownViewResource (Resource.Layout.spinner_item);
				adapter.Add (mensaje11);

				// Peek returns -1 at the end of the file, so every line, including blank ones,
				// becomes an entry.
				using (StreamReader leerdeinterno = new StreamReader(filename))
				{
					while (leerdeinterno.Peek() >= 0) 
					{
						adapter.Add (leerdeinterno.ReadLine ());
					}
					leerdeinterno.Close();
				}
				// A count of 1 means the file exists but is empty, so the five built-in types are
				// used. Their "NN - TEXT" shape is what crearXml expects.
				if (adapter.Count == 1){
					adapter.Add ("01 - AVERIA TRACTOR");
					adapter.Add ("02 - AVERIA REMOLQUE");
					adapter.Add ("03 - ACCIDENTE");
					adapter.Add ("04 - ATASCO");
					adapter.Add ("05 - OTROS");
				}
				var s = FindViewById<Spinner> (Resource.Id.textBox2);
				// The handler is attached here, so ItemSelected fires with the placeholder when
				// the spinner first lays out.
				s.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs> (spinner_ItemSelected);
				s.Adapter = adapter;
			}
			catch(System.Exception ex){
				AlertDialog.Builder alerta = new AlertDialog.Builder (this);
				alerta.SetTitle ("WelroLia");
				alerta.SetMessage (mensaje7+ ex.ToString());
				alerta.SetPositiveButton ("Ok", (senderAlert, args) => {});
				RunOnUiThread (() => alerta.Show ());
			}
		}
		/// <summary>
		/// Writes the incident header to a timestamped XML file in the personal folder, uploads it,
		/// and lets enviarArchivoFtp delete it after a successful upload.
		/// </summary>
		public void crearXml(string Estado)
		{
			//Generamos el XML con los datos a enviar
			string descEstado="";
			// Maps the state code to a Spanish description. This activity only passes "7"; any
			// other code outside 0 to 7 leaves the description empty.
			if (Estado == "0") {descEstado="En lugar de carga";}
			if (Estado == "1") {descEstado="Inicio de la carga";}
			if (Estado == "2") {descEstado="Fin de la carga";}
			if (Estado == "3") {descEstado="Salida";}
			if (Estado == "4") {descEstado="En lugar de descarga";}
			if (Estado == "5") {descEstado="Inicio de la descarga";}
			if (Estado == "6") {descEstado="Fin de la descarga";}
			if (Estado == "7") {descEstado="Incidencia";}
			var lblmatricula=FindViewById<TextView>(Resource.Id.lblMatricula);
			var txtObs = FindViewById<EditText>(Resource.Id.txtObservaciones);
			//Valores de fecha y hora
			string sfecha = DateTime.Now.Year.ToString("0000")+ DateTime.Now.Month.ToString("00")+ DateTime.Now.Day.ToString("00")+ DateTime.Now.Hour.ToString("00")+ DateTime.Now.Minute.ToString("00")+
				DateTime.Now.Second.ToString("00");
			var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);  
			var filename = Path.Combine(documentsPath, sfecha+".xml");
			try
			{
				// A leftover file with the same timestamp is deleted first, so the writer starts
				// from an empty file.
				if (File.Exists(filename))
				{
					Java.IO.File fdelete = new Java.IO.File(filename);
					var deleted = fdelete.Delete();
				}

				XmlWriterSettings settings = new XmlWriterSettings();
				String sclvincic="";
				String stextincic="";
				// Assumes entries shaped like "01 - AVERIA TRACTOR": the first three characters
				// trim to the code "01", and the text from index 5 on is "AVERIA TRACTOR". An
				// entry shorter than five characters throws and shows mensaje4.
				sclvincic = Incidencia_Seleccionada.Substring(0,3).Trim();
				stextincic = Incidencia_Seleccionada.Substring(5).Trim();
				settings.Indent = true;
				using (XmlWriter writer = XmlWriter.Create (filename, settings)) {
					// The true argument marks the XML declaration as standalone.
					writer.WriteStartDocument (true);
					writer.WriteStartElement ("Cabecera");
					writer.WriteElementString ("matricula",lblmatricula.Text );
					writer.WriteElementString ("expediente",Expediente_Seleccionado);
					writer.WriteElementString ("estado", Estado);
					writer.WriteElementString ("descripcion", descEstado);
					writer.WriteElementString ("latitud",Ultima_Latitud);
					writer.WriteElementString ("longitud",Ultima_Longitud);
					writer.WriteElementString ("fecha",sfecha);
					writer.WriteElementString ("clvinci",sclvincic);
					writer.WriteElementString ("textinci",stextincic);
					writer.WriteElementString ("observaciones",txtObs.Text);
					writer.WriteEndElement ();
					// The file is flushed and closed before the upload, so enviarArchivoFtp reads
					// the complete document.
					writer.Flush();
					writer.Close(); 
					// Upload errors are caught inside enviarArchivoFtp and show mensaje1, so
					// mensaje4 here covers only build failures.
					enviarArchivoFtp(filename,sfecha,".xml");
				}
			}
			catch(System.Exception){
				AlertDialog.Builder alerta = new AlertDialog.Builder (this);
				alerta.SetTitle ("WelroLia");
				alerta.SetMessage (mensaje4);
				alerta.SetPositiveButton ("Ok", (senderAlert, args) => {});
				RunOnUiThread (() => alerta.Show ());
			}
		}

		/* Este método envía el fichero pasado como args al servidor remoto
		 */ 

		public void enviarArchivoFtp(string Nombre_Fichero,string fechaHora,string extension)
		{
			// The remote name is fechaHora plus extension. Photos pass their full name with an
			// empty extension, and the XML passes its timestamp with ".xml".
			string sNombreFichero = fechaHora+ extension;
			string ruta;
			var lblmatricula=FindViewById<TextView>(Resource.Id.lblMatricula);
			// Each plate gets its own remote subfolder, for example the base path, then the plate,
			// then "/", then the file name.
			ruta = ftpDirectorioIn+lblmatricula.Text;

			string archivoURL = ruta + "/" + sNombreFichero;
			FtpWebRequest peticion = (FtpWebRequest)FtpWebRequest.Create(archivoURL);
			peticion.Credentials = new NetworkCredential(ftpUser, ftpPassword);
			peticion.KeepAlive = true;
			peticion.UseBinary = true;
			peticion.UsePassive = true;
			peticion.Method = WebRequestMethods.Ftp.UploadFile;
			try
			{
				using (FileStream sourceStream = File.OpenRead(Nombre_Fichero))
				{
					// The buffer is sized to the whole file, and the file is read with a single
					// Read call before the request stream is opened.
					byte[] fileContents = new byte[sourceStream.Length];
					sourceStream.Read(fileContents, 0, fileContents.Length);
					sourceStream.Close();
					sourceStream.Dispose();
					Stream requestStream = peticion.GetRequestStream();
					requestStream.Write(fileContents, 0, fileContents.Length);
					requestStream.Flush();
					requestStream.Close();
					requestStream.Dispose();
				}
				// Only the XML is deleted after upload. Photos stay on the device.
				if (extension == ".xml") {
					Java.IO.File fdelete = new Java.IO.File(Nombre_Fichero);
					var deleted = fdelete.Delete();
				}
				//Guardamos la fecha del último envío en el fichero ini para mostrarla posteriormente
				var documentsPath2 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);  
				var filename2 = Path.Combine(documentsPath2, "UltimoEnvio.ini");
				StreamWriter escribiralinterno = new StreamWriter (filename2,false);
				var sfecha = DateTime.Now.Day.ToString("00") + "/" + DateTime.Now.Month.ToString("00") + "/" + DateTime.Now.Year.ToString("0000") + " " + DateTime.Now.Hour.ToString("00")+":"+DateTime.Now.Minute.ToString("00")+ ":" + DateTime.Now.Second.ToString("00") ;
				escribiralinterno.WriteLine (sfecha); 
				escribiralinterno.Flush();
				escribiralinterno.Close();
				escribiralinterno.Dispose();
				peticion.Abort();
			}
			catch(System.Exception)
			{
				AlertDialog.Builder alerta = new AlertDialog.Builder (this);
				alerta.SetTitle ("WelroLia");
				alerta.SetMessage (mensaje1);
				alerta.SetPositiveButton ("Ok", (senderAlert, args) => {});
				RunOnUiThread (() => alerta.Show ());

			}

		}

		/// <summary>
		/// Posts a long toast to the UI thread, so it can be called from the worker tasks.
		/// </summary>
		public void Mostrar_Mensaje(String Mensaje) {
			RunOnUiThread (() => Toast.MakeText (this, Mensaje, ToastLength.Long).Show ());
		}

		/// <summary>
		/// Builds a dialog with a single Ok button and shows it on the UI thread.
		/// </summary>
		public void Mostrar_Alarma(String Mensaje)
		{
			AlertDialog.Builder alerta = new AlertDialog.Builder (this);
			alerta.SetTitle ("WelroLia");
			alerta.SetMessage (Mensaje);
			alerta.SetPositiveButton ("Ok", (senderAlert, args) => {});


			RunOnUiThread (() => alerta.Show ());

		}
		/// <summary>
		/// Returns true by default. It returns false only when the server answers the listing with
		/// the file-unavailable status. Other web errors still return true, and exceptions of other
		/// types propagate.
		/// </summary>
		public bool ExisteDirectorioFtp(string directorio)
		{
			//True = existe
			//False = no existe
			bool Existe = true;
			// The slash makes the listing target the folder itself.
			directorio += "/";
			try
			{
				FtpWebRequest Peticion = (FtpWebRequest)FtpWebRequest.Create(directorio);
				Peticion.Credentials = new NetworkCredential(ftpUser,ftpPassword);
				Peticion.Method = WebRequestMethods.Ftp.ListDirectory;
				FtpWebResponse Respuesta = (FtpWebResponse)Peticion.GetResponse();
				Peticion.Abort();
			}
			catch (WebException wex)
			{
				if (wex.Response != null)
				{
					FtpWebResponse Respuesta = (FtpWebResponse)wex.Response;
					if (Respuesta.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
					{
						Existe = false;
					}
				}
			}
			return Existe;
		}
		// Devolvemos la ruta de la imagen seleccionada en la galeria
		private string GetPathToImage(Android.Net.Uri uri)
		{
			// The first query reads column 0 of the returned Uri and keeps the text after the last
			// colon. For "image:42" that is "42". Without a colon, LastIndexOf gives -1, so the
			// whole string is kept.
			string doc_id = "";
			using (var c1 = ContentResolver.Query(uri, null, null, null, null))
			{
				c1.MoveToFirst();
				string document_id = c1.GetString(0);
				doc_id = document_id.Substring(document_id.LastIndexOf(":") + 1);
			}

			string path = null;

			// Looks up the image with that id in external MediaStore images and returns its Data
			// column, or null if the query returns no cursor.
			string selection = Android.Provider.MediaStore.Images.ImageColumns.Id + "=?";
			using (var cursor = ContentResolver.Query(Android.Provider.MediaStore.Images.Media.ExternalContentUri, null, selection, new string[] { doc_id }, null))
			{
				if (cursor == null) return path;
				var columnIndex = cursor.GetColumnIndexOrThrow(Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data);
				cursor.MoveToFirst();
				path = cursor.GetString(columnIndex);
			}
			return path;
		}
	}
}
