/*
 * Data types the service returns through XmlSerializer: the auto-check result, the per-update
 * record held in ApplicationStatus.Updates, and the state enums that both use.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ExternalSoldeVios
{
    public class AutoCheckStatus
    {
        public Status Status { get; set; }
        public string Exception { get; set; }
    }

    public class Update
    {
        public string Name;
        public string Version;
        public string Size;
        public string Hash;        
        public string Type;
        public Criticality Criticality;
        public UpdateStatus Status;
        public string UniqueId;
        public string DownloadUrl;
        public string LocalPath;
        public string PackageId;
    }

    public enum Criticality
    {
        /// <summary>
        /// Numbering starts at 1, so a field left at its default of zero matches neither name.
        /// </summary>
        Critical = 1,
        Recommended = 2
    }
    public enum UpdateStatus
    {
        ReadyToDownload,
        DownloadFailed,
        Downloaded,
        ReadyToInstall,
        Installed,
        InstallFailed,
        InstalledRebootRequired
    }

    public enum Status
    {
        Enabled,
        Disabled,
        /// <summary>
        /// SoldeVios returns Unknown when the service cannot be reached or a call fails.
        /// </summary>
        Unknown,
        NotSupported,
        Success
    }

    public enum AppState
    {
        Initializing,
        Checking,
        Canceled,
        UpToDate,
        ReadyToDownload,
        ReadyToInstall,
        Downloading,
        Installing,
        UpdatesComplete,
        InstallingBios,
        /// <summary>
        /// SoldeVios sets Unknown on a connection or call failure, and the Exception text then
        /// explains why.
        /// </summary>
        Unknown,
        ServiceUnavaialabe
    }
}
