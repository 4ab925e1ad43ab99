// Stand-in for SharpBits.Base, the wrapper of Windows' BITS service, which these machines lack.
// Only the members LMLiveUpdate calls. A resumed job is queued, connects, then downloads its file
// (http or file://) on a background thread into a temporary file beside its local name; Complete()
// puts it at that name. TransientError is named for callers only: this stand-in never retries.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace SharpBits.Base
{
    public enum JobType
    {
        Download,
    }

    public enum JobPriority
    {
        ForeGround,
    }

    public enum JobState
    {
        Queued,
        Connecting,
        Transferring,
        Transferred,
        Error,
        TransientError,
    }

    public class BitsManager
    {
        /// <summary>
        /// displayName and jobType are ignored here, while BITS registers the job with the service
        /// under that name and type.
        /// </summary>
        public BitsJob CreateJob(string displayName, JobType jobType)
        {
            return new BitsJob();
        }
    }

    public class JobProgress
    {
        public ulong BytesTotal { get; internal set; }
        public ulong BytesTransferred { get; internal set; }
    }

    public class BitsJob
    {
        private string remoteUrl;
        private string localFile;
        private Thread transfer;
        private volatile bool cancelled;
        private volatile JobState state;

        /// <summary>
        /// Priority is only stored and no transfer reads it, whereas BITS uses it to order jobs.
        /// </summary>
        public JobPriority Priority { get; set; }
        public JobProgress Progress { get; } = new JobProgress();
        public JobState State
        {
            get { return state; }
        }

        private string TemporaryFile
        {
            get { return localFile + ".tmp"; }
        }

        public void AddFile(string remoteUrl, string localFile)
        {
            this.remoteUrl = remoteUrl;
            this.localFile = localFile;
        }

        public void Resume()
        {
            state = JobState.Queued;
            // Each call starts a fresh download thread from the first byte, while BITS resumes its
            // one job and keeps bytes already fetched.
            transfer = new Thread(Transfer) { IsBackground = true };
            transfer.Start();
        }

        public void Complete()
        {
            if (state == JobState.Transferred)
            {
                File.Delete(localFile);
                File.Move(TemporaryFile, localFile);
            }
        }

        public void Cancel()
        {
            cancelled = true;
            if (transfer != null)
            {
                transfer.Join();
            }
            File.Delete(TemporaryFile);
        }

        private void Transfer()
        {
            try
            {
                state = JobState.Connecting;
                using (WebResponse response = WebRequest.Create(remoteUrl).GetResponse())
                using (Stream input = response.GetResponseStream())
                using (FileStream output = File.Create(TemporaryFile))
                {
                    state = JobState.Transferring;
                    Progress.BytesTotal = (ulong)Math.Max(response.ContentLength, 0);
                    byte[] buffer = new byte[8192];
                    int read;
                    while (!cancelled && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        Progress.BytesTransferred += (ulong)read;
                    }
                }
                if (!cancelled)
                {
                    state = JobState.Transferred;
                }
            }
            catch (Exception)
            {
                state = JobState.Error;
            }
        }
    }
}
