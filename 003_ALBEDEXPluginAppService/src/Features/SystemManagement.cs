/*
 * Looks up the user name of the machine's signed-in session through a WMI query on
 * Win32_ComputerSystem, and returns null whenever the query or read fails.
 */
namespace ALBEDEX.Plugin.AppService.Features
{
    using Constants;
    using Torritix.Client.Framework.Plugin;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Management;

    public class SystemManagement
    {
        public static string GetUserName()
        {
            string username = null;

            try
            {
                using (var query = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem"))
                using (var collection = query.Get())
                {
                    var objList = collection.Cast<ManagementBaseObject>();
                    // First throws when the query returns no objects; the catch below turns that,
                    // like any WMI error, into a null result.
                    username = (string)objList.First()["UserName"];
                }
            }
            catch (Exception)
            {
                username = null;
            }

            return username;
        }
    }
}
