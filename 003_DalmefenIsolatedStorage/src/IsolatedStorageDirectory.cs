using System.IO.IsolatedStorage;
using System.Reflection;
using System.Security.Policy;

namespace Dalmefen.IsolatedStorage
{
	public class IsolatedStorageDirectory
	{

		private static string _dirName = null;
		public static string DirectoryName
		{
			get
			{
				if (_dirName == null)
				{
					// Scope is machine-wide and per assembly, keyed by the assembly's strong name.
					IsolatedStorageFile file = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, typeof(StrongName), typeof(StrongName));
					// The root path is read through a non-public property, since the store exposes
					// no public member giving its folder: RootDirectory on .NET Framework, Root on Mono.
					_dirName = (typeof(IsolatedStorageFile).GetProperty("RootDirectory",BindingFlags.NonPublic | BindingFlags.Instance) ?? typeof(IsolatedStorageFile).GetProperty("Root",BindingFlags.NonPublic | BindingFlags.Instance)).GetValue(file,null).ToString();
				}
				return _dirName;
			}
		}

		public IsolatedStorageDirectory()
		{
		}
	}
}
