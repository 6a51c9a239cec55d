/*
 * Checks that DatosAdicionalesF opens with the saved matricula.ini in editText1 and, once sent,
 * returns the chosen date, time, spinner values and checkbox in its Ok result.
 */
using System;
using Xunit;

namespace WelroLia.Tests
{
	public class DatosAdicionalesFTests : PruebaTelefono
	{
		public DatosAdicionalesFTests(ServidorFtp ftp) : base(ftp)
		{
		}

		[Fact]
		public void Los_datos_adicionales_vuelven_en_el_resultado()
		{
			Guardar("matricula.ini", "1234ABC");
			Telefono.Start("DatosAdicionalesF");
			Assert.Equal("1234ABC", Texto("editText1"));

			Telefono.Tap("button1");
			Telefono.Date(new DateTime(2027, 3, 7));
			Telefono.Tap("button2");
			Telefono.Time(14, 5);
			Telefono.Pick("spinner1", 8);
			Telefono.Pick("spinner2", 45);
			Telefono.Tap("checkBox1");
			Telefono.Tap("btnEnviar");

			// Sending finishes the activity, so the device's Ended signal is what shows that the
			// result has come back.
			Assert.True(Telefono.Ended.Wait(TimeSpan.FromMinutes(2)));
			Assert.True(Mostro("result: Ok DATO1=\"07/03/2027 14:05\" DATO2=\"8\" DATO3=\"45\" DATO4=\"S\" DATO5=\"\""));
		}
	}
}
