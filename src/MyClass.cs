/*
 * Empty public class with only a parameterless constructor and no state.
 */
using Xamarin.Forms;

namespace WelroLia
{
	public class MyClass
	{
		public MyClass()
		{
		}
	}
}
