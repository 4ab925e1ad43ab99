/*
 * Timer callback state for one BITS download. While the job is transferring, each Check tick posts
 * the total and transferred bytes to the window titled "Launch Manager     ". On an end state it
 * records the outcome in _downloadState, completes and cancels the job, drops the reference and
 * sets the event that DownloadItem waits on. Queued, Connecting and TransientError count as still
 * waiting.
 */
using System;
using System.Threading;
using SharpBits.Base;


namespace LMLiveUpdate
{
    class StatCheck
    {
        /// <summary>
        /// Must keep the same numbers as the enum in MainWindow, which decodes wParam.
        /// </summary>
        private enum PROGRESS_STATUS
        {
            MAXIMUN = 0,
            VALUE = 1,
            DONE = 2,
            FAIL = 3,
        }

        private BitsJob _bitsJob;
        public int _downloadState;
        public uint cMsg;
        public bool bProgressbar;

        /// <summary>
        /// The ref parameters are only read: later changes to the caller's variables do not reach
        /// this object, and DownloadItem reads the result back from _downloadState.
        /// </summary>
        public StatCheck(ref BitsJob bitsJob, ref int downloadState, bool progressbar = false)
        {
            _bitsJob = bitsJob;
            _downloadState = downloadState;
            cMsg = Library.NativeMethods.RegisterWindowMessage("LMLiveUpdate-{B78D1205-09BB-4088-9A12-1A7D025FAADB}");
            bProgressbar = progressbar;

        }

        /// <summary>
        /// Runs on a timer thread; once _bitsJob is null, the remaining ticks do nothing until the
        /// timer is disposed.
        /// </summary>
        public void Check(Object stateInfo)
        {
            AutoResetEvent jobCreateResetEvent = (AutoResetEvent)stateInfo;
            // The event is cleared on every tick, and only an end state sets it again.
            jobCreateResetEvent.Reset();
            try
            {
                IntPtr hWnd;
                if (_bitsJob != null)
                {
                    if (_bitsJob.State == JobState.Transferring)
                    {
                        // Without a progress bar, the transfer runs on with no messages.
                        if (bProgressbar)
                        {
                            hWnd = Library.NativeMethods.FindWindow(null, "Launch Manager     ");
                            if (hWnd != IntPtr.Zero)
                            {
                                // Counts are cast to int before becoming lParam, so only values up
                                // to int.MaxValue arrive unchanged.
                                Library.NativeMethods.PostMessage(hWnd, cMsg, new IntPtr((int)PROGRESS_STATUS.MAXIMUN), new IntPtr((int)_bitsJob.Progress.BytesTotal));
                                Library.NativeMethods.PostMessage(hWnd, cMsg, new IntPtr((int)PROGRESS_STATUS.VALUE), new IntPtr((int)_bitsJob.Progress.BytesTransferred));

                            }
                            else
                            {
                                // A missing window is taken as the user cancelling, and state 1
                                // ends the download.
                                _bitsJob.Complete();
                                _bitsJob.Cancel();
                                _bitsJob = null;
                                _downloadState = 1;
                                jobCreateResetEvent.Set();
                            }
                        }
                    }
                    else if (_bitsJob.State == JobState.Transferred || _bitsJob.State == JobState.Error)
                    {
                        if (_bitsJob.State == JobState.Error)
                        {
                            _downloadState = 2;
                            if (bProgressbar)
                            {
                                hWnd = Library.NativeMethods.FindWindow(null, "Launch Manager     ");
                                if (hWnd != IntPtr.Zero)
                                {
                                    Library.NativeMethods.PostMessage(hWnd, cMsg, new IntPtr((int)PROGRESS_STATUS.FAIL), new IntPtr((int)_bitsJob.Progress.BytesTransferred));

                                }
                                else
                                {
                                    // When a progress bar is expected but no window exists, the
                                    // outcome becomes 1 instead of 2, so the caller returns "c".
                                    _downloadState = 1;
                                }
                            }

                            _bitsJob.Complete();
                            _bitsJob.Cancel();
                            _bitsJob = null;
                            jobCreateResetEvent.Set();
                        }
                        else
                        {
                            _downloadState = 0;
                            if (bProgressbar)
                            {
                                hWnd = Library.NativeMethods.FindWindow(null, "Launch Manager     ");
                                if (hWnd != IntPtr.Zero)
                                {
                                    Library.NativeMethods.PostMessage(hWnd, cMsg, new IntPtr((int)PROGRESS_STATUS.DONE), new IntPtr((int)_bitsJob.Progress.BytesTransferred));
                                }
                                else
                                {
                                    // A finished download still counts as cancelled if the window
                                    // has been closed.
                                    _downloadState = 1;
                                }
                            }


                            // Complete makes BITS hand the transferred file over at its
                            // destination; Cancel then ends the job.
                            _bitsJob.Complete();
                            _bitsJob.Cancel();
                            _bitsJob = null;
                            jobCreateResetEvent.Set();
                        }
                    }
                    else if (_bitsJob.State != JobState.Queued && _bitsJob.State != JobState.Connecting && _bitsJob.State != JobState.TransientError)
                    {
                        _downloadState = 2;
                        if (bProgressbar)
                        {
                            hWnd = Library.NativeMethods.FindWindow(null, "Launch Manager     ");
                            if (hWnd != IntPtr.Zero)
                            {
                                Library.NativeMethods.PostMessage(hWnd, cMsg, new IntPtr((int)PROGRESS_STATUS.FAIL), new IntPtr((int)_bitsJob.Progress.BytesTransferred));

                            }
                            else
                            {
                                _downloadState = 1;
                            }
                        }
                        _bitsJob.Complete();
                        _bitsJob.Cancel();
                        _bitsJob = null;
                        jobCreateResetEvent.Set();
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception in any branch is reported as a failure, with the same window check.
                _downloadState = 2;
                if (bProgressbar)
                {
                    IntPtr hWnd = Library.NativeMethods.FindWindow(null, "Launch Manager     ");
                    if (hWnd != IntPtr.Zero)
                    {
                        Library.NativeMethods.PostMessage(hWnd, cMsg, new IntPtr((int)PROGRESS_STATUS.FAIL), new IntPtr((int)_bitsJob.Progress.BytesTransferred));

                    }
                    else
                    {
                        _downloadState = 1;
                    }
                }
                //Dispose Job
                _bitsJob.Cancel();
                _bitsJob = null;
                jobCreateResetEvent.Set();
            }
        }
    }
}
