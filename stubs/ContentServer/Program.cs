// Stand-in for the content server (the CDN store behind Settings.ContentServerUri) from which the ContentUpdate plugin
// (006) fetches content. At start it packs a content folder into a site folder the way 006's packaging functions
// (PluginUtils) lay it out, then serves the site folder over HTTP on 127.0.0.1 (GET and HEAD; 404 for anything else):
//   <content>/<OS>/<language>/...   a package per folder, OS a SupportedOS name (Win8, Win10), language starting with
//                                   a SupportedLanguage name (en-US, fr-FR...); other files and folders are not packed
//   /Toplevel.manifest              the top-level manifest: each package with the Path of its content manifest
//   /<OS>/<language>/-<OS>-<language>.xml   the package's content manifest: the Path of its zip archive and its files
//   /<OS>/<language>/-<OS>-<language>.zip   the package's files, zipped; the files are also served one by one
// The manifests are signed with the XmlSigner stand-in's key; checksums are SHA-256 (uppercase hex). The server is
// under maintenance while <site>/UnderMaintenance.txt exists (HEAD answers 200 instead of 404). Each request is
// written to standard output as "<method> <path> <status>".
// Usage: mono ContentServer.exe <content folder> <site folder> [port]   (port 29100 unless given; prints "Listening on
// http://127.0.0.1:<port>/" once serving)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Serialization;
using Torritix.Tribbles.ContentUpdate.Common;
using Torritix.Tribbles.ContentUpdate.Manifest;

static class ContentServer
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("Usage: ContentServer.exe <content folder> <site folder> [port]");
            return 1;
        }
        string site = Path.GetFullPath(args[1]);
        Pack(Path.GetFullPath(args[0]), site);
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{(args.Length > 2 ? args[2] : "29100")}/");
        listener.Start();
        Console.WriteLine("Listening on {0}", listener.Prefixes.First());
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Serve(context, site));
        }
    }

    static void Pack(string content, string site)
    {
        if (Directory.Exists(site))
        {
            Directory.Delete(site, true);
        }
        foreach (string file in Directory.GetFiles(content, "*", SearchOption.AllDirectories))
        {
            string copy = site + file.Substring(content.Length);
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
            File.SetLastWriteTimeUtc(copy, File.GetLastWriteTimeUtc(file));
        }
        var manifest = new PackageManifest();
        foreach (string osFolder in Directory.GetDirectories(site))
        {
            foreach (string languageFolder in Directory.GetDirectories(osFolder))
            {
                string language = Path.GetFileName(languageFolder);
                if (Enum.GetNames(typeof(SupportedOS)).Contains(Path.GetFileName(osFolder)) && language.Length >= 2 && Enum.GetNames(typeof(SupportedLanguage)).Contains(language.Substring(0, 2)))
                {
                    manifest.Packages.Add(PackFolder(site, languageFolder,
                        (SupportedOS)Enum.Parse(typeof(SupportedOS), Path.GetFileName(osFolder)), (SupportedLanguage)Enum.Parse(typeof(SupportedLanguage), language.Substring(0, 2))));
                }
            }
        }
        manifest.LastModifiedTime = manifest.Packages.Select(package => package.LastModifiedTime).DefaultIfEmpty(DateTime.UtcNow).Max();
        Write(manifest, PluginUtils.GetPackagesManifest(site));
    }

    /// <summary>Zips a package folder, writes its content manifest and returns its entry of the top-level manifest.</summary>
    static ContentPackage PackFolder(string site, string folder, SupportedOS os, SupportedLanguage language)
    {
        var entities = new List<ContentEntity>();
        PluginUtils.ScanFolder(site, folder, entities, new string[0]);
        string zip = PluginUtils.GetPackageZipArchive(folder, site);
        PluginUtils.ZipPackage(folder, zip);
        string name = os + "-" + Path.GetFileName(folder);
        var package = new ContentPackage
        {
            Name = name, Description = "Content package " + name, Path = zip.Substring(site.Length), Checksum = PluginUtils.GetHashFromFile(zip),
            Size = entities.Sum(entity => entity.Size), LastModifiedTime = entities.Select(entity => entity.LastModifiedTime).DefaultIfEmpty(DateTime.UtcNow).Max(),
            OS = os, Language = language, PackageEntities = entities
        };
        string manifest = PluginUtils.GetPackageManifest(folder, site);
        Write(package, manifest);
        return new ContentPackage
        {
            Name = name, Description = package.Description, Path = manifest.Substring(site.Length), Checksum = PluginUtils.GetHashFromFile(manifest),
            Size = new FileInfo(manifest).Length, LastModifiedTime = package.LastModifiedTime, OS = os, Language = language
        };
    }

    static void Write<T>(T manifest, string path)
    {
        using (var stream = File.Create(path))
        {
            new XmlSerializer(typeof(T)).Serialize(stream, manifest);
        }
        XmlSigner.Program.SignFile(path);
    }

    static void Serve(HttpListenerContext context, string site)
    {
        HttpListenerResponse response = context.Response;
        try
        {
            string path = Path.GetFullPath(Path.Combine(site, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
            string method = context.Request.HttpMethod;
            if ((method == "GET" || method == "HEAD") && path.StartsWith(site + Path.DirectorySeparatorChar) && File.Exists(path))
            {
                response.ContentLength64 = new FileInfo(path).Length;
                if (method == "GET")
                {
                    using (var file = File.OpenRead(path))
                    {
                        file.CopyTo(response.OutputStream);
                    }
                }
            }
            else
            {
                response.StatusCode = 404;
            }
            Console.WriteLine("{0} {1} {2}", method, context.Request.Url.AbsolutePath, response.StatusCode);
        }
        finally
        {
            response.Close();
        }
    }
}
