/*
 * Shared helpers for error display, key checking, file access, downloads and zip extraction. The
 * directory test and the file delete hide exceptions and return false. The download and the
 * extraction report problems to the user through ShowError. The download callbacks run after
 * DownloadFileAsync has returned, while extraction runs to completion or stops at its first bad
 * entry.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;
using VeldaNix.PCSC;
using VeldaNix.LibCs;


namespace MultiConf.Classes
{ 
    static class MultiConfUtils
    {
        
        /// <summary>
        /// Both callback types match the signatures of WebClient's completion and progress events,
        /// so DownloadFileAsync can wrap them directly in the framework's handler types.
        /// </summary>
        public delegate void CompletedCallback(object sender, AsyncCompletedEventArgs e);
        public delegate void ProgressChangedCallback(object sender, DownloadProgressChangedEventArgs e);

        /// <summary>
        /// Shows a modal box with a single OK button; the call returns only after the user closes
        /// it.
        /// </summary>
        public static void ShowError(String errorMessage, string caption = "Error", MessageBoxIcon Icon = MessageBoxIcon.Error)
        {
            MessageBox.Show(errorMessage, caption, MessageBoxButtons.OK, Icon);
        }

        /***** Convenance functions used trough the program *********************/
        public static bool isKeyValid(String key, int maxLength = 16)
        {
            // A blank or all-space key is rejected before the length test. A key passes only with
            // exactly maxLength characters that are all hex digits: with the default 16,
            // "0123456789ABCDEF" passes, while 15 or 17 characters fail.
            if(key.Trim().Equals(""))
                return false;

            if (key.Length != maxLength)
                return false;

            for (int i = 0; i < key.Length; i++)
            {
                if (!BinConvert.IsHex(key[i]))
                    return false;
            }
            return true;
        }

        /***** File and process handling ***************************************/
        public static bool CanWriteInDirectory(String directory)
        {
            // A GUID makes the probe name unique, so no existing file of the user is touched by
            // the test.
            String testFile = Path.Combine(directory, System.Guid.NewGuid().ToString() + ".tmp");

            // check non existence of temporary file

            if (File.Exists(testFile))
            {
                // If the probe name already exists it must be removable; otherwise the directory
                // is reported as not writable.
                try
                {
                    File.Delete(testFile);
                }
                catch (Exception)
                {
                    // unable to delete : give up
                    return false;
                }
            }

            // Fixed probe content; only whether writing it succeeds matters for the result.
            byte[] testContent = new byte[] { 0x53, 0x50, 0x52, 0x49, 0x4E, 0x47, 0x43, 0x41, 0x52, 0x44 };

            //
            // Write some content in the file
            //
            try
            {
                // Creating, writing and deleting the probe must all succeed; any exception, such
                // as missing permission or a missing directory, gives false. The using block
                // closes the stream before File.Delete, which would fail on a file still open.
                using (FileStream stream = File.Create(testFile))
                {
                    stream.Write(testContent, 0, testContent.Length);
                }
                File.Delete(testFile);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static void DownloadFileAsync(String url, String destination, CompletedCallback completedCallback, ProgressChangedCallback progressCallback)
        {
            // The download runs in the background and this call returns at once, before the file
            // is complete.
            WebClient client = new WebClient();
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(completedCallback);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(progressCallback);
            try
            {
                // The catch sees only errors raised while starting, such as a malformed URL
                // rejected by the Uri constructor; errors during the transfer reach
                // completedCallback through AsyncCompletedEventArgs.Error.
                client.DownloadFileAsync(new Uri(url), destination);
            }
            catch (Exception e)
            {
                ShowError("There was an error while downloading the file: " + e.Message, "Error", MessageBoxIcon.Error);
                return;
            }
            return;
        }

        public static bool DeleteFile(String filename)
        {
            // Any exception from the delete becomes false instead of reaching the caller.
            try
            {
                File.Delete(filename);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false after showing an error on the first unsafe or failing entry; entries
        /// extracted before it stay on disk.
        /// </summary>
        public static bool ExtractZipToDirectoryEx(string zipFile, string outputDir)
        {
            using (var archive = System.IO.Compression.ZipFile.Open(zipFile, System.IO.Compression.ZipArchiveMode.Read))
            {
                // Normalizing the output folder and ending it with a separator makes the prefix
                // test exact: without the separator, an output folder "out" would also accept
                // paths under a sibling "outside".
                String baseDir = Path.GetFullPath(Path.Combine(outputDir, "."));
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }

                foreach (var entry in archive.Entries)
                {
                    // An entry whose resolved path leaves the output folder, such as "../x.txt",
                    // is refused and stops the extraction; the comparison ignores case.
                    String destination = Path.GetFullPath(Path.Combine(outputDir, entry.FullName));

                    if (!destination.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    {
                        ShowError("Error: invalid entry in archive: " + entry.FullName, "Error", MessageBoxIcon.Error);
                        return false;
                    }

                    // Create the directory if the entry is a directory
                    if (entry.Name == "")
                    {
                        // An entry with an empty Name is a folder entry, its full name ending in a
                        // separator, so only its directory is created.
                        Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    }
                    else
                    {
                        // Else extract the file
                        try {
                            // Existing files are overwritten. The first failure stops extraction
                            // and leaves earlier files in place. A file's folder may have no entry
                            // of its own, so it is created here.
                            Directory.CreateDirectory(Path.GetDirectoryName(destination));
                            System.IO.Compression.ZipFileExtensions.ExtractToFile(entry, destination, true);
                        } catch (Exception e) {
                            ShowError("Error: " + e.Message, "Error", MessageBoxIcon.Error);
                            return false;
                        }
                        
                    }
                }
            }
            return true;
        }


    }
}
