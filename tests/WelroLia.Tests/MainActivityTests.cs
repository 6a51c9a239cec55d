/*
 * Drives MainActivity on Telefono against the FTP test server: the loads listed for a matricula
 * and its PIN, the MatriculaF screen that saves matricula, PIN and language, browsing a load's
 * subfolders, sending each step as an XML upload and flagging it in the digits of the load's
 * .ini_Estados.ini file, the final CMR photo, choosing a load by a scanned code, and the notes
 * screen. Most tests begin with Conducir; the rest set saved .ini files with Guardar and call
 * Launch.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace WelroLia.Tests
{
	public class MainActivityTests : PruebaTelefono
	{
		public MainActivityTests(ServidorFtp ftp) : base(ftp)
		{
		}

		[Fact]
		public void Al_arrancar_lista_las_cargas_del_conductor_y_muestra_la_elegida()
		{
			Conducir();

			// 1001 no tiene PIN, 1002 lleva el del conductor y 1003 otro.
			Assert.Equal("spinner2 Spinner [*1001 | 1002 | 1004]", Telefono.Describe("spinner2"));
			Assert.Equal(new[] { "ACEROS DEL NORTE", "Pol. Ind. Asipo 12", "33428 LLANERA" }, new[] { Texto("textView3"), Texto("textView4"), Texto("textView5") });
			Assert.Equal(new[] { "LOGÍSTICA SUR", "C/ Puerto 4", "41011 SEVILLA" }, new[] { Texto("textView8"), Texto("textView9"), Texto("textView10") });
			Assert.Equal("Ultimo envío: 01/12/2026 08:00:00", Texto("TextViewEstado"));
			// The downloaded TipoIncidenciasES.txt is kept on the phone under the plain name
			// TipoIncidencias.txt.
			Assert.Equal(File.ReadAllText(Ftp.Fichero("TipoIncidenciasES.txt")), File.ReadAllText(Path.Combine(Telefono.Personal, "TipoIncidencias.txt")));
		}

		[Fact]
		public void Sin_ningun_envio_aun_se_leen_el_PIN_y_la_carga_elegida()
		{
			Guardar("matricula.ini", "1234ABC");
			Guardar("UltimoExpediente.ini", "1002");
			Guardar("matriculapin.ini", "1111");
			Telefono.Launch();
			Esperar(() => Texto("textView7") != "");

			// The mark sits on 1002, the saved UltimoExpediente.ini, rather than on the first row.
			Assert.Equal("spinner2 Spinner [1001 | *1002 | 1004]", Telefono.Describe("spinner2"));
		}

		[Fact]
		public void Sin_tipos_de_incidencia_en_el_idioma_descarga_los_generales()
		{
			Guardar("idioma.ini", "FR");
			Conducir();

			// For FR the saved list matches the server's general TipoIncidencias.txt rather than a
			// language file.
			Assert.Equal(File.ReadAllText(Ftp.Fichero("TipoIncidencias.txt")), File.ReadAllText(Path.Combine(Telefono.Personal, "TipoIncidencias.txt")));
		}

		[Fact]
		public void El_conductor_se_identifica_y_ve_las_cargas_de_su_matricula_en_su_idioma()
		{
			Telefono.Launch();
			Assert.Equal("", Texto("textViewMatricula"));

			Telefono.Tap("imageButtonMatricula");
			Esperar(() => Pantalla().StartsWith("== MatriculaF =="));
			Telefono.Type("txtMatricula", "5678XYZ");
			Telefono.Type("txtPin", "3333");
			// Position 1 of spinnerIdioma is FR, as the saved idioma.ini and the French labels
			// then show.
			Telefono.Pick("spinnerIdioma", 1);
			Telefono.Tap("btnAceptar");

			Esperar(() => Texto("textView3") == "VIDRIOS DEL SUR");
			Assert.Equal("5678XYZ", Texto("textViewMatricula"));
			Assert.Equal("Charge:", Texto("textView15"));
			Assert.Equal("ENVOYER SITUATION", Texto("btnEnviar"));
			Assert.Equal("spinner2 Spinner [*2001]", Telefono.Describe("spinner2"));
			Assert.Equal(new[] { "5678XYZ", "3333", "FR" }, new[] { Leer("matricula.ini"), Leer("matriculapin.ini"), Leer("idioma.ini") });

			// La pantalla de la matrícula se abre con lo guardado.
			Telefono.Tap("imageButtonMatricula");
			// Reopening MatriculaF marks FR in spinnerIdioma from idioma.ini and fills both boxes
			// from the saved files.
			Esperar(() => Telefono.Describe("spinnerIdioma").Contains("*FR"));
			Assert.Equal(new[] { "5678XYZ", "3333" }, new[] { Texto("txtMatricula"), Texto("txtPin") });
		}

		[Fact]
		public void Una_carga_con_subcarpetas_se_recorre_con_los_botones_y_deslizando()
		{
			Conducir();

			// Position 2 is 1004, which has three subfolders; textViewLugar shows them as place /
			// total.
			Telefono.Pick("spinner2", 2);
			Esperar(() => Texto("textViewLugar") == "1 / 3");
			Assert.Equal("FRUTAS DEL TURIA", Texto("textView3"));
			Assert.Equal("REF1004A", Texto("textView7"));
			// On the first subfolder the back button is hidden.
			Assert.EndsWith("(invisible)", Telefono.Describe("imageButtonAnteriorSubcarpeta"));

			Telefono.Tap("imageButtonSiguienteSubcarpeta");
			Assert.Equal("2 / 3", Texto("textViewLugar"));
			Assert.Equal("CONSERVAS RIOJA", Texto("textView3"));
			Assert.Equal("DISTRIBUCIONES NORTE", Texto("textView8"));

			// Swiping linearOrigen with false steps back one subfolder, from 2 / 3 to 1 / 3.
			Telefono.Swipe("linearOrigen", false);
			Assert.Equal("1 / 3", Texto("textViewLugar"));
			Assert.Equal("FRUTAS DEL TURIA", Texto("textView3"));
		}

		[Fact]
		public void Enviar_la_situacion_sube_el_paso_y_lo_marca_hecho()
		{
			Conducir();
			// This fix is what the XML later carries as latitud 43.5 and longitud -5.75, written
			// with a dot.
			Telefono.Gps(43.5, -5.75);

			Enviar_sin_respuesta_del_servidor();
			Ftp.Seguir();
			Esperar_envio(1);

			var xml = Cabecera(Assert.Single(Subidos("*.xml")));
			Assert.Equal("1234ABC", (string)xml.Element("matricula"));
			Assert.Equal("1001", (string)xml.Element("expediente"));
			Assert.Equal("0", (string)xml.Element("estado"));
			Assert.Equal("En lugar de carga", (string)xml.Element("descripcion"));
			Assert.Equal("43.5", (string)xml.Element("latitud"));
			Assert.Equal("-5.75", (string)xml.Element("longitud"));
			// The nine digits flag the steps one each, 1 for sent: after step 0 only the first
			// digit is 1.
			Assert.Equal("100000000", Leer("1001.ini_Estados.ini"));
			Assert.StartsWith("Ultimo envío: ", Texto("TextViewEstado"));
			// Only Cargas.xml is left in Personal, so the step's XML no longer stays on the phone
			// once uploaded.
			Assert.Equal(new[] { "Cargas.xml" }, Directory.GetFiles(Telefono.Personal, "*.xml").Select(Path.GetFileName));

			Telefono.Swipe("viewpager", false);
			// Swiping back to page 0 shows its activated image now that it has been sent.
			Assert.EndsWith("image radio_activate", Telefono.Describe("viewpager"));
		}

		/// <summary>Espera a que acabe el envío y el visor pase al paso siguiente.</summary>
		void Esperar_envio(int paso) => Esperar(() =>
			Telefono.Describe("viewpager").StartsWith("viewpager ViewPager page " + paso + " ") && !Pantalla().Contains("dialog: progress"));

		[Fact]
		public void El_siguiente_paso_se_marca_junto_a_los_enviados()
		{
			Conducir();
			Telefono.Tap("btnEnviar");
			Esperar_envio(1);

			Telefono.Tap("btnEnviar");
			Esperar_envio(2);

			// The second send is step 1, Inicio de la carga; its flag joins step 0's as 110000000
			// rather than replacing it.
			Assert.Equal("Inicio de la carga", (string)Cabecera(Subidos("*.xml").Last()).Element("descripcion"));
			Assert.Equal("110000000", Leer("1001.ini_Estados.ini"));
			Assert.Equal("1", Leer("1001.ini"));
		}

		[Fact]
		public void En_una_subcarpeta_el_paso_se_envia_y_se_marca_para_ella()
		{
			Conducir();
			Telefono.Pick("spinner2", 2);
			Esperar(() => Texto("textViewLugar") == "1 / 3");
			Telefono.Tap("imageButtonSiguienteSubcarpeta");

			Telefono.Tap("btnEnviar");
			Esperar_envio(1);

			var xml = Cabecera(Assert.Single(Subidos("*.xml")));
			Assert.Equal("1004", (string)xml.Element("expediente"));
			// A step sent on subfolder 2 of 1004 gets (2) in its description and is flagged in its
			// own file 1004_2.ini_Estados.ini, while the XML keeps expediente 1004.
			Assert.Equal("En lugar de carga (2)", (string)xml.Element("descripcion"));
			Assert.Equal("100000000", Leer("1004_2.ini_Estados.ini"));
			// The send leaves the view on the same subfolder.
			Assert.Equal("2 / 3", Texto("textViewLugar"));
		}

		[Fact]
		public void Enviar_sin_matricula_o_sin_expediente_avisa_y_no_envia_nada()
		{
			// With UltimoExpediente.ini set to 1001, the first alert shows an empty matricula.ini
			// is refused on its own account.
			Guardar("matricula.ini", "");
			Guardar("UltimoEnvio.ini", "");
			Guardar("UltimoExpediente.ini", "1001");
			Telefono.Launch();
			Telefono.Tap("btnEnviar");
			Assert.True(Mostro("alert WelroLia: Debe indicar una matrícula"));
			Telefono.Ok();

			Reiniciar();
			Conducir_sin_cargas();
			Telefono.Tap("btnEnviar");
			Assert.True(Mostro("alert WelroLia: Debe seleccionar un expediente"));

			Assert.Empty(Subidos("*.xml"));
			// The second case's matricula, 0000AAA, is checked too.
			Assert.Empty(Subidos("*.xml", "0000AAA"));
		}

		void Conducir_sin_cargas()
		{
			// An empty in/0000AAA folder on the server gives that matricula no loads, so spinner2
			// lists none.
			Directory.CreateDirectory(Ftp.Fichero("in/0000AAA"));
			Guardar("matricula.ini", "0000AAA");
			Guardar("UltimoEnvio.ini", "");
			Guardar("UltimoExpediente.ini", "");
			Guardar("matriculapin.ini", "");
			Telefono.Launch();
			Assert.Equal("spinner2 Spinner []", Telefono.Describe("spinner2"));
		}

		[Fact]
		public void En_el_ultimo_paso_se_envia_la_foto_del_CMR()
		{
			Conducir();
			// Seven swipes forward reach page 7, the last, where sending first asks the camera for
			// a CMR photo.
			for (int i = 0; i < 7; i++) Telefono.Swipe("viewpager", true);
			Assert.StartsWith("viewpager ViewPager page 7 \"Enviar CMR\"", Telefono.Describe("viewpager"));

			Telefono.Tap("btnEnviar");
			Assert.Contains("camera: waiting for photo PATH or cancel", Pantalla());
			var foto = Foto(60, 40);
			Ftp.Parar();
			Telefono.Photo(foto);
			Ftp.Esperar_llamada();
			Assert.DoesNotContain("alert", Pantalla());
			Ftp.Seguir();
			// An emptied UltimoExpediente.ini marks the end of the CMR send: the finished load is
			// no longer the saved choice.
			Esperar(() => Subidos("*.xml").Length == 1 && Leer("UltimoExpediente.ini") == "");

			var cmr = Assert.Single(Subidos("*.jpg"));
			// The CMR photo is named with the expediente, an underscore, fourteen digits and _CMR,
			// and its XML carries estado 8.
			Assert.Matches(@"^1001_\d{14}_CMR\.jpg$", Path.GetFileName(cmr));
			Assert.Equal(File.ReadAllBytes(foto), File.ReadAllBytes(cmr));
			var xml = Cabecera(Subidos("*.xml")[0]);
			Assert.Equal("8", (string)xml.Element("estado"));
			Assert.Equal("CMR", (string)xml.Element("descripcion"));
			// The CMR sets the ninth digit only: 000000001.
			Assert.Equal("000000001", Leer("1001.ini_Estados.ini"));
		}

		[Fact]
		public void Leer_el_codigo_de_una_carga_de_la_lista_la_elige_por_numero_o_por_referencia()
		{
			Conducir();

			Telefono.Tap("imageButtonCMR");
			// The scanned text is CB and the load number; CBREF1002 below matches by the load's
			// reference instead.
			Telefono.Scan("CB1004");
			Esperar(() => Texto("textViewLugar") == "1 / 3");
			Assert.Equal("spinner2 Spinner [1001 | 1002 | *1004]", Telefono.Describe("spinner2"));
			Assert.True(Mostro("toast: Código encontrado: 1004"));

			Telefono.Tap("imageButtonCMR");
			Telefono.Scan("CBREF1002");
			Esperar(() => Texto("textView3") == "PAPELERA CENTRAL");
			Assert.Equal("spinner2 Spinner [1001 | *1002 | 1004]", Telefono.Describe("spinner2"));

			Telefono.Tap("imageButtonCMR");
			Telefono.Cancel();
			Esperar(() => Mostro("toast: Lectura cancelada"));
		}

		[Fact]
		public void Leer_el_codigo_de_una_carga_que_no_esta_la_trae_del_servidor()
		{
			Conducir();

			Telefono.Tap("imageButtonCMR");
			// 9001 is not in the list, so it is fetched from the server, appended as the last row,
			// chosen and saved as UltimoExpediente.ini.
			Telefono.Scan("CB9001");

			Esperar(() => Texto("textView3") == "MUEBLES CANTABRIA");
			Assert.Equal("spinner2 Spinner [1001 | 1002 | 1004 | *9001]", Telefono.Describe("spinner2"));
			Assert.Equal("HOGAR PORTUGUÊS", Texto("textView8"));
			Assert.Equal("9001", Leer("UltimoExpediente.ini"));
		}

		[Fact]
		public void Las_notas_de_la_carga_se_leen_en_su_pantalla()
		{
			Conducir();
			// btnnotas is hidden for 1001 and shows once position 1, load 1002, is picked.
			Assert.EndsWith("(invisible)", Telefono.Describe("btnnotas"));

			Telefono.Pick("spinner2", 1);
			Esperar(() => !Telefono.Describe("btnnotas").EndsWith("(invisible)"));
			Telefono.Tap("btnnotas");

			Assert.StartsWith("== Notasf ==", Pantalla());
			Assert.Equal("1234ABC", Texto("textView2"));
			// The notes fill textView5 to textView10 in order, blank lines included.
			Assert.Equal(new[] { "Llamar al llegar", "Muelle 3", "", "", "", "Entregar albaranes" },
				new[] { "textView5", "textView6", "textView7", "textView8", "textView9", "textView10" }.Select(Texto));
			Telefono.Tap("button1");
			Assert.StartsWith("== MainActivity ==", Pantalla());
		}

		[Fact]
		public void Los_titulos_de_los_pasos_siguen_el_idioma()
		{
			Guardar("idioma.ini", "EN");
			Conducir();

			// With idioma.ini set to EN the page titles come in English.
			Assert.StartsWith("viewpager ViewPager page 0 \"In the site to load\"", Telefono.Describe("viewpager"));
			Telefono.Swipe("viewpager", true);
			Assert.StartsWith("viewpager ViewPager page 1 \"Start load\"", Telefono.Describe("viewpager"));
		}

		[Fact]
		public void Los_pasos_hechos_muestran_su_imagen_activada_y_el_CMR_lee_el_noveno_estado()
		{
			Guardar("1001.ini_Estados.ini", "100000001");
			Conducir();

			Assert.EndsWith("image radio_activate", Telefono.Describe("viewpager"));
			Telefono.Swipe("viewpager", true);
			Assert.EndsWith("image radio2", Telefono.Describe("viewpager"));
			for (int i = 1; i < 7; i++) Telefono.Swipe("viewpager", true);
			// Page 7, the CMR page, reads the ninth digit rather than the eighth: with 100000001
			// it shows radio8_activate, while page 1 shows the plain radio2.
			Assert.EndsWith("image radio8_activate", Telefono.Describe("viewpager"));
		}
	}
}
