/*
 * Builds a bug report folder under the persistent data path, copies the save, log and screenshot
 * into it, writes a Report.txt summary and gzips the log copy, then uploads each resulting file as
 * a separate S3 object. Initialize has to run first: it attaches the AWS Unity initializer and
 * starts a coroutine that fills in the build revision, which prefixes every upload key and appears
 * in the report. A pending-upload counter blocks new submissions. When the last callback brings it
 * to zero, it raises OnReportFailed if any upload failed and OnReportSucceeded otherwise.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;
using UnityEngine;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;
namespace Fentera.BugReporter
{
    using Action = System.Action;
    public class S3BugReportService : IBugReporterService
    {
        const string k_bugReportRootFolder = "BugReports";

        public Action OnReportFailed { get; set; }
        public Action OnReportSucceeded { get; set; }
        /// <summary>
        /// False while any upload from the last submission is still pending; SubmitBug refuses new
        /// reports in that state.
        /// </summary>
        public bool CanSubmit {get { return m_currentUploadCount == 0; } }

        /// <summary>
        /// When set, the local folder and files are still made, nothing is uploaded and
        /// OnReportSucceeded fires straight away.
        /// </summary>
        [DebugAttribute("Skip Bug Report Upload", "Does not upload bug reports to server. Creates local report only"), DebugCategory("Options")]
        public static bool SkipBugReportUpload { get; set; }

        readonly Amazon.RegionEndpoint m_region = Amazon.RegionEndpoint.USWest2;

        int m_currentUploadCount = 0;
        /// <summary>
        /// Stays -1 until GetSVNRevision sees a build stamp; until then reports say the build is
        /// unknown and keys start with Unknown_Build.
        /// </summary>
        int m_svnRevision = -1;
        /// <summary>
        /// Cleared at the start of each upload batch and set by any failed callback, so one failure
        /// marks the whole report failed.
        /// </summary>
        bool m_uploadFailed = false;

        readonly string m_AWSAccessKeyBase64 = "AWS_ACCESS_KEY_BASE64_PLACEHOLDER";
        readonly string m_AWSSecretKeyBase64 = "AWS_SECRET_KEY_BASE64_PLACEHOLDER";

        IAmazonS3 m_client = null;
        AWSCredentials m_credentials = null;

        /// <summary>
        /// Built once on first use from the two base64 strings, and shared by the lazily created
        /// Client.
        /// </summary>
        AWSCredentials Credentials
        {
            get
            {
                if(m_credentials == null)
                {
                    m_credentials = new BasicAWSCredentials(DecodeStringBase64(m_AWSAccessKeyBase64), DecodeStringBase64(m_AWSSecretKeyBase64));
                }
                return m_credentials;
            }
        }

        IAmazonS3 Client
        {
            get
            {
                if(m_client == null)
                {
                    m_client = new AmazonS3Client(Credentials, m_region);
                }
                return m_client;
            }
        }

        public void Initialize(MonoBehaviour a_rootBehaviour)
        {
            a_rootBehaviour.StartCoroutine(GetSVNRevision());
            UnityInitializer.AttachToGameObject(a_rootBehaviour.gameObject);
        }

        /// <summary>
        /// Polls once per frame until BuildStampManager has an instance and a stamp, then caches
        /// its revision.
        /// </summary>
        IEnumerator GetSVNRevision()
        {
            while(BuildStampManager.Instance == null || BuildStampManager.Instance.Stamp == null)
            {
                yield return null;
            }
            m_svnRevision = BuildStampManager.Instance.Stamp.SvnRevision;
        }
        
        /// <summary>
        /// Order matters: files are copied before the log copy is zipped and before the original
        /// screenshot is deleted, and the report text is written before uploads begin.
        /// </summary>
        public void SubmitBug(BugReport a_bugReport)
        {
            if(m_currentUploadCount > 0)
            {
                Debug.LogWarning("Failed to submit bug. Currently submitting one already");
                return;
            }
            string rootPath = CreateBugReportRootDirectory();
            // The name is cut after the timestamp is appended: a 95-character title becomes 108
            // characters and is cut to 100, keeping only four digits of the stamp.
            string bugReportName = TruncateString(GetBugReportName(a_bugReport), 100);
            string directoryPath = CreateBugReportDirectory(rootPath, bugReportName);
            string savePath = CopyFileToBugReportDirectory(a_bugReport.SaveFilePath, directoryPath);
            string logPath = CopyFileToBugReportDirectory(a_bugReport.LogPath, directoryPath);
            string screenshotPath = CopyFileToBugReportDirectory(a_bugReport.ScreenshotPath, directoryPath);
            string reportPath = WriteBugReportToDirectory(directoryPath, a_bugReport);

            // Only the log copy is compressed; when ZipFileAtPath returns null the uncompressed
            // copy's path is kept for upload.
            string zippedPath = ZipFileAtPath(logPath);
            if(!string.IsNullOrEmpty(zippedPath))
            {
                logPath = zippedPath;
            }

            // Deletes the original screenshot only; its copy in the report folder stays for
            // upload.
            if(File.Exists(a_bugReport.ScreenshotPath))
            {
                File.Delete(a_bugReport.ScreenshotPath);
            }

            if(!SkipBugReportUpload)
            {
                // Automatic reports are stored under a separate AutomaticallyGenerated segment of
                // the key.
                bool isUserSubmitted = a_bugReport.Type == BugReportType.UserGenerated;
                m_uploadFailed = false;
                // Each upload raises the pending count. Success or failure fires when the last
                // callback brings it back to zero.
                UploadFileIfExists(reportPath, bugReportName, "Report.txt", isUserSubmitted);
                UploadFileIfExists(logPath, bugReportName, "OutputLog.txt.gz", isUserSubmitted);
                UploadFileIfExists(savePath, bugReportName, ProfileUtils.PlayerProfileName + ".profile", isUserSubmitted);
                UploadFileIfExists(screenshotPath, bugReportName, "Screenshot.png", isUserSubmitted);
            }
            else
            {
                if (OnReportSucceeded != null)
                {
                    OnReportSucceeded.Invoke();
                }
            }
        }

        /// <summary>
        /// Returns null without writing when UserData is null, so the later upload of Report.txt
        /// only logs a warning. Title and email are cut to 1000 characters and the description to
        /// 100000.
        /// </summary>
        string WriteBugReportToDirectory(string a_directory, BugReport a_bugReport)
        {
            if (a_bugReport.UserData == null)
            {
                return null;
            }

            string filePath = Path.Combine(a_directory, "Report.txt");

            var lines = new List<string>();

            if (a_bugReport.Type == BugReportType.UserGenerated)
            {
                lines.Add("-BUG REPORT (USER GENERATED)-");
            }
            else
            {
                lines.Add("-BUG REPORT (AUTOMATICALLY GENERATED)-");
            }

            lines.Add(string.Empty);
            lines.Add("Title: " + TruncateString(a_bugReport.Title, 1000));
            lines.Add("Description: " + TruncateString(a_bugReport.Description, 100000));
            lines.Add("Email: " + TruncateString(a_bugReport.Email, 1000));
            lines.Add(string.Empty);

            if(m_svnRevision == -1)
            {
                lines.Add("Build: Unknown");
            }
            else
            {
                lines.Add("Build: " + m_svnRevision);
            }
            // The time is UTC shifted by ten hours, matching the stamp used in the report folder
            // name.
            lines.Add("Submitted Time UTC+10: " + (DateTime.UtcNow + TimeSpan.FromHours(10)));
            lines.Add(string.Empty);
            lines.Add("-ADDITIONAL DATA-");
            lines.Add(string.Empty);
            //Write user data
            foreach(KeyValuePair<string, string> pair in a_bugReport.UserData)
            {
                lines.Add(pair.Key + ": " + pair.Value);
            }

            // StreamWriter given only a path overwrites any existing Report.txt.
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                foreach(string line in lines)
                {
                    writer.WriteLine(line);
                }
            }
            return filePath;
        }

        /// <summary>
        /// Skips null or missing paths without touching the pending count, so the report-level
        /// callbacks depend only on uploads that actually started. With revision 4521, a user
        /// report named Crash_1 puts Report.txt at 4521/Crash_1/Report.txt.
        /// </summary>
        void UploadFileIfExists(string a_path, string a_reportName, string a_fileName, bool a_userSubmited = true)
        {
            if(a_path == null)
            {
                Debug.LogWarning("Path is null for expected file: " + a_fileName);
                return;
            }
            
            if(!File.Exists(a_path))
            {
                Debug.LogWarning("File does not exist: " + a_path);
                return;
            }

            m_currentUploadCount++;
            string buildString = m_svnRevision != -1 ? m_svnRevision.ToString() : "Unknown_Build";
            // FileShare.ReadWrite lets the file be read even while another handle has it open for
            // writing.
            var stream = new FileStream(a_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            string uploadPath = null;
            if (a_userSubmited)
            {
                uploadPath = buildString + "/" + a_reportName + "/" + a_fileName;
            }
            else
            {
                uploadPath = buildString + "/AutomaticallyGenerated/" + a_reportName + "/" + a_fileName;
            }
            PostObjectRequest request = new PostObjectRequest()
            {
                Bucket = "hofbugs",
                Key = uploadPath,
                InputStream = stream,
                CannedACL = S3CannedACL.Private
            };

            Client.PostObjectAsync(request, (responseObj) =>
            {
                m_currentUploadCount--;
                if (responseObj.Exception == null)
                {
                    Debug.Log("Upload success");
                }
                else
                {
                    m_uploadFailed = true;
                    Debug.LogException(responseObj.Exception);
                }
                // Runs when the last pending upload completes. Failure is reported if any upload
                // failed.
                if(m_currentUploadCount == 0)
                {
                    if(m_uploadFailed)
                    {
                        if(OnReportFailed != null)
                        {
                            OnReportFailed.Invoke();
                        }
                    }
                    else if(OnReportSucceeded != null)
                    {
                        OnReportSucceeded.Invoke();
                    }
                }
            });
        }
        
        /// <summary>
        /// Creates persistentDataPath/BugReports if needed and returns it; an existing folder is
        /// reused.
        /// </summary>
        string CreateBugReportRootDirectory()
        {
            string directory = Path.Combine(UnityEngine.Application.persistentDataPath, k_bugReportRootFolder);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return directory;
        }

        string CreateBugReportDirectory(string a_rootPath, string a_reportName)
        {
            string directory = Path.Combine(a_rootPath, a_reportName);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return directory;
        }

        /// <summary>
        /// Returns null for an empty or missing source. CreateNew throws if the target already
        /// exists; any exception is logged and the target path is still returned, and
        /// UploadFileIfExists later skips it if no file was made. Copies in 64 KiB chunks with
        /// ReadWrite sharing so an open log can still be read.
        /// </summary>
        string CopyFileToBugReportDirectory(string a_filePath, string a_directory)
        {
            if (string.IsNullOrEmpty(a_filePath))
            {
                return null;
            }

            if (!File.Exists(a_filePath))
            {
                return null;
            }

            string destFilePath = Path.Combine(a_directory, Path.GetFileName(a_filePath));

            try
            {
                using (FileStream sourceStream = new FileStream(a_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (FileStream destStream = new FileStream(destFilePath, FileMode.CreateNew))
                    {
                        byte[] buffer = new byte[65536];
                        int numberOfBytesRead = 0;

                        while ((numberOfBytesRead = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            destStream.Write(buffer, 0, numberOfBytesRead);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return destFilePath;
        }

        /// <summary>
        /// Characters not allowed in file names become '-', so "Menu/Options" gives "Menu-Options",
        /// and a yyMMddHHmmss stamp from UTC plus ten hours is appended after an underscore.
        /// </summary>
        string GetBugReportName(BugReport a_bugReport)
        {
            string name = a_bugReport.Title;
            var invalidChars = System.IO.Path.GetInvalidFileNameChars();
            foreach(char c in invalidChars)
            {
                name = name.Replace(c, '-');
            }

            DateTime time = DateTime.UtcNow + TimeSpan.FromHours(10);
            return name + "_" + time.ToString("yyMMddHHmmss");
        }

        /// <summary>
        /// Null or empty input comes back unchanged; otherwise at most maxLength characters are
        /// kept from the start.
        /// </summary>
        public string TruncateString(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        public static string EncodeStringBase64(string a_text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(a_text);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Reverses EncodeStringBase64, going from base64 to bytes and then to UTF-8 text; invalid
        /// base64 makes Convert throw.
        /// </summary>
        public static string DecodeStringBase64(string a_textBase64)
        {
            byte[] bytes = Convert.FromBase64String(a_textBase64);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Writes a gzip copy to the same path plus .gz and returns that path. Returns null for an
        /// empty path, a missing file, a hidden file or one already ending in .gz; the
        /// non-short-circuit &amp; still evaluates both tests.
        /// </summary>
        static string ZipFileAtPath(string a_path)
        {
            if(string.IsNullOrEmpty(a_path))
            {
                Debug.LogWarning("Cannot zip file. Path is null or empty: " + a_path);
                return null;
            }

            FileInfo fi = new FileInfo(a_path);

            if(!fi.Exists)
            {
                Debug.LogWarning("Cannot zip file. Does not exist: " + a_path);
                return null;
            }

            string outputPath = null;
            using(FileStream fileStream = fi.OpenRead())
            {
                if((File.GetAttributes(fi.FullName) & FileAttributes.Hidden) != FileAttributes.Hidden & fi.Extension != ".gz")
                {
                    using(FileStream newFile = File.Create(fi.FullName + ".gz"))
                    {
                        outputPath = newFile.Name;
                        using(GZipStream gzip = new GZipStream(newFile, CompressionMode.Compress))
                        {
                            StreamExtensions.CopyTo(fileStream, gzip);
                        }
                    }
                }
            }
            return outputPath;
        }
    }
}

/// <summary>
/// Copies the remaining bytes of a_source into a_destination in 2048-byte chunks and returns the
/// count copied; ZipFileAtPath calls it through the class name.
/// </summary>
public static class StreamExtensions
{
    public static long CopyTo(this Stream a_source, Stream a_destination)
    {
        byte[] buffer = new byte[2048];
        int bytesRead;
        long totalBytes = 0;
        while ((bytesRead = a_source.Read(buffer, 0, buffer.Length)) > 0)
        {
            a_destination.Write(buffer, 0, bytesRead);
            totalBytes += bytesRead;
        }
        return totalBytes;
    }
}
