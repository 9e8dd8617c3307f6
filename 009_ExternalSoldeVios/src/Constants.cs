/*
 * Holds the shared names and paths: the named-pipe service identifiers with their net.pipe base
 * address, the data and log folders under the machine-wide application data folder, and the
 * default log level.
 */
using System;
using System.IO;

namespace ExternalSoldeVios
{
    public static class Constants
    {
        public const string WinSvcPipeName = "WinSvcReceiverPipe_4e9dbae5-7d0b-4c6f-af63-2dfcae65839d";
        public const string WinSvcEndpointName = "Receiver_308fb0b1-585f-404c-abb4-6bedfed90039";
        public const string PipeServiceKey = "de54aac4-c96c-468a-bca5-9f23a8e511d3";
        public static string WinSvcPipeBaseUri = "net.pipe://localhost/";

        public static class File
        {
            public static string AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppDataSubDirectory);
            /// <summary>
            /// Static initializers run in textual order, so AppDataPath must stay above LogPath;
            /// both paths end in a backslash, the log folder being Torritix\Update\Logs\ under the
            /// application data folder.
            /// </summary>
            public static string LogPath = Path.Combine(AppDataPath, "Logs" + @"\");

            public const string AppDataSubDirectory = @"Torritix\Update" + @"\";
            /// <summary>
            /// 5 × 1024 × 1024 = 5,242,880 bytes.
            /// </summary>
            public const Int32 MaxLogFileSizeInBytes = 5 * 1024 * 1024; // 5MB
        }

        public static class ConfigDefault
        {
            public const string LogLevel = "Debug";
        }
    }
}
