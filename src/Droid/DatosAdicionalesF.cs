/*
 * An Android screen collects extra data from the user and hands it back to the activity that
 * started it. OnCreate loads the layout, fills two spinners from the same horassemana array, and
 * wires a date picker, a time picker and the send button. It then reads matricula.ini and
 * idioma.ini from the personal documents folder to prefill a field and relabel the screen. Spinner
 * and dialog callbacks store choices in fields or text views, and btnEnviar_Click gathers them
 * into result extras DATO1 to DATO5 before closing.
 */
using System;
using System.IO;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using Android.Locations;
using Android.Telephony;
using Android.Content;
using Android.Runtime;
using Android.Provider;
using static Android.Widget.AdapterView;
using Uri = Android.Net.Uri;
using Android.Media;
using Android.Support.V4.Content;
using static Android.Support.V4.Content.FileProvider;
using Android.Views;
using Android.Annotation;
using Android.Graphics;

namespace WelroLia.Droid
{
    /// <summary>
    /// Portrait-locked activity; its values reach the caller only through SetResult, so the caller
    /// must start it for a result.
    /// </summary>
    [Activity(Label = "DatosAdicionalesF", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DatosAdicionalesF : Activity
    {
        /// <summary>
        /// Language code read from idioma.ini; it falls back to "ES" when the file cannot be read.
        /// </summary>
        string Idioma;
        Button button1;
        Button button2;
        Button btnEnviar;
        TextView txtDato1A;
        TextView txtDato1B;
        TextView textView3;
        TextView textViewA1A;
        TextView textViewA1B;
        TextView textViewA2;
        TextView textViewA3;
        TextView textViewA4;
        /// <summary>
        /// These five fields are sent back under keys with the same names; DATO2 and DATO3 come
        /// from the spinners, DATO1 and DATO4 are built on send, and DATO5 is only ever assigned an
        /// empty string here.
        /// </summary>
        string DATO1 = "";
        string DATO2 = "";
        string DATO3 = "";
        string DATO4 = "";
        string DATO5 = "";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Window features must be requested before SetContentView, or Android throws.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.DatosAdicionalesScreentLayout);
            // Keeps the display awake while this screen is in front.
            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            DATO1 = "";
            DATO2 = "";
            DATO3 = "";
            DATO4 = "";
            DATO5 = "";
            btnEnviar = FindViewById<Button>(Resource.Id.btnEnviar);
            button1 = FindViewById<Button>(Resource.Id.button1);
            button2 = FindViewById<Button>(Resource.Id.button2);
            textView3 = FindViewById<TextView>(Resource.Id.textView3);
            textViewA1A = FindViewById<TextView>(Resource.Id.textViewA1A);
            textViewA1B = FindViewById<TextView>(Resource.Id.textViewA1B);
            textViewA2 = FindViewById<TextView>(Resource.Id.textViewA2);
            textViewA3 = FindViewById<TextView>(Resource.Id.textViewA3);
            textViewA4 = FindViewById<TextView>(Resource.Id.textViewA4);
            txtDato1A = FindViewById<TextView>(Resource.Id.txtDato1A);
            txtDato1B = FindViewById<TextView>(Resource.Id.txtDato1B);

            // Android normally reports the initial selection as well, so DATO2 holds the first
            // horassemana entry even if the user never touches this spinner.
            Spinner spinner1 = FindViewById<Spinner>(Resource.Id.spinner1);
            spinner1.ItemSelected += new EventHandler<ItemSelectedEventArgs>(spinner1_ItemSelected);
            var adapter1 = ArrayAdapter.CreateFromResource(
                    this, Resource.Array.horassemana, Android.Resource.Layout.SimpleSpinnerItem);

            adapter1.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinner1.Adapter = adapter1;


            // Same source array as spinner1, but the handler writes DATO3.
            Spinner spinner2 = FindViewById<Spinner>(Resource.Id.spinner2);
            spinner2.ItemSelected += new EventHandler<ItemSelectedEventArgs>(spinner2_ItemSelected);
            var adapter2 = ArrayAdapter.CreateFromResource(
                    this, Resource.Array.horassemana, Android.Resource.Layout.SimpleSpinnerItem);

            adapter2.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinner2.Adapter = adapter2;


            // If the user sends without picking a date or time, DATO1 becomes a single space.
            txtDato1A.Text = "";
            txtDato1B.Text = "";

            btnEnviar.Click += btnEnviar_Click;

            button1.Click += button1_Click;

            // Opens a 24-hour time picker starting at 00:00; the chosen time goes to OnTimeSet.
            button2.Click += delegate {
                TimePickerDialog dialog = new TimePickerDialog(this, OnTimeSet, 0, 0, true);
                dialog.Show();
            };

            // Both calls write to views, so they must run after the FindViewById lookups above.
            Leer_Valores_Defecto();
            Cargar_Idioma();


        }



        void spinner1_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            // The adapter item is a Java object; ToString yields the text shown in the spinner.
            DATO2 = spinner.GetItemAtPosition(e.Position).ToString();
        }

