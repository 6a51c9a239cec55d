/*
 * Shows the matricula, PIN and language saved at the last accept and lets the user change them. On
 * Aceptar, each value is written to its own one-line file in the app's personal folder. The
 * activity then finishes with Result.Ok, handing the matricula and PIN back as the extras
 * MATRICULA and PIN. Idioma is shared state: OnCreate loads it from idioma.ini, the spinner's
 * selection handler overwrites it with the chosen item's text, and the click handler saves
 * whatever it holds at that moment.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace WelroLia.Droid
{
	[Activity(Label = "MatriculaF", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MatriculaF : Activity
	{
		private String Idioma = "ES";

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.MatriculaF);
			//Mostramos los valores guardados en el último logueo
			var txtMatricula = FindViewById<EditText>(Resource.Id.txtMatricula);
			var txtPin = FindViewById<EditText>(Resource.Id.txtPin);
			txtMatricula.Text = Leer_Valor("matricula.ini");
			txtPin.Text = Leer_Valor("matriculapin.ini");
			Idioma = Leer_Valor("idioma.ini");

			var spinnerIdioma = FindViewById<Spinner>(Resource.Id.spinnerIdioma);
			spinnerIdioma.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spinnerIdioma_ItemSelected);
			var adapter = ArrayAdapter.CreateFromResource(this, Resource.Array.idiomas, Resource.Layout.spinner_item);
			adapter.SetDropDownViewResource(Resource.Layout.spinner_item);
			spinnerIdioma.Adapter = adapter;
			// An item is selected only when its text equals the saved value exactly. When none
			// does, as on a first run where the file is missing and the value is empty, the
			// spinner stays on its first item.
			for (int i = 0; i < adapter.Count; i++)
			{
				if (spinnerIdioma.GetItemAtPosition(i).ToString() == Idioma)
				{
					spinnerIdioma.SetSelection(i);
				}
			}

			Button btnAceptar = FindViewById<Button>(Resource.Id.btnAceptar);
			btnAceptar.Click += btnAceptar_Click;
		}

		private void spinnerIdioma_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var spinner = (Spinner)sender;
			Idioma = string.Format("{0}", spinner.GetItemAtPosition(e.Position));
		}

		//Guardamos la matrícula, el PIN y el idioma y los devolvemos a la actividad principal
		private void btnAceptar_Click(object sender, EventArgs e)
		{
			var txtMatricula = FindViewById<EditText>(Resource.Id.txtMatricula);
			var txtPin = FindViewById<EditText>(Resource.Id.txtPin);
			Escribir_Valor("matricula.ini", txtMatricula.Text);
			Escribir_Valor("matriculapin.ini", txtPin.Text);
			Escribir_Valor("idioma.ini", Idioma);

			var activityMain = new Intent(this, typeof(MainActivity));
			activityMain.PutExtra("MATRICULA", txtMatricula.Text);
			activityMain.PutExtra("PIN", txtPin.Text);
			// The caller receives these extras through its activity result; the Intent's target
			// class plays no part in returning it.
			SetResult(Result.Ok, activityMain);
			Finish();
		}

		private String Leer_Valor(String Fichero)
		{
			try
			{
				var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				StreamReader leerdeinterno = new StreamReader(Path.Combine(documentsPath, Fichero));
				String valor = leerdeinterno.ReadLine();
				leerdeinterno.Close();
				leerdeinterno.Dispose();
				// Only the first line counts. An empty file makes ReadLine give null, which
				// becomes empty text, and a missing or unreadable file also gives empty text
				// through the catch.
				return valor ?? "";
			}
			catch (System.Exception)
			{
				return "";
			}
		}

		private void Escribir_Valor(String Fichero, String Valor)
		{
			var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			// false overwrites any earlier value. Unlike Leer_Valor, nothing catches a failure
			// here, so it reaches the click handler before SetResult and Finish run.
			StreamWriter escribiralinterno = new StreamWriter(Path.Combine(documentsPath, Fichero), false);
			escribiralinterno.WriteLine(Valor);
			escribiralinterno.Close();
			escribiralinterno.Dispose();
		}
	}
}
