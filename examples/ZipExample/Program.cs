/*
 * A command-line front end to ZipArchive: it takes an optional -p password out of the arguments,
 * checks the argument count for each command, opens the archive (creating it only for add) and
 * then adds, lists or extracts. Add and extract report through Progress, which shares s_entry with
 * Main so that the last progress line gets its line break after the archive is closed. IO errors
 * give exit code 1 and usage errors give 2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Renvaren.IO.Zip;

// ZipExample add <archive> <file-or-folder>... | list <archive> | extract <archive> <folder>, with an optional -p password.
static class Program
{
    static int Main(string[] args)
    {
        List<string> rest = new List<string>(args);
        string password = null;
        // Only the first -p and the word after it are removed, wherever they appear; a trailing -p
        // with nothing after it stays in the list as an ordinary argument.
        int p = rest.IndexOf("-p");
        if (p >= 0 && p + 1 < rest.Count)
        {
            password = rest[p + 1];
            rest.RemoveRange(p, 2);
        }
        // Add needs at least one source and extract exactly one target folder; list accepts extra
        // arguments and ignores them.
        if (rest.Count < 2 || (rest[0] == "add" && rest.Count < 3) || (rest[0] == "extract" && rest.Count != 3))
        {
            Console.Error.WriteLine("usage: ZipExample add <archive> <file-or-folder>... | list <archive> | extract <archive> <folder>  [-p password]");
            return 2;
        }
        ZipArchive zip = null;
        try
        {
            zip = new ZipArchive(rest[1], rest[0] == "add" ? ZipArchiveMode.OpenOrCreate : ZipArchiveMode.Open, FileShare.None);
            switch (rest[0])
            {
                case "add":
                    foreach (string source in rest.GetRange(2, rest.Count - 2))
                    {
                        // Trailing slashes are trimmed so GetFileName gives the folder's own name,
                        // which is passed for folders; files get an empty string.
                        string path = Path.GetFullPath(source.TrimEnd('/'));
                        zip.Add(path, Directory.Exists(path) ? Path.GetFileName(path) : "", password, true, Progress);
                    }
                    break;
                case "list":
                    Console.WriteLine("{0,-28} {1,10} {2,10} {3,-8} {4,-19} {5}", "attributes", "size", "packed", "crc", "modified", "name");
                    List<string> names = new List<string>(zip.GetAllEntries());
                    names.Sort(StringComparer.Ordinal);
                    foreach (string name in names)
                    {
                        ZipFileAttributes a = zip.GetAttributes(name);
                        Console.WriteLine("{0,-28} {1,10} {2,10} {3:x8} {4:yyyy-MM-dd HH:mm:ss} {5}", a.Attributes, a.Size, a.CompressedSize, a.Crc, a.ModificationDate, name);
                    }
                    Console.WriteLine("{0} entries{1}", names.Count, zip.Comment == "" ? "" : ", comment: " + zip.Comment);
                    break;
                case "extract":
                    zip.Extract("", Path.GetFullPath(rest[2]), password, Progress);
                    break;
                default:
                    Console.Error.WriteLine("unknown command: " + rest[0]);
                    return 2;
            }
        }
        catch (IOException e)
        {
            Console.Error.WriteLine("{0}: {1}", e.GetType().Name, e.Message);
            return 1;
        }
        finally
        {
            if (zip != null)
            {
                zip.Close();
            }
            // A progress line was written without a newline, so this ends it.
            if (s_entry != null)
            {
                Console.WriteLine();
            }
        }
        return 0;
    }

    static string s_entry;

    // One line per entry, rewritten as its percentage grows.
    static void Progress(ZipArchive archive, string entryName, int percent)
    {
        // A new entry name starts a new line; the same entry rewrites its line through the
        // carriage return.
        if (s_entry != null && s_entry != entryName)
        {
            Console.WriteLine();
        }
        s_entry = entryName;
        Console.Write("\r{0} {1,3}%", entryName.TrimStart('\\'), percent);
    }
}
