// Generated from Resources/ and Properties/AndroidManifest.xml by Debian's aapt (aapt package -m),
// with the names in the case of the files, as Xamarin.Android's Resource.designer.cs has them.
namespace WelroLia.Droid
{
	public partial class Resource
	{
		public partial class Array
		{
			public const int horassemana = 2130968576;
			public const int idiomas = 2130968577;
		}

		public partial class Drawable
		{
			public const int icon_01047 = 2130837504;
			public const int radio = 2130837505;
			public const int radio2 = 2130837506;
			public const int radio2_activate = 2130837507;
			public const int Radio3 = 2130837508;
			public const int Radio3_activate = 2130837509;
			public const int Radio4 = 2130837510;
			public const int Radio4_activate = 2130837511;
			public const int Radio5 = 2130837512;
			public const int Radio5_activate = 2130837513;
			public const int Radio6 = 2130837514;
			public const int Radio6_activate = 2130837515;
			public const int Radio7 = 2130837516;
			public const int Radio7_activate = 2130837517;
			public const int radio8 = 2130837518;
			public const int radio8_activate = 2130837519;
			public const int radio_activate = 2130837520;
		}

		public partial class Id
		{
			public const int textView3 = 2131099648;
			public const int editText1 = 2131099649;
			public const int textViewA1A = 2131099650;
			public const int txtDato1A = 2131099651;
			public const int button1 = 2131099652;
			public const int textViewA1B = 2131099653;
			public const int txtDato1B = 2131099654;
			public const int button2 = 2131099655;
			public const int textViewA2 = 2131099656;
			public const int spinner1 = 2131099657;
			public const int textViewA3 = 2131099658;
			public const int spinner2 = 2131099659;
			public const int textViewA4 = 2131099660;
			public const int checkBox1 = 2131099661;
			public const int btnEnviar = 2131099662;
			public const int btnMenu00 = 2131099663;
			public const int lblMatricula = 2131099664;
			public const int textView2 = 2131099665;
			public const int textBox2 = 2131099666;
			public const int textView4 = 2131099667;
			public const int txtObservaciones = 2131099668;
			public const int btnFoto = 2131099669;
			public const int btnGaleria = 2131099670;
			public const int btnEliminar = 2131099671;
			public const int listView1 = 2131099672;
			public const int progressBarframeIn = 2131099673;
			public const int lblEstado = 2131099674;
			public const int linearIdentificacion = 2131099675;
			public const int imageButtonMatricula = 2131099676;
			public const int textViewMatricula = 2131099677;
			public const int imageButtonCMR = 2131099678;
			public const int imageButtonIncidencia = 2131099679;
			public const int linearLayout2 = 2131099680;
			public const int imageButtonAnteriorSubcarpeta = 2131099681;
			public const int textViewLugar = 2131099682;
			public const int imageButtonSiguienteSubcarpeta = 2131099683;
			public const int linearLayout1 = 2131099684;
			public const int textView7 = 2131099685;
			public const int linearOrigen = 2131099686;
			public const int textView15 = 2131099687;
			public const int textView5 = 2131099688;
			public const int linearContenido = 2131099689;
			public const int textView6 = 2131099690;
			public const int linearLayout3 = 2131099691;
			public const int textView16 = 2131099692;
			public const int textView8 = 2131099693;
			public const int textView9 = 2131099694;
			public const int textView10 = 2131099695;
			public const int linearLayout4 = 2131099696;
			public const int textView11 = 2131099697;
			public const int textView12 = 2131099698;
			public const int textView13 = 2131099699;
			public const int textView14 = 2131099700;
			public const int btnnotas = 2131099701;
			public const int viewpager = 2131099702;
			public const int TextViewEstado = 2131099703;
			public const int txtMatricula = 2131099704;
			public const int txtPin = 2131099705;
			public const int spinnerIdioma = 2131099706;
			public const int btnAceptar = 2131099707;
			public const int imageButton1 = 2131099708;
			public const int textView0 = 2131099709;
		}

		public partial class Layout
		{
			public const int DatosAdicionalesScreentLayout = 2130903040;
			public const int incidenciasF = 2130903041;
			public const int Main = 2130903042;
			public const int MatriculaF = 2130903043;
			public const int Notasf = 2130903044;
			public const int spinner_item = 2130903045;
		}

		public partial class String
		{
			public const int FTPdirectorio = 2131034112;
			public const int cl = 2131034113;
			public const int FTPUsuario = 2131034114;
			public const int FTPPassword = 2131034115;
		}
	}
}
