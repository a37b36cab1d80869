using System.Runtime.CompilerServices;
using TelleRa.DotNet.Database;
using TelleRa.ServerUtility;

namespace TelleRa.DotNet.Database
{
	/// <summary>
	/// The DBUtility class contains methods to help in various database related tasks.  This class
	/// should not be instatiated.  All methods within the class are static and should
	/// be called explicitedly.
	/// </summary>
	public class DBUtility
	{
		/// <summary>
		/// Constructor.
		/// Don't use, Class is static.
		/// </summary>
		public DBUtility()
		{
        }
    }
}
