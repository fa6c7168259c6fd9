/*
 * Rewrites the VM size inside a service package, and offers zip extraction and SHA1 hex helpers.
 * UpdateVMSize works on a package nested inside another zip. It extracts the inner package through
 * UnzipFileToFolder and then the csdef from that, and edits the csdef text. It then writes the
 * csdef back into the inner package, and the inner package back into the outer file, in that
 * order.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace GARVARO.Framework
{
    public static class PackageUpdater
    {
        public static void UpdateVMSize(string newVMSize, string packageFile)
        {
            // Extract the cspkg file to a temp location
            string sdPackageFile = UnzipFileToFolder(packageFile, @"c:\UpdatedPackage", "SDPackage_");

            // Extract the build.csdef file from the package to the temp location
            string csdefFile = UnzipFileToFolder(sdPackageFile, @"c:\UpdatedPackage", "ServiceDefinition.build.csdef");

            // Replace the right string
            string csdefContent = File.ReadAllText(csdefFile);
            // Only the exact text vmsize="Large" is replaced: passing "Small" turns it into
            // vmsize="Small", and a csdef with any other size is written back unchanged.
            string newCsdefContent = csdefContent.Replace("vmsize=\"Large\"", "vmsize=\"" + newVMSize + "\"");
            File.WriteAllText(csdefFile, newCsdefContent);

            // Put the updated csdef file back into the extracted package
            ZipFile uZip = new ZipFile(sdPackageFile);
            // Strips the extraction folder from the disk path, so the entry is stored by its name
            // rather than its full path.
            uZip.NameTransform = new ZipNameTransform(Path.GetDirectoryName(csdefFile));
            uZip.BeginUpdate();
            uZip.Add(csdefFile);
            uZip.CommitUpdate();
            uZip.Close();

            // Put the updated package back into the original cspkg file
            ZipFile uOriginal = new ZipFile(packageFile);
            uOriginal.BeginUpdate();
            // The inner package is stored under its bare file name.
            uOriginal.Add(sdPackageFile, Path.GetFileName(sdPackageFile));
            uOriginal.CommitUpdate();
            uOriginal.Close();
        }

        /// <summary>
        /// Extracts the first entry whose name contains searchArgument into folder, keeping the
        /// entry's own subpath, and returns the path of the written file. It returns an empty
        /// string when the file doesn't exist, when no entry matches, or when the first match is a
        /// directory entry, whose Name is empty.
        /// </summary>
        public static string UnzipFileToFolder(string filePath, string folder, string searchArgument)
        {
            string Name = string.Empty;
            string fileLocation = string.Empty;
            if (!File.Exists(filePath)) return string.Empty;

            //Makes sure that the folder exists
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            using (ZipInputStream s = new ZipInputStream(File.OpenRead(filePath)))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Substring match: "SDPackage_" matches any entry that has that text anywhere
                    // in its path.
                    if (theEntry.Name.Contains(searchArgument))
                    { 
                        string directoryName = Path.GetDirectoryName(theEntry.Name);
                        Name = Path.GetFileName(theEntry.Name);
                        // Create directory
                        if (directoryName.Length > 0)
                        {
                            Directory.CreateDirectory(Path.Combine(folder, directoryName));
                        }

                        if (Name != string.Empty)
                        {
                            fileLocation = Path.Combine(folder, theEntry.Name);
                            using (FileStream streamWriter = File.Create(fileLocation))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // Read on ZipInputStream returns only the current entry's
                                    // bytes and 0 at its end, so this copies one entry in
                                    // 2048-byte chunks.
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
            }
            return fileLocation;
        }

        /// <summary>
        /// Encodes text with enc, hashes it with SHA1 and returns the 20-byte digest as 40
        /// uppercase hex digits, with the dashes from BitConverter removed.
        /// </summary>
        public static string CalculateSHA1(string text, System.Text.Encoding enc)
        {
            byte[] buffer = enc.GetBytes(text);
            System.Security.Cryptography.SHA1CryptoServiceProvider cryptoTransformSHA1 =
            new System.Security.Cryptography.SHA1CryptoServiceProvider();
            string hash = System.BitConverter.ToString(cryptoTransformSHA1.ComputeHash(buffer)).Replace("-", "");

            return hash;
        }

    }
}
