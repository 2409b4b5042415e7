/*
 * Lists the orders returned by the service's prepared-orders query, one button per order, and
 * opens ControlaPedido for the order tapped. OnCreate wires the views, attaches the completion
 * handler through InicializaWS and sends the first query ordered by "Pedido". The ordering options
 * stay disabled until Ws_BuscaPedidosPreparadosCompleted draws the buttons and enables them again.
 * Choosing another ordering clears the list and resends the query on the same client. The user id
 * from the "idUsrLog" extra is passed on to every screen this one opens.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using ElnoZa.WSRalbedex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElnoZa
{
    [Activity(Label = "SeleccionaControl", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SeleccionaControl : Activity
    {
        private string idUsrLog;
        /// <summary>
        /// One client shared by the first query and every reordering request, so all results reach
        /// the single completion handler attached in InicializaWS.
        /// </summary>
        private WSPedidos ws;
        /// <summary>
        /// Holds one button per order, and is cleared before each new query so results are not
        /// appended to the previous list.
        /// </summary>
        private LinearLayout layPrincipal;
        private RadioGroup rgOrden;
        private RadioButton rbPedido, rbFecha, rbCliente;
        private TextView lblMensaje;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.controlaPedido);

            idUsrLog = Intent.GetStringExtra("idUsrLog");

            layPrincipal = FindViewById<LinearLayout>(Resource.Id.layPrincipal);

            rgOrden = FindViewById<RadioGroup>(Resource.Id.rgOrden);
            rbPedido = FindViewById<RadioButton>(Resource.Id.rbPedido);
            rbFecha = FindViewById<RadioButton>(Resource.Id.rbFecha);
            rbCliente = FindViewById<RadioButton>(Resource.Id.rbCliente);

            lblMensaje = FindViewById<TextView>(Resource.Id.lblMensaje);

            // The options start disabled so no second query can be sent while the first is
            // running; the completion handler enables them again.
            rbPedido.Click += rbCheckedChange;
            rbPedido.Enabled = false;
            rbFecha.Click += rbCheckedChange;
            rbFecha.Enabled = false;
            rbCliente.Click += rbCheckedChange;
            rbCliente.Enabled = false;
            lblMensaje.Text = "Buscando pedidos, aguarde un instante...";

            // Must run before the query below, since it creates ws and attaches the handler that
            // receives the result.
            InicializaWS();
            ws.BuscaPedidosPreparadosAsync("Pedido", idUsrLog);
        }

        public override void OnBackPressed()
        {
            Intent ventana = new Intent(this, typeof(MenuPrincipal));
            ventana.PutExtra("idUsrLog", idUsrLog);
            StartActivity(ventana);
            // FinishAffinity also closes the activities below this one in the task, so
            // MenuPrincipal becomes the only screen left.
            this.FinishAffinity();
        }

        /// <summary>
        /// Reads the order numbers back from the button text built in the completion handler, so
        /// both formats must change together. For "0012-00004567 - concepto", Substring(0, 4) gives
        /// "0012", which becomes 12, and Substring(5, 8) gives "00004567", which becomes 4567.
        /// </summary>
        private void BtnPedido_Click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            string datos = btn.Text;
            int nrosuc, nrofac;
            nrosuc = Convert.ToInt32(datos.Substring(0, 4));
            nrofac = Convert.ToInt32(datos.Substring(5, 8));

            // A blocking lookup on a separate client, used only to fetch tipcom and tipfac of the
            // chosen order for the next screen.
            WSPedidos ws = new WSPedidos();
            var ped = ws.BuscaPedidoNrosucNrofac(nrosuc, nrofac);

            Intent ventana = new Intent(this, typeof(ControlaPedido));
            ventana.PutExtra("idUsrLog", idUsrLog);
            ventana.PutExtra("tipcom", ped.tipcom);
            ventana.PutExtra("tipfac", ped.tipfac);
            ventana.PutExtra("nrosuc", nrosuc.ToString());
            ventana.PutExtra("nrofac", nrofac.ToString());
            StartActivity(ventana);
            this.FinishAffinity();
        }

        /// <summary>
        /// Handles a tap on any ordering option: it disables the options, clears the list and
        /// resends the query, and the handler then redraws the list.
        /// </summary>
        private void rbCheckedChange(object sender, EventArgs e)
        {
            rbPedido.Enabled = false;
            rbFecha.Enabled = false;
            rbCliente.Enabled = false;

            lblMensaje.Text = "Buscando pedidos, aguarde un instante...";
            lblMensaje.SetTextColor(Android.Graphics.Color.DarkRed);

            var rb = (RadioButton)sender;
            string seleccion = rb.Text;
            layPrincipal.RemoveAllViews();

            // Maps the visible label to the key the service expects, so "Fecha de Entrega" is sent
            // as "Fecha".
            switch (seleccion)
            {
                case "Pedido":
                    ws.BuscaPedidosPreparadosAsync("Pedido", idUsrLog);
                    break;
                case "Fecha de Entrega":
                    ws.BuscaPedidosPreparadosAsync("Fecha", idUsrLog);
                    break;
                case "Cliente":
                    ws.BuscaPedidosPreparadosAsync("Cliente", idUsrLog);
                    break;
            }
        }

        #region WS Rio
        void InicializaWS()
        {
            ws = new WSPedidos();
            ws.BuscaPedidosPreparadosCompleted += Ws_BuscaPedidosPreparadosCompleted;
        }

        /// <summary>
        /// Runs when the async query finishes. An error or a cancellation leaves datos empty and
        /// fills errores, which the check after the else block turns into the error message. Only a
        /// result with neither builds buttons.
        /// </summary>
        void Ws_BuscaPedidosPreparadosCompleted(object sender, BuscaPedidosPreparadosCompletedEventArgs e)
        {
            string errores = String.Empty;
            List<sicom_Pedidos> datos = new List<sicom_Pedidos>();

            if (e.Error != null)
            {
                errores = e.Error.Message;
            }
            else
            {
                if (e.Cancelled)
                {
                    errores = "La verificacion del puesto fue cancelada. Intente nuevamente";
                }
                else
                {
                    errores = String.Empty;
                    datos = e.Result.ToList();
                }

                if (errores.Equals(String.Empty))
                {
                    if (datos.Count > 0)
                    {
                        lblMensaje.Text = "";

                        foreach (sicom_Pedidos ped in datos)
                        {
                            // Zero-padding fixes the widths that BtnPedido_Click relies on: nrosuc
                            // 7 and nrofac 1234 give "0007-00001234 - " followed by the concept.
                            String texto = ped.nrosuc.ToString("0000") + "-" + ped.nrofac.ToString("00000000") + " - " + ped.concepto;
                            Button boton = new Button(this);
                            boton.SetBackgroundResource(Resource.Drawable.btnAladino);
                            boton.SetTextColor(Android.Graphics.Color.White);
                            boton.Text = texto;
                            boton.Click += BtnPedido_Click;
                            layPrincipal.AddView(boton);
                        }
                    }
                    else
                    {
                        lblMensaje.Text = "No hay pedidos pendientes de controlar";
                        lblMensaje.SetTextColor(Android.Graphics.Color.DarkGreen);
                    }
                }
            }
            if (!errores.Equals(String.Empty))
            {
                lblMensaje.Text = "Se produjo un error al buscar los pedidos pendientes de controlar.\n\nError: " + errores;
            }

            // Reached on every outcome, so the options become usable again after a result, an
            // empty list or an error.
            rbPedido.Enabled = true;
            rbFecha.Enabled = true;
            rbCliente.Enabled = true;
        }
        #endregion
    }
}
