/*
 * Checks a remote store for a newer signed top-level manifest, works out which content packages or
 * single files differ from the local repository, downloads them asynchronously and installs them
 * with rollback. CheckUpdate and StartDownloading both fetch the top-level manifest and call
 * GetDownloadList, which compares package entries and fetches per-package content manifests.
 * StartDownloading then starts one WebClient per entry, and the completion handler verifies each
 * checksum and sets the status to Downloaded once every entry has arrived. ApplyUpdate must come
 * after that: it copies each completed item into the repository and records every renamed original
 * and new copy in AffectedFileQueue, then either installs the queued manifests and deletes backups
 * or restores from the queue. All state lives in instance lists and queues shared between these
 * calls and the download event handlers, and CleanUp resets it at the start of each download run
 * and on cancel.
 */
using Torritix.Tribbles.ContentUpdate.Common;
using Torritix.Tribbles.ContentUpdate.Manifest;
using MDLC.Tools.XmlSigning.Verify;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;

namespace Torritix.Tribbles.Plugins.ContentUpdate.Repositories
{
    using Constants = Torritix.Tribbles.ContentUpdate.Common.Constants;

    public class ContentUpdateRepository : IContentUpdateRepo
    {
        /// <summary>
        /// Entities chosen for the current download run, either whole packages or single files; its
        /// count is the target CompleteList must reach before the status becomes Downloaded.
        /// </summary>
        List<ContentEntity> DownloadList = new List<ContentEntity>();
        /// <summary>
        /// Entities whose downloaded file matched its checksum, in completion order; ApplyUpdate
        /// applies exactly these and nothing else.
        /// </summary>
        List<ContentEntity> CompleteList = new List<ContentEntity>();
        /// <summary>
        /// Every path touched while applying, in order: backup names of replaced originals and the
        /// newly copied targets. On success only the backup-named entries are deleted; on failure
        /// backups are renamed back and the other entries deleted.
        /// </summary>
        Queue<string> AffectedFileQueue = new Queue<string>();
        /// <summary>
        /// Downloaded top-level and content manifest paths, filled while building the download
        /// list; ApplyUpdate copies them into the repository only after all content applied, so
        /// local manifests are replaced only together with their content.
        /// </summary>
        Queue<string> AffectedManifestQueue = new Queue<string>();
        /// <summary>
        /// One client per download entity, kept so CancelDownload can cancel every outstanding
        /// request.
        /// </summary>
        List<WebClient> WebClientList = new List<WebClient>();

        /// <summary>
        /// Shared progress state exposed through UpdateStatus: StartDownloading sets Idle then
        /// Downloading, the completion handler sets Downloaded or Failed, and ApplyUpdate sets
        /// Applying, RollingBack or ReadyToLaunch.
        /// </summary>
        private UpdatingStatusEnum downloadingStatus = UpdatingStatusEnum.Idle;

        /// <summary>
        /// Obtains OS of the current computer
        /// </summary>
        private SupportedOS OS
        {
            get
            {
                // Any OS string containing the characters "10" maps to Win10; every other value,
                // including an empty one, maps to Win8.
                return PluginContext.OS.Contains("10") ? SupportedOS.Win10 : SupportedOS.Win8;
            }
        }

        /// <summary>
        /// Obtains Language of the current computer
        /// </summary>
        private SupportedLanguage Language
        {
            get
            {
                try
                {
                    // Only the first two characters are parsed as an enum member name, so a value
                    // like "fr-FR" yields the member fr if it exists; an unknown name, or a string
                    // shorter than two characters (ArgumentOutOfRangeException derives from
                    // ArgumentException), falls back to en.
                    return string.IsNullOrEmpty(PluginContext.Language) ?
                        SupportedLanguage.en :
                        (SupportedLanguage)Enum.Parse(typeof(SupportedLanguage), PluginContext.Language.Substring(0, 2));
                }
                catch (ArgumentException)
                {
                    // the default value
                    return SupportedLanguage.en;
                }
            }
        }



