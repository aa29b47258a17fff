/*
 * MIDlet shim: notifyDestroyed exits the game canvas, and platformRequest opens a URI through the
 * OS shell.
 */
using System;


namespace javax.microedition.midlet
{
    using Game3;

    public class MIDlet
    {
        public void notifyDestroyed()
        {
            TCanvas.instance.Exit();
        }

        public void platformRequest(string uri)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller gets no sign the request failed.
                SupportClass.WriteStackTrace(ex);
            }
        }
    }
}
