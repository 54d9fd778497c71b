/*
 * Gathers text produced for a LocalProcess into its shared Message string and calls ReleaseOne
 * when a chunk ends with lp.EndSign. Read and ReadError each loop while lp.IsRunning, reading up
 * to 1024 chars per call from lp.SR and lp.ER and appending under lp.MessageLock. Only Read and
 * ReadCustom check for the end sign. ReadCustom handles one native buffer passed by pointer
 * instead of looping.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GARBEMEX.Service.LocalProcess
{
    public class ReadControl
    {
        private LocalProcess lp;
        public ReadControl(LocalProcess lp)
        {
            this.lp = lp;
        }
        public void ReadCustom(nint data)
        {
            // Copies the native struct at data; only the first count bytes of buf are decoded,
            // using the console output encoding.
            var processData = (OSManager.ProcessData)Marshal.PtrToStructure(data, typeof(OSManager.ProcessData));
            var message = Console.OutputEncoding.GetString(processData.buf, 0, processData.count);
            lp.Message += message;
            if (message.TrimEnd(' ').EndsWith(lp.EndSign))
            {
                lp.ReleaseOne();
            }
        }
        public void Read()
        {
            char[] cbuf = new char[1024];
            int n;
            
            while (lp.IsRunning)
            {
                n = lp.SR.Read(cbuf);

                if (n > 0)
                {
                    string message;
                    lock (lp.MessageLock)
                    {
                        message = new string(cbuf, 0, n);
                        lp.Message += message;
                    }

                    if (message.EndsWith(lp.EndSign))
                    {
                        lp.ReleaseOne();
                    }
                }
            }
        }
        public void ReadError()
        {
            char[] cbuf = new char[1024];
            int n;

            while (lp.IsRunning)
            {
                n = lp.ER.Read(cbuf);
                if (n > 0)
                {
                    lock (lp.MessageLock)
                    {
                        string message = new string(cbuf, 0, n);
                        lp.Message += message;
                    }
                }
            }
        }
    }
}