        #region internal method
        /// <summary>
        /// Restore all files that have been modified.
        /// </summary>
        private void RestoreAffectedFiles()
        {
            // Newest first, so that a copy this run created is deleted before the backup of the
            // file it replaced is renamed back to its normal name.
            foreach (var path in AffectedFileQueue.Reverse())
            {
                if (Constants.IsTempFileName(path))
                {
                    File.Move(path, Constants.GetNormalFileNameBack(path));
                }
                else
                {
                    File.Delete(path);
                }
            }
            AffectedFileQueue.Clear();
        }

        /// <summary>
        /// Delete tempory files.
        /// </summary>
        private void DeleteTempFiles()
        {
            while (AffectedFileQueue.Count > 0)
            {
                var path = AffectedFileQueue.Dequeue();
                // After a successful apply only the backups are removed; newly copied files stay
                // in place, and the queue ends empty either way.
                if (Constants.IsTempFileName(path))
                {
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// Clean up all necessary temporary files.
        /// </summary>
        private void CleanUp()
        {
            try
            {
                // Every list and queue is reset so a new run cannot carry entries over from an
                // earlier check or run.
                DownloadList.Clear();
                CompleteList.Clear();
                WebClientList.Clear();
                AffectedFileQueue.Clear();
                AffectedManifestQueue.Clear();
                var folder = Constants.GetDownloadFolderPath(null);
                // delete the download folder
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception e)
            {
                // Failures are only logged, so a cancel or a new download run still proceeds when
                // the folder cannot be removed.
                PluginContext.Logger.Warning("Failed to clean up the download folder:{0}", e.Message);
            }
        }

        /// <summary>
        /// Apply a downloaded item to local repository(zip file will be unziped)
        /// </summary>
        /// <param name="entity">the entity in the repository</param>
        /// <returns>whether it is successfully applied</returns>
        private bool ApplyDownloadItem(ContentEntity entity)
        {
            var result = false;
            var path = Constants.GetDownloadFolderPath(entity.Path);
            // An archive is extracted into a fresh GUID-named folder under the download folder, so
            // separate extractions never collide, and its entries are applied one by one; any
            // other file is copied straight to the same relative path in the local repository.
            if (PluginUtils.IsZipArchive(path))
            {
                // if the entity is a zip archive
                var archiveFolderPath = Constants.GetDownloadFolderPath(Guid.NewGuid().ToString());
                Directory.CreateDirectory(archiveFolderPath);
                PluginContext.Logger.Debug("Created {0} for extracting zip archive:{1}", archiveFolderPath, Path.GetFileName(path));
                if (PluginUtils.UnzipPackage(path, archiveFolderPath))
                {
                    PluginContext.Logger.Debug("Zip archive:{1} has been extracted to {0}", archiveFolderPath, Path.GetFileName(path));
                    if (ApplyPackage(entity as ContentPackage, archiveFolderPath))
                    {
                        PluginContext.Logger.Info("Package:{0} has been updated to local repository.", entity.Name);
                        result = true;
                    }
                }
            }
            else
            {
                result = ApplySingleFile(path, Constants.GetLocalContentRepoPath(entity.Path));
            }
            // False when extraction or any package entry fails; ApplyUpdate then stops and rolls
            // back everything applied so far.
            return result;
        }

        /// <summary>
        /// Applies an unziped package to local repository
        /// </summary>
        /// <param name="package">The package to be applied</param>
        /// <param name="downloadPathBase">The base path where the downloaded package is unzip</param>
        /// <returns>Whether it is successfully applied</returns>
        private bool ApplyPackage(ContentPackage package, string downloadPathBase)
        {
            // Stops at the first entry that fails and returns false, leaving the entries already
            // copied in AffectedFileQueue for rollback; a package with no entries returns true.
            var result = true;
            PluginContext.Logger.Debug("Package:{0}, total:{1}", Path.GetFileName(package.Path), package.PackageEntities.Count);
            int count = 1;
            foreach (var entity in package.PackageEntities)
            {
                PluginContext.Logger.Debug("Package:{0}, {2}/{1}:{3}", Path.GetFileName(package.Path), package.PackageEntities.Count, count, Path.GetFileName(entity.Path));
                // The source is the entry's path made relative to the package path and joined to
                // the extraction folder; the target is the entry's own path mapped into the local
                // repository.
                var fileSource = Path.Combine(downloadPathBase, Constants.GetPackageRelativePath(package.Path, entity.Path));
                PluginContext.Logger.Debug("Source:{0}", fileSource);
                var fileTarget = Constants.GetLocalContentRepoPath(entity.Path);
                PluginContext.Logger.Debug("Target:{0}", fileTarget);
                if (!ApplySingleFile(fileSource, fileTarget))    // if fails to update to the repository
                {
                    result = false;
                    break;
                }
                count++;
            }
            return result;
        }

        /// <summary>
        /// Apply a single file to local repository with its local copy backup.
        /// </summary>
        /// <param name="source">The path of file to be applied</param>
        /// <param name="target">The path of file in local repository</param>
        /// <returns>Whether it is successfully applied</returns>
        private bool ApplySingleFile(string source, string target)
        {
            try
            {
                // An existing target is renamed to its backup name first, so the copy below meets
                // no file at the target and the original can be restored later.
                if (File.Exists(target))
                {
                    var tempTarget = Constants.GetTempFileName(target);
                    File.Move(target, tempTarget);
                    // The backup is queued before the copy, so even a failed copy leaves it
                    // restorable by RestoreAffectedFiles.
                    AffectedFileQueue.Enqueue(tempTarget);
                    PluginContext.Logger.Debug("The local copy of file:{0} has been renamed.", Path.GetFileName(target));
                }

                var targetDirectory = Path.GetDirectoryName(target);
                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }

                File.Copy(source, target);
                // The new copy is queued so a rollback deletes it and a successful run keeps it.
                AffectedFileQueue.Enqueue(target);
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex.Message);
                PluginContext.Logger.Info("File:{0} failed to be updated to local repository.", Path.GetFileName(source));
                // Any exception, such as a missing source, is logged and turned into false instead
                // of propagating, so callers decide whether to roll back.
                return false;
            }
            PluginContext.Logger.Info("File:{0} has been updated to local repository.", Path.GetFileName(source));
            return true;
        }

        /// <summary>
        /// Load the verified manifest
        /// </summary>
        /// <param name="path">The path of which manifest is loaded</param>
        /// <param name="logPrefix">The prefix of log</param>
        /// <returns>The loaded package manifest</returns>
        private PackageManifest LoadManifest(string path, string logPrefix)
        {
            PackageManifest packageManifest = null;
            try
            {
                var manifestHelper = new ManifestHelper();
                packageManifest = manifestHelper.LoadPackageManifest(path, true);
            }
            catch (InvalidSignatureException)
            {
                // A signature failure is rethrown so callers see it as an error; every other load
                // error is logged and yields null, which callers treat as having no manifest.
                throw;
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error("{1}:{0}", ex.Message, logPrefix);
            }
            return packageManifest;
        }

        /// <summary>
        /// Download a single package
        /// </summary>
        /// <param name="requestClient">The client used to make request</param>
        /// <param name="package">The metadata of the package</param>
        private void DownloadPackage(WebClient requestClient, ContentEntity package)
        {
            // The remote URI and the local download path come from the same entity path, which
            // lets the completion handler rebuild the local path from the entity alone.
            Uri remoteFileUri = Constants.GetAkamaiFullPath(package.Path);
            string downloadFilePath = Constants.GetDownloadFolderPath(package.Path);

            // WebClient does not create missing folders for the destination file, so the parent
            // folder is created first.
            if (!Directory.Exists(Path.GetDirectoryName(downloadFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(downloadFilePath));
            }

            // Set the event handlers
            requestClient.DownloadFileCompleted += client_DownloadFileCompleted;
            // The entity is passed as the user token of DownloadFileAsync, so both handlers get it
            // back through UserState.
            requestClient.DownloadProgressChanged += client_DownloadProgressChanged;

            // Make asynchronous download request
            requestClient.DownloadFileAsync(remoteFileUri, downloadFilePath, package);
        }

        /// <summary>
        /// Triggered while the download progress is changed.
        /// </summary>
        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // Logs only at non-zero multiples of ten percent; the event fires per received
                // chunk, so the same step can be logged more than once.
                if (e.ProgressPercentage % 10 == 0 && e.ProgressPercentage > 0)
                {
                    PluginContext.Logger.Info("Downloading {0}, {1}%, File Size:{2} bytes", ((ContentEntity)e.UserState).Name, e.ProgressPercentage, e.TotalBytesToReceive);
                }
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Triggered while the download task is complete without any error.
        /// </summary>
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                //To change the UpdateStatus to "Downloaded" when the downloads are completed.
                var package = e.UserState as ContentEntity;
                // Cancelled downloads are ignored entirely, because CancelDownload has already
                // cleared the lists and the download folder.
                if (package != null)
                {
                    var path = Constants.GetDownloadFolderPath(package.Path);
                    if (!e.Cancelled)
                    {
                        if (e.Error == null)
                        {
                            // verify the hash value
                            var hash = PluginUtils.GetHashFromFile(path);

                            // The file on disk must match the entity's configured checksum
                            // exactly; only then does the entity count as complete.
                            if (package.Checksum.Equals(hash))
                            {
                                PluginContext.Logger.Info("File:{0} has been downloaded successfully!", package.Name);
                                // Completions arrive on pool threads at once: one adds and counts at a time.
                                lock (CompleteList)
                                {
                                    CompleteList.Add(package);

                                    // Downloaded is set only when the verified count equals the
                                    // requested count; with three entries, the third verified
                                    // completion flips the status and DownloadProcess stops waiting.
                                    if (CompleteList.Count == DownloadList.Count)
                                    {
                                        downloadingStatus = UpdatingStatusEnum.Downloaded;
                                    }
                                }
                            }
                            else
                            {
                                PluginContext.Logger.Warning("File:{0} downloaded is corrupted or the checksum of which is misconfigured.", package.Name);
                                PluginContext.Logger.Warning("File:{0} the calculated checksum is {1} and the configured is {2}", package.Name, hash, package.Checksum);
                                // One bad checksum fails the whole run: status Failed, every other
                                // client cancelled, and the download folder removed.
                                downloadingStatus = UpdatingStatusEnum.Failed;

                                //Cancel all downloads if any one is corrupt.
                                CancelDownload();
                            }
                        }
                        else
                        {
                            PluginContext.Logger.Error("File:{0} error:{1}", package.Name, e.Error.Message);
                            downloadingStatus = UpdatingStatusEnum.Failed;

                            //Cancel all downloads if any one is corrupt.
                            CancelDownload();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the handler also marks the run Failed, so the polling loop in
                // DownloadProcess ends.
                downloadingStatus = UpdatingStatusEnum.Failed;
                PluginContext.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Load content manifest in which the list of downloaded content packages in local repository is covered.
        /// </summary>
        /// <param name="packages"></param>
        /// <returns></returns>
        private IEnumerable<ContentPackage> BatchLoadContentManifest(IEnumerable<ContentPackage> packages)
        {
            // Used when no local top-level manifest exists: each relevant package's content
            // manifest is fetched and queued for installation, and every one that loads is
            // returned as a whole package to download, while those that fail to load are skipped.
            List<ContentPackage> loadedPackages = new List<ContentPackage>();
            ManifestHelper manifestHelper = new ManifestHelper();
            foreach (var package in packages)
            {
                // it is a common directory in the Akamai repositoty for hosting all packages' content manifests
                var downloadPath = PluginUtils.DownloadContentManifest(package.Path);
                AffectedManifestQueue.Enqueue(downloadPath);
                var downloadedPackage = manifestHelper.LoadContentManifest(downloadPath, true);
                if (downloadedPackage != null)  // the downloaded contnet manifest might be corrupt.
                {
                    loadedPackages.Add(downloadedPackage);
                }
            }
            return loadedPackages;
        }

        /// <summary>
        /// Check the toplevel upate for a single package
        /// </summary>
        /// <remarks>
        /// if the content manifest in the local repository is not older than the package, return true.
        /// otherwise, or if it is missing or corrupt, return false.
        /// </remarks>
        /// <param name="oldPackage">The package to be checked</param>
        /// <returns></returns>
        private bool IsContentManifestUpToDate(ContentPackage oldPackage)
        {
            var upToDate = false;
            // it is in the local repository
            var localManifestPath = Constants.GetLocalContentRepoPath(oldPackage.Path);
            if (File.Exists(localManifestPath))
            {
                var manifestHelper = new ManifestHelper();
                var oldManifest = manifestHelper.LoadContentManifest(localManifestPath, true);
                if (oldManifest != null)
                {
                    upToDate = !oldManifest.IsNewer(oldPackage);
                }
            }
            return upToDate;
        }

        #endregion

        #region public method
        /// <summary>
        /// Obtain the new/modified content entities by comparing with the old package manifest
        /// </summary>
        /// <param name="oldPath">The path of existing mainfest in the local repository</param>
        /// <param name="newPath">The path of the downloaded mainfest</param>
        /// <returns>The entities that need updating</returns>
        internal IEnumerable<ContentEntity> GetDownloadList(string oldPath, string newPath)
        {
            List<ContentEntity> downloadList = new List<ContentEntity>();

            var manifestHelper = new ManifestHelper();
            // A downloaded manifest that fails to load becomes null and gives no relevant
            // packages, so the result is empty; a bad signature propagates out of LoadManifest
            // instead.
            var newManifest = LoadManifest(newPath, "Loading downloaded manifest");
            AffectedManifestQueue.Enqueue(newPath);
            // Only packages relevant to this machine's OS and language, as derived by the OS and
            // Language properties, are considered.
            var downloadedPackages = newManifest != null ? newManifest.GetReleventPackages(OS, Language) : Enumerable.Empty<ContentPackage>();

            // if the local manifest doesn't exist. we would deal with it separately.
            // 1. obtain all packages' manifests which can be loaded.
            // 2. check any content manifest in which new packages are detected.
            // 3. obtain new entities according to new packages, download the new package completely, 
            // it generally happens in the situation where the toplevel-manifest is updated, 
            // and the local manifest has been deleted or modified or the first run of dcf.

            if (!File.Exists(oldPath))
            {
                // this situation happens when the local manifest doesn't exists or local agent is the first to be run.
                downloadList.AddRange(BatchLoadContentManifest(downloadedPackages));
            }
            else
            {
                // If the local top-level manifest exists but fails to load, the condition below is
                // false and an empty list is returned, unlike the missing-file branch.
                var oldManifest = LoadManifest(oldPath, "Loading local manifest");
                // it is not going to download content manifest to compare if no package is new.
                if (newManifest != null && oldManifest != null)
                {
                    foreach (var newPackage in downloadedPackages)
                    {
                        // Matching uses ContentPackage.Equals; no match means the package is new
                        // to this machine.
                        var oldPackage = oldManifest.Packages.FirstOrDefault(package => package.Equals(newPackage));

                        // By default a package is rechecked when IsNewer reports a difference
                        // between the two top-level manifests; when both carry the same
                        // LastModifiedTime, it is rechecked only if it is absent locally or its
                        // local content manifest is missing, fails to load or is not up to date.
                        bool hasChanges = oldManifest.IsNewer(newManifest);
                        if (oldManifest.LastModifiedTime.Equals(newManifest.LastModifiedTime))
                        {
                            // in this case, it doesn't have to download the content manifest from the Akamai repository.
                            hasChanges = oldPackage == null || !IsContentManifestUpToDate(oldPackage);
                        }


                        if (hasChanges)
                        {
                            // Its bool result is not used; a package whose content manifest cannot
                            // be fetched or loaded adds nothing to the list.
                            CheckUpdateForSinglePackage(newPackage, oldPackage, downloadList);
                        }
                    }
                }
            }
            // CheckUpdate only counts this result, while StartDownloading downloads every entry in
            // it.
            return downloadList;
        }

        /// <summary>
        /// Fetches the new package's content manifest and queues it for installation, then appends
        /// to downloadList either the whole package (new package or no local content manifest) or
        /// the entities that differ from the local one. Returns true only when the fetched content
        /// manifest loaded; an empty download path or a load failure returns false and adds
        /// nothing.
        /// </summary>
        internal bool CheckUpdateForSinglePackage(ContentPackage newPackage, ContentPackage oldPackage, IList<ContentEntity> downloadList)
        {
            var result = false;
            // downloads the content manifest (ContentLocation in the Toplevel-Manifest)
            var downloadPath = PluginUtils.DownloadContentManifest(newPackage.Path);
            AffectedManifestQueue.Enqueue(downloadPath);
            if (!string.IsNullOrEmpty(downloadPath))
            {
                var manifestHelper = new ManifestHelper();
                var downloadedManifest = manifestHelper.LoadContentManifest(downloadPath, true);

                if (downloadedManifest != null)   // the downloaded content manifest might be corrupted.
                {
                    // downloaded package is new just download it!
                    if (oldPackage == null)
                    {
                        // The loaded content manifest itself is added, so the whole package is
                        // downloaded as one item.
                        downloadList.Add(downloadedManifest);
                    }
                    else
                    {
                        var localPath = Constants.GetLocalContentRepoPath(oldPackage.Path);
                        if (File.Exists(localPath))
                        {
                            var localManifest = manifestHelper.LoadContentManifest(localPath, true);
                            var newEntities = PluginUtils.ObtainNewContentEntities(downloadedManifest, localManifest);
                            // The changed entities are added either one by one or replaced by the
                            // whole package, depending on their share of the package size.
                            AddPackageModifiedEntities(downloadList, downloadedManifest, newEntities);
                        }
                        else
                        {
                            // it is still possible this situation might happen: local manifest is deleted manually, etc
                            downloadList.Add(downloadedManifest);
                            PluginContext.Logger.Warning("Unexpectedly could not find the local manifest:{0}", oldPackage.Path);
                        }
                    }
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the modified entities to the downloadList, although it can download content package as a whole.
        /// </summary>
        /// <param name="downloadList">The target list in which entitites will be added</param>
        /// <param name="contentPackage">The content package to be examined</param>
        /// <param name="modifiedEntities">The entities to be added</param>
        internal void AddPackageModifiedEntities(IList<ContentEntity> downloadList, ContentPackage contentPackage, IEnumerable<ContentEntity> modifiedEntities)
        {
            // With a package size of 1000, changed entities totalling 850 exceed 800, so the
            // package itself is queued; 800 or less queues each entity instead. For a non-negative
            // package size, an empty set adds nothing.
            var modifiedSize = modifiedEntities.Sum(entity => entity.Size);
            // if the modified entities take more than 80% of the package size, 
            // we will update the whole package
            if (modifiedSize > contentPackage.Size * 0.8)
            {
                downloadList.Add(contentPackage);
            }
            else
            {
                foreach (var entity in modifiedEntities)
                {
                    downloadList.Add(entity);
                }
            }

        }
        #endregion

        private IContentFlusher CreateFlusher()
        {
            return new ContentFlushProvider();
        }

        #region IContentUpdateRepo members

        /// <summary>
        /// Check whether there is some update or not.
        /// </summary>
        /// <returns></returns>
        public bool CheckUpdate()
        {
            var contentFlusher = CreateFlusher();
            // The tampering flag is cleared only when PluginUtils.DeletePackageManifest returns
            // true, so a false result leaves it set and the call repeats on the next check.
            if (contentFlusher.IsTamperingDetected && PluginUtils.DeletePackageManifest())
            {
                contentFlusher.IsTamperingDetected = false;
            }


            var hasUpdate = false;
            var downloadPath = PluginUtils.DownloadPackageManifest();
            // An empty path means the top-level manifest could not be fetched, and the method
            // reports no update.
            if (!string.IsNullOrEmpty(downloadPath))
            {
                // This also fills AffectedManifestQueue, but StartDownloading clears it and
                // recomputes the list, so a check leaves nothing behind for the download run.
                var actualDownloadList = GetDownloadList(Constants.PackageManifestPath, downloadPath);
                hasUpdate = actualDownloadList != null && actualDownloadList.Count() > 0;
            }
            return hasUpdate;
        }

        /// <summary>
        ///  Download the updates that is necessary
        /// </summary>
        public void StartDownloading()
        {
            downloadingStatus = UpdatingStatusEnum.Idle;

            // State from an earlier run or check is cleared before the list is recomputed from a
            // freshly fetched manifest.
            CleanUp();
            var downloadPath = PluginUtils.DownloadPackageManifest();
            if (!string.IsNullOrEmpty(downloadPath))
            {
                var actualDownloadList = GetDownloadList(Constants.PackageManifestPath, downloadPath);
                DownloadList.AddRange(actualDownloadList);
                downloadingStatus = DownloadList.Count > 0 ? UpdatingStatusEnum.Downloading : UpdatingStatusEnum.Idle;

                // Each entity gets its own WebClient; no new clients are started once a completion
                // handler has marked the run Failed.
                foreach (ContentEntity downLoadDetail in DownloadList.ToList())
                {
                    //if it has been cancelled
                    if (downloadingStatus == UpdatingStatusEnum.Failed)
                    {
                        return;
                    }

                    var requestclient = new WebClient();
                    WebClientList.Add(requestclient);
                    DownloadPackage(requestclient, downLoadDetail);
                }
            }
            else
            {
                // The status stays Idle here, so DownloadProcess stops waiting at once and
                // schedules no apply step.
                PluginContext.Logger.Info("Failed to download the package manifest.");
            }
        }

        /// <summary>
        /// Gets the Source Repository Updating Status
        /// </summary>
        public UpdatingStatusEnum UpdateStatus
        {
            // Polled by DownloadProcess every 500 ms while downloads run.
            get { return downloadingStatus; }
        }

        /// <summary>
        /// Sync the Update to target repository
        /// </summary>
        public bool ApplyUpdate()
        {
            var isSuccess = true;

            // With nothing downloaded, isSuccess stays true and only the queued manifests are
            // installed below.
            if (CompleteList.Count > 0)
            {
                downloadingStatus = UpdatingStatusEnum.Applying;
                // Copy All the files from Source Repo to Target Repo.
                try
                {
                    // Stops at the first item that fails; the false result leads to restoring
                    // every affected file below.
                    foreach (var entity in CompleteList)
                    {
                        if (!ApplyDownloadItem(entity))
                        {
                            downloadingStatus = UpdatingStatusEnum.RollingBack;
                            // the update package is incompleted
                            isSuccess = false;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception escaping an item is treated the same as a failed item.
                    PluginContext.Logger.Error("Applying update:{0}", ex.Message);
                    downloadingStatus = UpdatingStatusEnum.RollingBack;
                    isSuccess = false;
                }

            }

            if (isSuccess)  // only valid package is installed
            {
                // install manifest files.
                PluginContext.Logger.Info("All files have been successfully applied and the manifest files are applying.");
                // Each manifest is copied into the repository with the same backup handling as
                // content files; a failure on one is logged and the remaining manifests still
                // proceed.
                while (AffectedManifestQueue.Count > 0)
                {
                    try
                    {
                        var manifestFile = AffectedManifestQueue.Dequeue();
                        var target = Constants.ConvertToRepoPath(manifestFile);
                        ApplySingleFile(manifestFile, target);
                    }
                    catch (Exception ex)
                    {
                        PluginContext.Logger.Error("Applying Manifests:{0}", ex.Message);
                    }
                }

                PluginContext.Logger.Info("The manifest files have been successfully applied and the temporary files are deleting");
                // delete tempoary files.
                DeleteTempFiles();

                PluginContext.Logger.Info("The temporary files are successfully deleted.");
                // ReadyToLaunch makes ProcessDispatcher start a new check on the next cycle.
                downloadingStatus = UpdatingStatusEnum.ReadyToLaunch;
            }
            else
            {
                // restore all files that have been not restored.
                PluginContext.Logger.Error("Failed to apply files and all affected files are restoring.");
                // The status stays RollingBack, for which ProcessDispatcher creates the apply
                // stage again.
                RestoreAffectedFiles();
                PluginContext.Logger.Error("All affected files have been restored.");
            }

            return isSuccess;
        }

        /// <summary>
        ///  Cancel the download
        /// </summary>
        public void CancelDownload()
        {
            // Every client is cancelled, and their completion events are then ignored; CleanUp
            // then clears all lists and queues and removes the download folder. The completion
            // handler also calls this after a checksum or download error.
            for (int cancelCount = WebClientList.Count - 1; cancelCount >= 0; cancelCount--)
            {
                WebClientList[cancelCount].CancelAsync();
            }

            //Clean up all diskspace
            CleanUp();
        }

        #endregion
    }
}
