/*
 * Landscape screen for preparing one order. The order key (tipcom, tipfac, nrosuc, nrofac) and the
 * read state come in as string extras. On creation it starts two asynchronous service calls.
 * BuscaPedido fills the header labels and, once it succeeds, enables Confirm. ArmaDetallePedido
 * adds one grid row per line, each with a Leer button that opens ProductoSeleccionado for that
 * line. Confirm writes the stored header back and moves on to EnviaControl. Cancel may rewrite the
 * lines and then returns to the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ElnoZa.Alertas;
using ElnoZa.WSRalbedex;

namespace ElnoZa
{
    [Activity(Label = "PreparaPedido", ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]
    public class PreparaPedido : Activity
    {
        /// <summary>
        /// These four column specs are paired with a per-row spec when detail rows are added. Rows
        /// are numbered from 1 in both fill loops.
        /// </summary>
        GridLayout.Spec col1 = GridLayout.InvokeSpec(0, 1, GridLayout.LeftAlighment);
        GridLayout.Spec col2 = GridLayout.InvokeSpec(1, 1, GridLayout.LeftAlighment);

        GridLayout.Spec col3 = GridLayout.InvokeSpec(2, 1, GridLayout.Center);
        GridLayout.Spec col4 = GridLayout.InvokeSpec(3, 1, GridLayout.Center);

        string idUsrLog;
        LinearLayout layPrincipal;
        GridLayout glDetalle;
        TextView lblNroPedido, lblCliente, lblProductos, lblObservaciones;
        Button btnConfirma, btnCancela, btnItem;
        /// <summary>
        /// A single proxy serves both the asynchronous loads started in OnCreate and the
        /// synchronous calls made inside the handlers.
        /// </summary>
        WSPedidos ws = new WSPedidos();
        /// <summary>
        /// Filled either by BuscaDetalleCompleted or by the synchronous BuscaDetalle call in
        /// Cancel.
        /// </summary>
        List<sicom_PedidosDetalle> detalle = new List<sicom_PedidosDetalle>();
        List<AppDetallePedido> detaPedido = new List<AppDetallePedido>();
        /// <summary>
        /// Starts as an empty object and is replaced by e.Result only when BuscaPedido succeeds.
        /// </summary>
        sicom_Pedidos pedido = new sicom_Pedidos();
        string tipcom, tipfac;
        int nrosuc, nrofac;
        int rubroLeido;
        string codigoLeido;
        int cantLeido;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Window.RequestFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.PreparaPedido);
            layPrincipal = FindViewById<LinearLayout>(Resource.Id.layPrincipal);
            glDetalle = FindViewById<GridLayout>(Resource.Id.glDetalle);
            lblNroPedido = FindViewById<TextView>(Resource.Id.lblNroPedido);
            lblCliente = FindViewById<TextView>(Resource.Id.lblCliente);
            lblProductos = FindViewById<TextView>(Resource.Id.lblProductos);
            lblObservaciones = FindViewById<TextView>(Resource.Id.lblObservaciones);
            btnConfirma = FindViewById<Button>(Resource.Id.btnConfirma);
            btnCancela = FindViewById<Button>(Resource.Id.btnCancela);
            btnItem = FindViewById<Button>(Resource.Id.btnItem);
            idUsrLog = Intent.GetStringExtra("idUsrLog");
            tipcom = Intent.GetStringExtra("tipcom");
            tipfac = Intent.GetStringExtra("tipfac");
            // Convert.ToInt32 returns 0 for a missing (null) extra and throws FormatException for
            // text that is not a number.
            nrosuc = Convert.ToInt32(Intent.GetStringExtra("nrosuc"));
            nrofac = Convert.ToInt32(Intent.GetStringExtra("nrofac"));
            rubroLeido = Convert.ToInt32(Intent.GetStringExtra("rubroLeido"));
            codigoLeido = Intent.GetStringExtra("codigoLeido");
            // Cancel uses this value to decide whether the order lines are rewritten. A missing
            // extra gives 0, so in that case nothing is rewritten.
            cantLeido = Convert.ToInt32(Intent.GetStringExtra("cantLeido"));
            btnItem.Click += BtnItem_Click;
            btnConfirma.Click += BtnConfirma_Click;
            // Enabled once BuscaPedidoCompleted has loaded the header that Confirmar writes back.
            btnConfirma.Enabled = false;
            btnCancela.Click += BtnCancela_Click;
            InicializaWS();
            ws.BuscaPedidoAsync(tipcom, tipfac, nrosuc, nrofac);
            // Only ArmaDetallePedidoCompleted fills the grid. BuscaDetalleCompleted is attached
            // but no BuscaDetalle call is made here. It gets a user state of its own: the proxy
            // refuses a second outstanding call with the same (null) state as BuscaPedido's.
            ws.ArmaDetallePedidoAsync(idUsrLog, tipcom, tipfac, nrosuc, nrofac, new object());
        }
        /// <summary>
        /// Back only shows a toast. The user can leave this screen only through its buttons.
        /// </summary>
        public override void OnBackPressed()
        {
            Toast.MakeText(this, "Este botón se encuentra deshabilitado", ToastLength.Short).Show();
        }

        /// <summary>
        /// The menu opens whether the rewrite succeeded, failed or was skipped.
        /// </summary>
        private async void BtnCancela_Click(object sender, EventArgs e)
        {
            // Each line of the order is loaded into `detalle` and sent back with the last argument
            // set to 0. If that fails the error is shown and the menu still opens.
            if (cantLeido > 0)
            {
                try
                {
                    detalle = ws.BuscaDetalle(tipcom, tipfac, nrosuc, nrofac).ToList();
                    foreach (sicom_PedidosDetalle Detalle in detalle)
                    {
                        // Each field is passed back exactly as read, except the last argument.
                        ws.ModificaPedidosDetalles(Detalle.tipcom, Detalle.tipfac, Detalle.nrosuc, Detalle.nrofac, Detalle.nrocli, Detalle.rubro, Detalle.codmer, Detalle.item, Detalle.fecent, Detalle.fecvto, Detalle.fectrx, Detalle.hortrx, Detalle.cantidad, Detalle.precio, 0);
                    }
                }
                catch (Exception ex)
                {
                    await Mensaje.Mostrar("Error!", "Se produjo un error al restaurar el pedido.\nError: " + ex.Message, this);
                }
            }
            var intent = new Intent(this, typeof(MenuPrincipal));
            intent.PutExtra("idUsrLog", idUsrLog);
            this.StartActivity(intent);
            FinishAffinity();
        }

        private async void BtnConfirma_Click(object sender, EventArgs e)
        {
            try
            {
                // Writes the order header back with the values read by BuscaPedido plus this user
                // id.
                String salida = ws.ModificaPedido(pedido.tipcom, pedido.tipfac, pedido.nrosuc, pedido.nrofac, pedido.nrocli, pedido.moneda, pedido.fecent, pedido.fecvto, pedido.fectrx, pedido.hortrx,
                    pedido.coniva, pedido.concepto, pedido.estado, pedido.importe, pedido.iva21, pedido.iva105, pedido.nogravado, pedido.descuento, pedido.interes, pedido.imppgo, pedido.tipoPago, pedido.cuit, "",
                    true, idUsrLog, pedido.codEstado, pedido.observaciones, pedido.usrControlo);
                // Any reply other than exactly "OK" counts as a failure, and its text is shown to
                // the user.
                if (salida != "OK")
                {
                    await Mensaje.Mostrar("Error!", "Se produjo un error al intentar cerrar el pedido.\nError: " + salida, this);
                    return;
                }
            }
            catch (Exception ex)
            {
                // After the error is shown the user stays here; only a closed order goes on to
                // EnviaControl.
                await Mensaje.Mostrar("Error!", "Se produjo un error al intentar cerrar el pedido.\nError: " + ex.Message, this);
                return;
            }
            // The order key passed on is taken from pedido, not from this screen's own extras.
            var intent = new Intent(this, typeof(EnviaControl));
            intent.PutExtra("idUsrLog", idUsrLog);
            intent.PutExtra("tipcom", pedido.tipcom);
            intent.PutExtra("tipfac", pedido.tipfac);
            intent.PutExtra("nrosuc", pedido.nrosuc.ToString());
            intent.PutExtra("nrofac", pedido.nrofac.ToString());
            this.StartActivity(intent);
            FinishAffinity();
        }

        /// <summary>
        /// Returns to the menu without touching the order lines, whatever cantLeido holds.
        /// </summary>
        private void BtnItem_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(MenuPrincipal));
            intent.PutExtra("idUsrLog", idUsrLog);
            this.StartActivity(intent);
            FinishAffinity();
        }

        /// <summary>
        /// The handlers are attached before OnCreate starts the asynchronous calls, so no
        /// completion arrives without a handler.
        /// </summary>
        private void InicializaWS()
        {
            ws.BuscaPedidoCompleted += Ws_BuscaPedidoCompleted;
            ws.BuscaDetalleCompleted += Ws_BuscaDetalleCompleted;
            ws.ArmaDetallePedidoCompleted += Ws_ArmaDetallePedidoCompleted;
        }

        /// <summary>
        /// On success it builds one grid row per order line. Each row makes synchronous
        /// BuscaProducto and BuscaUbicaciones calls for the product description and locations. On
        /// an error or a cancel it adds nothing and shows nothing.
        /// </summary>
        private void Ws_BuscaDetalleCompleted(object sender, BuscaDetalleCompletedEventArgs e)
        {
            string error = string.Empty;
            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else if (e.Cancelled)
            {
                error = "La verificacion del puesto fue cancelada. Intente nuevamente";
            }
            else
            {
                error = string.Empty;
                detalle = e.Result.ToList();
            }
            if (error.Equals(string.Empty))
            {
                // Starting at 1 puts the first line in grid row 1.
                int j = 1;
                foreach (sicom_PedidosDetalle item in detalle)
                {
                    //cantidad pendiente
                    GridLayout.Spec spRow = GridLayout.InvokeSpec(j, 1, GridLayout.Center);
                    TextView lblCantidad = new TextView(this);
                    // Shows "ordered/read". The Leer handler depends on the "/" in this text.
                    lblCantidad.Text = item.cantidad + "/" + item.cantLeida;
                    lblCantidad.Gravity = GravityFlags.Left;
                    glDetalle.AddView(lblCantidad, new GridLayout.LayoutParams(spRow, col1));
                    //producto
                    sicom_Productos prod = ws.BuscaProducto(item.rubro, item.codmer);
                    TextView lblDescriProd = new TextView(this)
                    {
                        Text = prod.codmer + " - " + prod.nombre,
                        Gravity = GravityFlags.Left
                    };
                    glDetalle.AddView(lblDescriProd, new GridLayout.LayoutParams(spRow, col2));
                    //Buscar Ubicaciones
                    List<sicom_stUbicaciones> Ubicaciones = ws.BuscaUbicaciones(idUsrLog, item.rubro, item.codmer, item.cantidad).ToList();
                    String strUbicaciones = "";
                    foreach (sicom_stUbicaciones objUbicacion in Ubicaciones)
                    {
                        // Each location adds rack, columna, fila and altura with no separator,
                        // followed by a newline. For example, values A, 2, 3 and 1 give "A231\n".
                        strUbicaciones = strUbicaciones + objUbicacion.rack + objUbicacion.columna + objUbicacion.fila + objUbicacion.altura + "\n";
                    }
                    TextView lblUbicaciones = new TextView(this)
                    {
                        Text = "****",
                        Gravity = GravityFlags.Left
                    };
                    glDetalle.AddView(lblUbicaciones, new GridLayout.LayoutParams(spRow, col3));
                    //boton leer 
                    Button btnLeer = new Button(this);
                    btnLeer.SetBackgroundResource(Resource.Drawable.buttonshape);
                    btnLeer.SetTextColor(Color.White);
                    btnLeer.Text = "Leer";
                    // The lambda captures the labels and item of this iteration only, so each
                    // button carries its own line.
                    btnLeer.Click += (s, args) =>
                    {
                        var intent = new Intent(this, typeof(ProductoSeleccionado));
                        intent.PutExtra("idUsrLog", idUsrLog);
                        // Keeps the part before the slash. For example, "5/2" gives "5".
                        intent.PutExtra("CantPendiente", lblCantidad.Text.Substring(0, lblCantidad.Text.IndexOf("/")));
                        intent.PutExtra("Producto", lblDescriProd.Text);
                        intent.PutExtra("tipcom", tipcom.ToString());
                        intent.PutExtra("tipfac", tipfac.ToString());
                        intent.PutExtra("nrosuc", nrosuc.ToString());
                        intent.PutExtra("nrofac", nrofac.ToString());
                        intent.PutExtra("item", item.item.ToString());
                        this.StartActivity(intent);
                    };
                    glDetalle.AddView(btnLeer, new GridLayout.LayoutParams(spRow, col4));
                    j++;
                }
            }
        }

        /// <summary>
        /// On success it stores the header in pedido, fills the labels and enables Confirm. On
        /// failure it shows the error, and Confirm stays disabled.
        /// </summary>
        private async void Ws_BuscaPedidoCompleted(object sender, BuscaPedidoCompletedEventArgs e)
        {
            string error = string.Empty;
            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else if (e.Cancelled)
            {
                error = "La verificacion del puesto fue cancelada. Intente nuevamente";
            }
            else
            {
                error = string.Empty;
                pedido = e.Result;
            }
            if (error.Equals(string.Empty))
            {
                //Nro de Pedido
                lblNroPedido.Text = "Nro de Pedido: " + nrosuc.ToString("0000") + "-" + nrofac.ToString("00000000");
                //Cliente
                lblCliente.Text = "Cliente: " + pedido.concepto;
                //Observaciones
                lblObservaciones.Text = "Observaciones: " + pedido.observaciones;
                //Productos
                lblProductos.Text = "Productos: ";
                btnConfirma.Enabled = true;
            }
            else
            {
                await Mensaje.Mostrar("Error!", "Se produjo un error al buscar el pedido.\nError: " + error, this);
            }
        }

        /// <summary>
        /// Fills the grid from lines the service has already prepared, showing the cantidades,
        /// nombre and ubicaciones texts exactly as received.
        /// </summary>
        private async void Ws_ArmaDetallePedidoCompleted(object sender, ArmaDetallePedidoCompletedEventArgs e)
        {
            string error = string.Empty;
            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else if (e.Cancelled)
            {
                error = "La verificacion del puesto fue cancelada. Intente nuevamente";
            }
            else
            {
                error = string.Empty;
                //al detallePedido le cargo los fills
                detaPedido = e.Result.ToList();

            }
            if (error.Equals(string.Empty))
            {
                int j = 1;
                foreach (AppDetallePedido item in detaPedido)
                {
                    //cantidad
                    GridLayout.Spec spRow = GridLayout.InvokeSpec(j, 1, GridLayout.Center);
                    TextView lblCantidad = new TextView(this)
                    {
                        Text = item.cantidades,
                        Gravity = GravityFlags.Left
                    };
                    glDetalle.AddView(lblCantidad, new GridLayout.LayoutParams(spRow, col1));
                    //producto
                    TextView lblDescriProd = new TextView(this)
                    {
                        Text = item.nombre,
                        Gravity = GravityFlags.Left
                    };
                    glDetalle.AddView(lblDescriProd, new GridLayout.LayoutParams(spRow, col2));
                    //ubicaciones
                    TextView lblUbicaciones = new TextView(this)
                    {
                        Text = item.ubicaciones,
                        Gravity = GravityFlags.Left
                    };                    
                    glDetalle.AddView(lblUbicaciones, new GridLayout.LayoutParams(spRow, col3));
                    //boton leer 
                    Button btnLeer = new Button(this);
                    btnLeer.SetBackgroundResource(Resource.Drawable.buttonshape);
                    btnLeer.SetTextColor(Color.White);
                    btnLeer.Text = "Leer";
                    btnLeer.Click += (s, args) =>
                    {
                        var intent = new Intent(this, typeof(ProductoSeleccionado));
                        intent.PutExtra("idUsrLog", idUsrLog);
                        // This relies on cantidades containing "/". Without one, IndexOf returns
                        // -1 and Substring throws ArgumentOutOfRangeException.
                        intent.PutExtra("CantPendiente", lblCantidad.Text.Substring(0, lblCantidad.Text.IndexOf("/")));
                        intent.PutExtra("Producto", lblDescriProd.Text);
                        intent.PutExtra("tipcom", tipcom.ToString());
                        intent.PutExtra("tipfac", tipfac.ToString());
                        intent.PutExtra("nrosuc", nrosuc.ToString());
                        intent.PutExtra("nrofac", nrofac.ToString());
                        // item.item tells ProductoSeleccionado which line of the order is being
                        // read.
                        intent.PutExtra("item", item.item.ToString());
                        this.StartActivity(intent);
                    };
                    glDetalle.AddView(btnLeer, new GridLayout.LayoutParams(spRow, col4));
                    j++;
                }
            }
            else
            {
                // After this message the grid holds no rows, but the header and Confirm do not
                // depend on it.
                await Mensaje.Mostrar("Error!", "Se produjo un error al buscar el detalle del pedido.\nError: " + error, this);
            }
        }
    }
}
