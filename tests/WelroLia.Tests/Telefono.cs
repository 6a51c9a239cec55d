using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Android.StandIn;
using SkiaSharp;
using WelroLia.Droid;
using Xunit;

// El teléfono y el servidor FTP son de todo el proceso: las pruebas van de una en una.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelroLia.Tests
{
	[CollectionDefinition("Telefono")]
	public class ColeccionTelefono : ICollectionFixture<ServidorFtp>
	{
	}

	/// <summary>El servidor FTP de la empresa (pyftpdlib), sobre una copia de tests/data/ftp.</summary>
	public sealed class ServidorFtp : IDisposable
	{
		static readonly string Datos = Path.Combine(Raiz_Proyecto(), "tests", "data", "ftp");
		public readonly string Raiz = Directory.CreateTempSubdirectory("welrolia-ftp").FullName;
		readonly Process servidor;

		public ServidorFtp()
		{
			// Las esperas de las pruebas ocupan hilos del pool, que en el teléfono son todos de la app.
			ThreadPool.SetMinThreads(16, 16);
			Restablecer();
			var inicio = new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p 2121 -w -u welrolia -P welrolia -d " + Raiz)
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			servidor = Process.Start(inicio);
			servidor.OutputDataReceived += (s, e) => { };
			servidor.ErrorDataReceived += (s, e) => { };
			servidor.BeginOutputReadLine();
			servidor.BeginErrorReadLine();
			for (var limite = DateTime.UtcNow.AddSeconds(60); ; Thread.Sleep(100))
			{
				if (servidor.HasExited) throw new InvalidOperationException("el servidor FTP no arranca (¿python3-pyftpdlib instalado, puerto 2121 libre?)");
				try
				{
					using var cliente = new TcpClient("127.0.0.1", 2121);
					break;
				}
				catch (SocketException) when (DateTime.UtcNow < limite)
				{
				}
			}
		}

		/// <summary>Vuelve a dejar el servidor como en tests/data/ftp.</summary>
		public void Restablecer()
		{
			foreach (var carpeta in Directory.GetDirectories(Raiz)) Directory.Delete(carpeta, true);
			foreach (var fichero in Directory.GetFiles(Datos, "*", SearchOption.AllDirectories))
			{
				var destino = Path.Combine(Raiz, Path.GetRelativePath(Datos, fichero));
				Directory.CreateDirectory(Path.GetDirectoryName(destino));
				File.Copy(fichero, destino);
			}
		}

		public string Fichero(string relativo) => Path.Combine(Raiz, "welrolia", relativo);

		/// <summary>El servidor deja de responder, como una red que no llega, hasta Seguir.</summary>
		public void Parar() => Senal("-STOP");

		public void Seguir() => Senal("-CONT");

		void Senal(string senal) => Process.Start("kill", senal + " " + servidor.Id).WaitForExit();

		/// <summary>Espera a que la app llame al servidor parado: su conexión queda sin aceptar en la cola del puerto.</summary>
		public void Esperar_llamada()
		{
			for (var limite = DateTime.UtcNow.AddSeconds(120); !Llamada_en_cola(); Thread.Sleep(20))
				if (DateTime.UtcNow > limite) throw new TimeoutException("la app no llama al servidor");
		}

		// En /proc/net/tcp, el puerto que escucha (estado 0A) da en rx_queue las conexiones por aceptar.
		static bool Llamada_en_cola() => File.ReadLines("/proc/net/tcp").Skip(1)
			.Select(linea => linea.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			.Any(c => c[1] == "0100007F:0849" && c[3] == "0A" && !c[4].EndsWith(":00000000"));

		static string Raiz_Proyecto()
		{
			var carpeta = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(carpeta.FullName, "WelroLia.sln"))) carpeta = carpeta.Parent;
			return carpeta.FullName;
		}

		public void Dispose()
		{
			servidor.Kill();
			servidor.WaitForExit();
		}
	}

	/// <summary>Un teléfono nuevo para cada prueba, con la app instalada y el servidor como al principio.</summary>
	[Collection("Telefono")]
	public abstract class PruebaTelefono : IDisposable
	{
		protected readonly ServidorFtp Ftp;
		protected Device Telefono;

		protected PruebaTelefono(ServidorFtp ftp)
		{
			Ftp = ftp;
			Ftp.Restablecer();
			Reiniciar();
		}

		/// <summary>Cambia a otro teléfono, sin ficheros.</summary>
		protected void Reiniciar()
		{
			Telefono?.Dispose();
			Telefono = new Device(Directory.CreateTempSubdirectory("welrolia-telefono").FullName, typeof(MainActivity).Assembly);
		}

		protected void Guardar(string fichero, string valor) => File.WriteAllText(Path.Combine(Telefono.Personal, fichero), valor + "\n");

		protected string Leer(string fichero) => File.ReadLines(Path.Combine(Telefono.Personal, fichero)).FirstOrDefault();

		/// <summary>El conductor ya se identificó con esa matrícula y ese PIN y eligió ese expediente.</summary>
		protected void Conducir(string matricula = "1234ABC", string pin = "1111", string expediente = "1001")
		{
			Guardar("matricula.ini", matricula);
			Guardar("UltimoEnvio.ini", "01/12/2026 08:00:00");
			Guardar("UltimoExpediente.ini", expediente);
			Guardar("matriculapin.ini", pin);
			Telefono.Launch();
			Esperar(() => Texto("textView7") != "");
		}

		/// <summary>El texto que muestra la vista en la pantalla.</summary>
		protected string Texto(string id)
		{
			var linea = Telefono.Describe(id);
			int inicio = linea.IndexOf('"');
			return linea.Substring(inicio + 1, linea.LastIndexOf('"') - inicio - 1);
		}

		protected string Pantalla() => Telefono.Screen();

		/// <summary>Espera a que se cumpla lo que se ve en la pantalla; otra pantalla aún no lo cumple.</summary>
		protected void Esperar(Func<bool> condicion) => Telefono.WaitUntil(() =>
		{
			try { return condicion(); }
			catch (InvalidOperationException) { return false; }
		});

		protected bool Mostro(string linea) => Telefono.Log.Contains(linea);

		/// <summary>Pulsa el botón de enviar con el servidor sin responder: la pantalla sigue atendiendo y muestra la espera.</summary>
		protected void Enviar_sin_respuesta_del_servidor()
		{
			Ftp.Parar();
			Telefono.Tap("btnEnviar");
			Ftp.Esperar_llamada();
			var pantalla = Pantalla();
			Assert.Contains("dialog: progress", pantalla);
			Assert.DoesNotContain("alert", pantalla);
		}

		/// <summary>Lo que la app ha subido a welrolia/in/MATRICULA del servidor.</summary>
		protected string[] Subidos(string patron, string matricula = "1234ABC") =>
			Directory.GetFiles(Ftp.Fichero("in/" + matricula), patron).OrderBy(f => f).ToArray();

		protected static XElement Cabecera(string fichero) => XDocument.Load(fichero).Root;

		/// <summary>Una foto de ese tamaño, guardada como PNG.</summary>
		protected string Foto(int ancho, int alto)
		{
			var fichero = Path.Combine(Telefono.Folder, Guid.NewGuid() + ".png");
			using var imagen = new SKBitmap(ancho, alto);
			imagen.Erase(new SKColor((byte)ancho, (byte)alto, 90));
			using var datos = imagen.Encode(SKEncodedImageFormat.Png, 100);
			File.WriteAllBytes(fichero, datos.ToArray());
			return fichero;
		}

		public void Dispose()
		{
			Telefono.Dispose();
			Ftp.Seguir();
		}
	}
}
