/*
 * Lists the orders returned by the service's pending-orders query as buttons on a landscape
 * screen, and opens PreparaPedido for the order tapped. OnCreate wires the views, attaches the
 * completion handler through InicializaWS and sends the first query ordered by "Pedido". The
 * ordering options stay disabled until Ws_BuscaPedidosPendientesCompleted draws the buttons and
 * enables them. Picking another ordering clears the layout and resends the query through the same
 * client. The user id from the "idUsrLog" extra travels on to MenuPrincipal and PreparaPedido.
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
    [Activity(Label = "SeleccionaPedido", ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]
    public class SeleccionaPedido : Activity
    {
        private string idUsrLog;
        /// <summary>
        /// One client shared by the first query and every reordering request, so each result
        /// reaches the one handler attached in InicializaWS.
        /// </summary>
        private WSPedidos ws;
        /// <summary>
        /// Holds one button per pending order, and is emptied before each new query.
        /// </summary>
        private LinearLayout layPrincipal;
        private RadioGroup rgOrden;
        private RadioButton rbPedido, rbFecha, rbCliente;
        private TextView lblMensaje;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.preparaPedido);

            idUsrLog = Intent.GetStringExtra("idUsrLog");

            layPrincipal = FindViewById<LinearLayout>(Resource.Id.layPrincipal);

            rgOrden = FindViewById<RadioGroup>(Resource.Id.rgOrden);
            rbPedido = FindViewById<RadioButton>(Resource.Id.rbPedido);
            rbFecha = FindViewById<RadioButton>(Resource.Id.rbFecha);
            rbCliente = FindViewById<RadioButton>(Resource.Id.rbCliente);

            lblMensaje = FindViewById<TextView>(Resource.Id.lblMensaje);

            // The options start disabled so that no second query can be sent until the handler has
            // finished with the first.
            rbPedido.Click += rbCheckedChange;
            rbPedido.Enabled = false;
            rbFecha.Click += rbCheckedChange;
            rbFecha.Enabled = false;
            rbCliente.Click += rbCheckedChange;
            rbCliente.Enabled = false;
            lblMensaje.Text = "Buscando pedidos, aguarde un instante...";

            // Must precede the query, because it creates ws and attaches the completion handler.
            InicializaWS();
            ws.BuscaPedidosPendientesAsync("Pedido", idUsrLog);
        }

        public override void OnBackPressed()
        {
            Intent ventana = new Intent(this, typeof(MenuPrincipal));
            ventana.PutExtra("idUsrLog", idUsrLog);
            StartActivity(ventana);
            // FinishAffinity also closes the activities below this one in the task, leaving
            // MenuPrincipal as the only screen left.
            this.FinishAffinity();
        }

        /// <summary>
        /// Recovers the order numbers from the button text built in the handler. For "0003-00000891
        /// - concepto", Substring(0, 4) gives "0003", which becomes 3, and Substring(5, 8) gives
        /// "00000891", which becomes 891.
        /// </summary>
        private void BtnPedido_Click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            string datos = btn.Text;
            int nrosuc, nrofac;
            nrosuc = Convert.ToInt32(datos.Substring(0, 4));
            nrofac = Convert.ToInt32(datos.Substring(5, 8));

            // A blocking lookup on its own client, used only to fetch tipcom and tipfac of the
            // chosen order.
            WSPedidos ws = new WSPedidos();
            var ped = ws.BuscaPedidoNrosucNrofac(nrosuc, nrofac);

            Intent ventana = new Intent(this, typeof(PreparaPedido));
            ventana.PutExtra("idUsrLog", idUsrLog);
            ventana.PutExtra("tipcom", ped.tipcom);
            ventana.PutExtra("tipfac", ped.tipfac);
            ventana.PutExtra("nrosuc", nrosuc.ToString());
            ventana.PutExtra("nrofac", nrofac.ToString());
            // PreparaPedido receives the fixed starting values "0", "" and "0" for these three
            // extras when it is opened from this list.
            ventana.PutExtra("rubroLeido", "0");
            ventana.PutExtra("codigoLeido", "");
            ventana.PutExtra("cantLeido", "0");
            StartActivity(ventana);
            this.FinishAffinity();
        }

        /// <summary>
        /// Handles any ordering option: it disables all three, shows the searching message, clears
        /// the list and resends the query, and the handler then redraws the list.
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

            // Maps the visible label to the service key, so "Fecha de Entrega" is sent as "Fecha".
            switch (seleccion)
            {
                case "Pedido":
                    ws.BuscaPedidosPendientesAsync("Pedido", idUsrLog);
                    break;
                case "Fecha de Entrega":
                    ws.BuscaPedidosPendientesAsync("Fecha", idUsrLog);
                    break;
                case "Cliente":
                    ws.BuscaPedidosPendientesAsync("Cliente", idUsrLog);
                    break;
            }
        }

        #region WS Rio
        void InicializaWS()
        {
            ws = new WSPedidos();
            ws.BuscaPedidosPendientesCompleted += Ws_BuscaPedidosPendientesCompleted;
        }

        /// <summary>
        /// Runs when the async query completes. Each failure writes its own message at once. The
        /// catch covers exceptions thrown inside the handler, such as from reading e.Result or
        /// building buttons, so the options are enabled again on every path.
        /// </summary>
        void Ws_BuscaPedidosPendientesCompleted(object sender, BuscaPedidosPendientesCompletedEventArgs e)
        {
            try
            {
                string errores = String.Empty;
                List<sicom_Pedidos> datos = new List<sicom_Pedidos>();

                if (e.Error != null)
                {
                    errores = e.Error.Message;
                    lblMensaje.Text = "Se produjo un error al buscar los pedidos pendientes.\n\nError: " + errores;
                }
                else
                {
                    // A cancellation shows its message as plain text, with no error prefix, and
                    // leaves datos empty.
                    if (e.Cancelled)
                    {
                        errores = "La verificacion del puesto fue cancelada. Intente nuevamente";
                        lblMensaje.Text = errores;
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
                                // Zero-padding keeps the fixed widths that BtnPedido_Click parses:
                                // nrosuc 3 and nrofac 891 give "0003-00000891 - " followed by the
                                // concept.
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
                            lblMensaje.Text = "No hay pedidos pendientes de preparar";
                            lblMensaje.SetTextColor(Android.Graphics.Color.DarkGreen);
                        }

                    }
                }

                // Reached after a result, an empty list, an error or a cancellation.
                rbPedido.Enabled = true;
                rbFecha.Enabled = true;
                rbCliente.Enabled = true;
            }
            catch (Exception excError)
            {
                // Shows the exception message and enables the options, so a failure inside the
                // handler does not leave the screen locked.
                lblMensaje.Text = "Se produjo un error al buscar los pedidos pendientes.\n\nError: " + excError.Message;
                rbPedido.Enabled = true;
                rbFecha.Enabled = true;
                rbCliente.Enabled = true;
            }
        }
        #endregion
    }
}
