/*
 * Exercises IncidenciaF, reached from the main screen through imageButtonIncidencia after
 * Conducir. One test sends an incidence with a camera photo and a gallery photo, calling Ftp.Parar
 * when the XML file leaves Personal and Ftp.Seguir afterwards, so the progress dialog can be
 * checked between the two; it then reads the uploaded XML fields and the photos' names and bytes.
 * Another refuses a send without an incidence type and deletes a listed photo. The last checks
 * LoadAndResizeBitmap on a real image and on a text file.
 */
using System;
using System.IO;
using System.Threading;
using WelroLia.Droid;
using Xunit;

namespace WelroLia.Tests
{
	public class IncidenciaFTests : PruebaTelefono
	{
		public IncidenciaFTests(ServidorFtp ftp) : base(ftp)
		{
		}

		/// <summary>
		/// The screen title is what shows the switch has happened, so later steps act on
		/// IncidenciaF rather than on the main screen.
		/// </summary>
		void Abrir_incidencia()
		{
			Conducir();
			Telefono.Tap("imageButtonIncidencia");
			Esperar(() => Pantalla().StartsWith("== IncidenciaF =="));
		}

		[Fact]
		public void Se_envia_una_incidencia_con_una_foto_de_la_camara_y_otra_de_la_galeria()
		{
			Abrir_incidencia();
			// Position 0 is a placeholder row, so picking position 2 chooses 02 - AVERÍA REMOLQUE,
			// which the XML later carries as clvinci 02 with its text.
			Assert.Equal("textBox2 Spinner [* Seleccione incidencia  | 01 - AVERIA TRACTOR | 02 - AVERÍA REMOLQUE | 03 - ACCIDENTE | 04 - ATASCO | 05 - OTROS]",
				Telefono.Describe("textBox2"));
			Assert.Equal("1234ABC", Texto("lblMatricula"));

			Telefono.Pick("textBox2", 2);
			Telefono.Type("txtObservaciones", "Rueda pinchada");
			var camara = Foto(80, 60);
			Telefono.Tap("btnFoto");
			Telefono.Photo(camara);
			var galeria = Foto(30, 20);
			Telefono.Tap("btnGaleria");
			Assert.Contains("gallery: waiting for photo PATH or cancel", Pantalla());
			Telefono.Photo(galeria);
			// The gallery photo's path only shows in listView1 once it has been handled, hence the
			// wait rather than an assertion at once.
			Esperar(() => Telefono.Describe("listView1").Contains(galeria));

			Enviar_sin_respuesta_del_servidor();
			// Subido el XML, la app lo borra y el servidor vuelve a callar: la espera sigue mientras van las fotos.
			using var parado = new ManualResetEventSlim();
			using var vigia = new FileSystemWatcher(Telefono.Personal, "*.xml");
			// The handler runs on the watcher's thread the moment the XML file goes, and parado
			// hands that moment back to the test thread.
			vigia.Deleted += (s, e) => { Ftp.Parar(); parado.Set(); };
			vigia.EnableRaisingEvents = true;
			Ftp.Seguir();
			Assert.True(parado.Wait(TimeSpan.FromMinutes(2)));
			Ftp.Esperar_llamada();
			Telefono.Settle();
			Assert.Contains("dialog: progress", Pantalla());
			Ftp.Seguir();
			// The return to MainActivity and two jpg uploads together mark the end of the send.
			Esperar(() => Pantalla().StartsWith("== MainActivity ==") && Subidos("*.jpg").Length == 2);

			var xml = Cabecera(Assert.Single(Subidos("*.xml")));
			Assert.Equal("1001", (string)xml.Element("expediente"));
			Assert.Equal("7", (string)xml.Element("estado"));
			Assert.Equal("02", (string)xml.Element("clvinci"));
			Assert.Equal("AVERÍA REMOLQUE", (string)xml.Element("textinci"));
			Assert.Equal("Rueda pinchada", (string)xml.Element("observaciones"));
			var fotos = Subidos("*.jpg");
			// Photo names are the expediente, an underscore, fourteen digits and the photo's
			// number from 1, so the camera photo ends in 1 and the gallery photo in 2.
			Assert.Matches(@"^1001_\d{14}1\.jpg$", Path.GetFileName(fotos[0]));
			Assert.Matches(@"^1001_\d{14}2\.jpg$", Path.GetFileName(fotos[1]));
			Assert.Equal(File.ReadAllBytes(camara), File.ReadAllBytes(fotos[0]));
			Assert.Equal(File.ReadAllBytes(galeria), File.ReadAllBytes(fotos[1]));
		}

		[Fact]
		public void Sin_tipo_de_incidencia_avisa_y_no_envia_y_eliminar_quita_la_foto_pulsada()
		{
			Abrir_incidencia();
			var primera = Foto(30, 20);
			var segunda = Foto(40, 20);
			foreach (var foto in new[] { primera, segunda })
			{
				Telefono.Tap("btnGaleria");
				Telefono.Photo(foto);
			}

			Telefono.Tap("btnEnviar");
			Assert.True(Mostro("alert WelroLia: Debe seleccionar un tipo de incidencia"));
			Telefono.Ok();

			// Row 0 is the first photo; after it is removed, the second tap on btnEliminar removes
			// nothing and only segunda remains.
			Telefono.Item("listView1", 0);
			Telefono.Tap("btnEliminar");
			Telefono.Tap("btnEliminar");
			Assert.Equal("listView1 ListView [" + segunda + "]", Telefono.Describe("listView1"));
			// Nothing but .gitkeep is in the upload folder, so the refused send uploaded nothing.
			Assert.DoesNotContain(Subidos("*.*"), f => !f.EndsWith(".gitkeep"));
		}

		[Fact]
		public void La_foto_se_reduce_por_un_factor_del_lado_corto_y_lo_que_no_es_imagen_da_null()
		{
			// A 2000 by 1000 photo asked to fit 500 by 500 comes out 1000 by 500: both sides
			// halve, by the short side's factor (1000 / 500 = 2) rather than the long side's (2000
			// / 500 = 4).
			var foto = Foto(2000, 1000).LoadAndResizeBitmap(500, 500);
			Assert.Equal((1000, 500), (foto.Width, foto.Height));

			var texto = Path.Combine(Telefono.Folder, "nota.jpg");
			File.WriteAllText(texto, "no es una imagen");
			// A file named .jpg that holds text gives null rather than throwing.
			Assert.Null(texto.LoadAndResizeBitmap(500, 500));
		}
	}
}
