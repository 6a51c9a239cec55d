// Stand-in for Java.Lang, Java.IO and Java.Util of Mono.Android: only what the app calls.
namespace Java.Lang
{
	public class Object
	{
	}

	public interface ICharSequence
	{
	}

	public class String : Object, ICharSequence
	{
		readonly string valor;

		public String(string valor)
		{
			this.valor = valor;
		}

		public override string ToString() => valor;
	}
}

namespace Java.IO
{
	/// <summary>A path on the device, as java.io.File.</summary>
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public File(File dir, string name) : this(System.IO.Path.Combine(dir.Path, name))
		{
		}

		public string Path { get; }
		public string Name => System.IO.Path.GetFileName(Path);

		public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

		public bool Mkdirs()
		{
			if (Exists()) return false;
			System.IO.Directory.CreateDirectory(Path);
			return true;
		}

		public bool Delete()
		{
			if (!System.IO.File.Exists(Path)) return false;
			System.IO.File.Delete(Path);
			return true;
		}
	}
}

namespace Java.Util
{
	// Stand-in: the app imports this namespace and uses none of its types.
	class Vacio { }
}
