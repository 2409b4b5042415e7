/*
 * Shows a modal Android alert dialog and lets async callers await the user's choice as a string.
 * Both methods pick the icon from the title, block every way of closing the dialog except its
 * buttons, and wait on a handle that the button handlers signal. Mostrar offers one button and
 * Confirmar offers two.
 */
using Android.App;
using Android.Content;
using System.Threading;
using System.Threading.Tasks;

namespace ElnoZa.Alertas
{

    public class Mensaje
    {
        /// <summary>
        /// Completes with "OK" only after the single button is tapped, so the caller's await lasts
        /// as long as the dialog stays open.
        /// </summary>
        public static async Task<string> Mostrar(string titulo, string mensaje, Context contexto)
        {
            string respuesta = "";

            AlertDialog ad = new AlertDialog.Builder(contexto).Create();
            ad.SetTitle(titulo);
            ad.SetMessage(mensaje);
            // The match is case-insensitive and accepts the word with or without a trailing "!",
            // so "Error" and "ERROR!" both get the error icon. Any other title, including an empty
            // one, gets the information icon, and a null title throws on ToLower.
            if (titulo.ToLower() == "error!" || titulo.ToLower() == "error")
            {
                ad.SetIcon(Resource.Mipmap.ic_error);
            }
            else if (titulo.ToLower() == "advertencia!" || titulo.ToLower() == "advertencia")
            {
                ad.SetIcon(Resource.Mipmap.ic_advertencia);
            }
            else
            {
                ad.SetIcon(Resource.Mipmap.ic_informacion);
            }
            // Released by the button handler, and disposed when the method returns; the wait runs
            // on a pool thread so the UI thread stays free to deliver the click.
            using EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            ad.SetButton("OK", (senderAlert, args) =>
            {
                respuesta = "OK";
                waitHandle.Set();
            });
            // A dismissal through the back key or an outside tap would skip the handler and leave
            // the wait unsignaled, so both are turned off.
            ad.SetCancelable(false);
            ad.SetCanceledOnTouchOutside(false);
            ad.Show();
            await Task.Run(() =>
            {
                return waitHandle.WaitOne();
            });

            return respuesta;
        }

        /// <summary>
        /// Returns "OK" for Aceptar and "NO" for Cancelar. The icon choice and the wait work as in
        /// Mostrar.
        /// </summary>
        public static async Task<string> Confirmar(string titulo, string mensaje, Context contexto)
        {
            string respuesta = "";

            AlertDialog ad = new AlertDialog.Builder(contexto).Create();
            ad.SetTitle(titulo);
            ad.SetMessage(mensaje);
            if (titulo.ToLower() == "error!" || titulo.ToLower() == "error")
            {
                ad.SetIcon(Resource.Mipmap.ic_error);
            }
            else if (titulo.ToLower() == "advertencia!" || titulo.ToLower() == "advertencia")
            {
                ad.SetIcon(Resource.Mipmap.ic_advertencia);
            }
            else
            {
                ad.SetIcon(Resource.Mipmap.ic_informacion);
            }
            using EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            ad.SetButton("Aceptar", (senderAlert, args) =>
            {
                respuesta = "OK";
                waitHandle.Set();
            });

            ad.SetButton2("Cancelar", (senderAlert, args) =>
            {
                respuesta = "NO";
                waitHandle.Set();
            });

            ad.SetCancelable(false);
            ad.SetCanceledOnTouchOutside(false);
            ad.Show();
            
            // Whichever handler runs first sets the handle, and respuesta holds that button's
            // value by the time it is returned.
            await Task.Run(() =>
            {
                return waitHandle.WaitOne();
            });

            return respuesta;
        }
    }
}
