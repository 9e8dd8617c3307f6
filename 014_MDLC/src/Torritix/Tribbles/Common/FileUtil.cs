/*
 * Static helpers that edit access control lists on files and folders, plus a directory-name
 * sanitizer. Every ACL method reads the current security descriptor, builds one
 * FileSystemAccessRule and applies it in memory. It then writes the whole descriptor back, and
 * nothing changes on disk until that final write. The folder overloads without explicit flags use
 * ContainerInherit | ObjectInherit with no propagation flags, so the rule covers the folder, its
 * subfolders and its files. The overloads without a user name target the well-known Everyone
 * (World) SID.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace Torritix.Tribbles.Common
{
    public static class FileUtil
    {
        /// <summary>
        /// Used to add an access rule on a file for a specific user
        /// </summary>
        public static void SetFilePermissions(string username, string filename, FileSystemRights fileSystemRights, AccessControlType accessType)
        {
            NTAccount account = new NTAccount(username);
            FileSecurity fs = System.IO.File.GetAccessControl(filename);

            // This only changes the in-memory descriptor; the file keeps its old rules until
            // SetAccessControl writes fs back.
            fs.AddAccessRule(new FileSystemAccessRule(account, fileSystemRights, accessType));

            System.IO.File.SetAccessControl(filename, fs);
        }

        public static void SetFolderACL(string username, string folderPath, FileSystemRights rights,
            AccessControlType allowOrDeny, InheritanceFlags inherits, PropagationFlags propagateToChildren,
            AccessControlModification addResetOrRemove)
        {
            bool trueIfModificationOccurred = false;

            DirectoryInfo dInfo = new DirectoryInfo(folderPath);
            // Reads every section of the descriptor, because the whole descriptor is written back
            // below.
            DirectorySecurity dSecurity = dInfo.GetAccessControl(AccessControlSections.All);
            FileSystemAccessRule accessRule = new FileSystemAccessRule(username, rights, inherits, propagateToChildren, allowOrDeny);
            // The out flag reports whether the in-memory rules changed, but it is ignored and the
            // descriptor is written back either way.
            dSecurity.ModifyAccessRule(addResetOrRemove, accessRule, out trueIfModificationOccurred);
            dInfo.SetAccessControl(dSecurity);
        }
        public static void SetFolderACL(string username, string folderPath, FileSystemRights rights, AccessControlType allowOrDeny)
        {
            bool trueIfModificationOccurred = false;
            // These flags make the rule inherit to subfolders and files, and PropagationFlags.None
            // keeps it on the folder itself as well.
            InheritanceFlags inherits = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            PropagationFlags propagateToChildren = PropagationFlags.None;
            AccessControlModification addResetOrRemove = AccessControlModification.Add;

            DirectoryInfo dInfo = new DirectoryInfo(folderPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl(AccessControlSections.All);
            FileSystemAccessRule accessRule = new FileSystemAccessRule(username, rights, inherits, propagateToChildren, allowOrDeny);
            dSecurity.ModifyAccessRule(addResetOrRemove, accessRule, out trueIfModificationOccurred);
            dInfo.SetAccessControl(dSecurity);
        }

        public static void RemoveFolderACL(string folderPath, FileSystemRights rights, AccessControlType allowOrDeny)
        {
            bool trueIfModificationOccurred = false;
            InheritanceFlags inherits = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            PropagationFlags propagateToChildren = PropagationFlags.None;
            AccessControlModification action = AccessControlModification.Remove;

            DirectoryInfo dInfo = new DirectoryInfo(folderPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl(AccessControlSections.All);
            // WorldSid is the Everyone group, and it needs no domain SID, so null is passed.
            SecurityIdentifier securityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            FileSystemAccessRule accessRule = new FileSystemAccessRule(securityIdentifier, rights, inherits, propagateToChildren, allowOrDeny);
            // Remove strips these rights from Everyone's entries that have the same access type
            // and inheritance; entries for other accounts are left as they are.
            dSecurity.ModifyAccessRule(action, accessRule, out trueIfModificationOccurred);
            dInfo.SetAccessControl(dSecurity);
        }

        public static void SetFolderACL(string folderPath, FileSystemRights rights, AccessControlType allowOrDeny)
        {
            bool trueIfModificationOccurred = false;
            InheritanceFlags inherits = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            PropagationFlags propagateToChildren = PropagationFlags.None;
            AccessControlModification addResetOrRemove = AccessControlModification.Add;

            DirectoryInfo dInfo = new DirectoryInfo(folderPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl(AccessControlSections.All);
            SecurityIdentifier securityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            FileSystemAccessRule accessRule = new FileSystemAccessRule(securityIdentifier, rights, inherits, propagateToChildren, allowOrDeny);
            dSecurity.ModifyAccessRule(addResetOrRemove, accessRule, out trueIfModificationOccurred);
            dInfo.SetAccessControl(dSecurity);
        }

        public static string CleanDirectoryNameForInvalidChars(string directoryName)
        {
            // Example: "a?b:c." loses its '?' here and becomes "ab:c."; the regex turns the colon
            // into '_' to give "ab_c.", and Trim('.') then removes the leading and trailing dots,
            // giving "ab_c".
            directoryName = directoryName.Replace("?", string.Empty);
            return Regex.Replace(directoryName, "[?:\\\\/*\"<>|]", "_").Trim('.');
        }


    }
}
