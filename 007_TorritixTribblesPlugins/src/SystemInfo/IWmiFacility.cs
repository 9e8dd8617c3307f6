using Torritix.Tribbles.Common.Logging;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Management;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
	public interface IWmiFacility
	{
		/// <summary>
		/// Executes a wql query to retrieve the required properties
		/// </summary>
		/// <param name="query"></param>
		/// <returns>Query results in the form of null, any zero or more ManagementObject's</returns>
		List<WmiManagementItem> ExecuteQuery(string query);

		/// <summary>
		/// Executes a wql query to retrieve the required properties on the specified namespace.
		/// </summary>
		/// <param name="query"></param>
		/// <param name="wmiNamespace">WMI namespace to use eg Microsoft.SharedToolServices.ApplicationAccess</param>
		/// <returns>Query results in the form of null, any zero or more ManagementObject's</returns>
		List<WmiManagementItem> ExecuteQuery(string query, string wmiNamespace);
	}
}