        void spinner2_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            DATO3 = spinner.GetItemAtPosition(e.Position).ToString();
        }


        /// <summary>
        /// Writes the date as day/month/year with two-digit day and month, so day 7 and month 9
        /// become "07/09/" followed by the year.
        /// </summary>
        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            var tx1 = e.Date.Day.ToString("00");
            var tx2 = e.Date.Month.ToString("00");
            var tx3 = e.Date.Year.ToString();

            txtDato1A.Text = tx1 + "/" + tx2 + "/" + tx3;
        }

        void OnTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // Pads both parts, so 9 hours and 5 minutes become "09:05".
            txtDato1B.Text = e.HourOfDay.ToString("00") + ":" + e.Minute.ToString("00");
        }


        /// <summary>
        /// Only the first line of matricula.ini is used, and it goes into editText1; any exception
        /// leaves that field empty.
        /// </summary>
        void Leer_Valores_Defecto()
        {
            try
            {
                StreamReader reader = new StreamReader(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "matricula.ini"));
                string linea = "";
                linea = reader.ReadLine();
                reader.Close();
                reader.Dispose();
                TextView txtMatricula = FindViewById<TextView>(Resource.Id.editText1);
                txtMatricula.Text = linea;
            }
            catch (Exception ex)
            {
                TextView txtMatricula = FindViewById<TextView>(Resource.Id.editText1);
                txtMatricula.Text = "";
            }

        }

        void Cargar_Idioma()
        {
            try
            {
                // Preset so that Idioma stays "ES" if opening the file throws; an empty file makes
                // ReadLine return null, so no branch matches and the layout texts remain.
                Idioma = "ES";
                StreamReader reader = new StreamReader(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "idioma.ini"));
                Idioma = reader.ReadLine();
                reader.Close();
                reader.Dispose();
                // Ponemos los textos
                if (Idioma == "ES")
                {
                    textView3.Text = "Datos Adicionales";
                    btnEnviar.Text = "ENVIAR";
                    textViewA1A.Text = "Fecha llegada estimada:";
                    textViewA1B.Text = "Hora llegada estimada:";
                    textViewA2.Text = "Horas disponibles en llegada:";
                    textViewA3.Text = "Horas bisemanales disponibles:";
                    textViewA4.Text = "Pausa fin de semana:";
                }
                // Only "ES" sets the five field labels; this and the later codes change just the
                // title and the send button.
                if (Idioma == "FR")
                {
                    textView3.Text = "Observations";
                    btnEnviar.Text = "ENVOYER";
                }
                if (Idioma == "EN")
                {
                    textView3.Text = "Remarks";
                    btnEnviar.Text = "SEND";
                }
                if (Idioma == "IT")
                {
                    textView3.Text = "Osservazioni";
                    btnEnviar.Text = "Invia";
                }
                if (Idioma == "DE")
                {
                    textView3.Text = "Bemerkungen ";
                    btnEnviar.Text = "Einreichen";
                }
                if (Idioma == "RU")
                {
                    textView3.Text = "Attentie";
                    btnEnviar.Text = "Trimiteți";
                }
                if (Idioma == "PO")
                {
                    textView3.Text = "Uwagi";
                    btnEnviar.Text = "Prześlij";
                }
                if (Idioma == "CZ")
                {
                    textView3.Text = "Připomínky";
                    btnEnviar.Text = "Prześlij";
                }
                if (Idioma == "HU")
                {
                    textView3.Text = "Megjegyzések";
                    btnEnviar.Text = "Előfordulási";
                }
                if (Idioma == "SL")
                {
                    textView3.Text = "Pripomienky";
                    btnEnviar.Text = "Odošlite";
                }
            }
            catch (Exception ex)
            {
                // No labels are rewritten here, so the layout's own texts stay on screen.
                Idioma = "ES";
            }

        }


        private void button1_Click(object sender, EventArgs e)
        {
            // DatePickerDialog counts months from zero, hence Month - 1: March (3) is passed as 2.
            DateTime hoy = DateTime.Today;
            DatePickerDialog dialog = new DatePickerDialog(this, OnDateSet, hoy.Year, hoy.Month - 1, hoy.Day);
            // DateTime.Today is local midnight, so its Unix milliseconds block any day before
            // today.
            dialog.DatePicker.MinDate = new DateTimeOffset(hoy).ToUnixTimeMilliseconds();
            dialog.Show();
        }


        void btnEnviar_Click(object sender, EventArgs e)
        {
            // Joins date and time with a space, for example "07/09/<year> 09:05"; these are the
            // same views held in txtDato1A and txtDato1B.
            DATO1 = FindViewById<TextView>(Resource.Id.txtDato1A).Text + " " + FindViewById<TextView>(Resource.Id.txtDato1B).Text;

            CheckBox checkbox1 = FindViewById<CheckBox>(Resource.Id.checkBox1);
            // The checkbox becomes "S" when checked and "N" otherwise.
            DATO4 = "N";
            if (checkbox1.Checked == true)
            {
                DATO4 = "S";
            }
            
            // The intent only carries the extras back; SetResult does not start MainActivity.
            var intent = new Intent(this, typeof(MainActivity));
            // Adding extra data to intent
            intent.PutExtra("DATO1", DATO1);
            intent.PutExtra("DATO2", DATO2);
            intent.PutExtra("DATO3", DATO3);
            intent.PutExtra("DATO4", DATO4);
            intent.PutExtra("DATO5", DATO5);

            // The result has to be set before Finish for the caller's OnActivityResult to receive
            // it.
            SetResult(Result.Ok, intent);

            // This pause runs on the UI thread, so the screen is frozen for 200 ms before it
            // closes.
            System.Threading.Thread.Sleep(200);
            Finish();
        }

        /// <summary>
        /// Uses RunOnUiThread so the toast can be requested from any thread.
        /// </summary>
        public void Mostrar_Mensaje(string Mensaje)
        {
            this.RunOnUiThread(() => Toast.MakeText(this, Mensaje, ToastLength.Long).Show());
        }

        /// <summary>
        /// The Ok button has an empty handler, so it only dismisses the alert; the builder is
        /// filled on the calling thread and shown on the UI thread.
        /// </summary>
        public void Mostrar_Alarma(string Mensaje)
        {
            AlertDialog.Builder alerta = new AlertDialog.Builder(this);
            alerta.SetTitle("WelroLia");
            alerta.SetMessage(Mensaje);
            alerta.SetPositiveButton("Ok", (senderAlert, args) =>
            {
            });

            this.RunOnUiThread(() => alerta.Show());
        }

    }
}
