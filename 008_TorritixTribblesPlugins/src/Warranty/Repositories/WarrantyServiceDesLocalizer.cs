/*
 * Turns a per-language resource table into a map from uppercased service level code to translated
 * description. Callers then use that map to test whether a code is known and to fetch its
 * description. Init runs once from the constructor, so an instance keeps the table for the
 * language it was built with.
 */
namespace Torritix.Tribbles.Plugins.Warranty.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Torritix.Tribbles.Plugins.Warranty.Configuration;

    internal class WarrantyServiceDesLocalizer
    {
        private Dictionary<string, string> serviceDesDictionary;
        
        internal WarrantyServiceDesLocalizer(string lan)
        {
            this.Init(lan);
        }

        internal string Lan { get; private set; }
        
        /// <summary>
        /// Needs at least four underscore-separated parts and joins the third and fourth, dropping
        /// the fourth's text from its first dot; for example "x_y_ABC_DEF.ext" gives "ABC_DEF".
        /// Shorter names give an empty string.
        /// </summary>
        internal static string ParseServiceLevelCode(string name)
        {
            var parts = name.Split('_');
            if (parts.Count() < 4)
            {
                PluginContext.Logger.Debug("[ParseServiceLevelCode] input({0}) format is not supported.", name);
                return string.Empty;
            }

            return parts[2] + "_" + parts[3].Split('.')[0];
        }
        internal bool ContainsServiceLevelCode(string slc)
        {
            return !string.IsNullOrEmpty(this.MatchServiceLevelCode(slc));
        }

        internal string ObtainTranslatedServiceDescription(string slc)
        {
            string key = this.MatchServiceLevelCode(slc);

            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            // An exact match returns slc as the caller passed it, so it is uppercased here to fit
            // the stored keys.
            return this.serviceDesDictionary[key.ToUpper()];
        }

        private void Init(string lan)
        {
            this.Lan = lan;
            this.serviceDesDictionary = new Dictionary<string, string>();
            // An empty or missing table leaves the dictionary empty, so every lookup then finds
            // nothing.
            string tableContent = Config.ResourceManager.GetString("WarrantyServiceDescriptions_" + lan);
            if (!string.IsNullOrEmpty(tableContent))
            {
                try
                {
                    string lineBreak = "\r\n";
                    var rows = tableContent.Split(new string[] { lineBreak }, StringSplitOptions.RemoveEmptyEntries);
                    // Starts at 1 because the first row is treated as a header.
                    for (int i = 1; i < rows.Length; i++)
                    {
                        var item = rows[i];
                        var slcDesPair = item.Split(',');

                        var serviceLevelCode = ParseServiceLevelCode(slcDesPair[0]);

                        // Keys are uppercased for case-insensitive lookup, and a duplicate code
                        // keeps its first description.
                        if (!string.IsNullOrEmpty(serviceLevelCode) && !this.serviceDesDictionary.ContainsKey(serviceLevelCode.ToUpper()))
                        {
                            this.serviceDesDictionary.Add(serviceLevelCode.ToUpper(), slcDesPair[1]);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A malformed row, such as one without a comma, ends parsing here, but rows
                    // added before it stay in the dictionary.
                    PluginContext.Logger.Error("Error occured when try to parse the warranty description dictionary for {0}:{1}", lan, e.Message);
                }
            }
            else if (!lan.ToLower().Equals("en"))
            {
                PluginContext.Logger.Warning("Could not find the warranty description dictionary for {0}", lan);
            }
        }
        private string MatchServiceLevelCode(string slc)
        {
            // Tries an exact key first, then the first key that contains the uppercased code.
            return this.serviceDesDictionary.ContainsKey(slc.ToUpper())
                       ? slc
                       : this.serviceDesDictionary.Keys.FirstOrDefault(key => key.Contains(slc.ToUpper()));
        }
    }
}
