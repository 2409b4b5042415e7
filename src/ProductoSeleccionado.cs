/*
 * Checks one pending line of an order by reading its product, then records how many units were
 * taken and from which location. The order keys, pending quantity and product description arrive
 * as Intent extras. A barcode, a "rubro-codmer" text or "000" starts an asynchronous product
 * lookup, whether typed or returned by the scanner. Its Completed handler requests the order line,
 * and that handler checks the product and fills the location spinner. The fields producto and
 * detalle carry each result on to the next step. Confirmar writes the order, the line with the
 * read quantity and a negative stock movement, and both buttons restart PreparaPedido with the
 * order keys and the read quantity.
 */
using System;
using Android.App;
using Android.OS;
using ElnoZa.Alertas;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using System.Linq;
using Java.IO;
using Android.Util;
using static Android.Widget.AdapterView;
using Xamarin.Essentials;
using Android.Views;
using Android.Graphics;
using System.Collections.Generic;
using AlertDialog = Android.App.AlertDialog;

namespace ElnoZa
{
	/// <summary>
	/// Locked to landscape, and shown without a title bar because OnCreate requests NoTitle.
	/// </summary>
	[Activity(Label = "ProductoSeleccionado", ScreenOrientation = ScreenOrientation.Landscape)]
    public class ProductoSeleccionado : Activity
    {
        /// <summary>
        /// Request code shared by BtnScan_Click and OnActivityResult; an OK result carrying any
        /// other code clears the read text.
        /// </summary>
        int CodigoResultado = 0;

        /// <summary>
        /// Set by both product lookup handlers and read again when the matched line asks for other
        /// orders of the same product.
        /// </summary>
        WSRalbedex.sicom_Productos producto = null;
        /// <summary>
        /// Loaded synchronously once in OnCreate and written back whole by Confirmar.
        /// </summary>
        WSRalbedex.sicom_Pedidos pedido = null;
        /// <summary>
        /// Set by the detail handler from the last lookup; it can be null when the service finds no
        /// line.
        /// </summary>
        WSRalbedex.sicom_PedidosDetalle detalle = null;

        string idUsrLog;
        /// <summary>
        /// Pending quantity of the line; Confirmar rejects a read quantity above it.
        /// </summary>
        int cantidad = 0;
        /// <summary>
        /// Read quantity handed back to PreparaPedido; Cancelar always sends 0.
        /// </summary>
        int cantLeido = 0;

        /// <summary>
        /// Line number passed with the order keys to the detail lookup.
        /// </summary>
        int item = 0;

        TextView lblRubroCodigo;
        TextView lblDescriProd;
        TextView lblPendiente;
        TextView lblAleer;
        TextView lblMensaje;
        TextView lblAdicionales;
        EditText txtCodbar;
        EditText txtAleer;
        Button btnScan;
        Button btnConfirma;
        Button btnCancela;
        GridLayout glUbicacion;
        TextView lblUbicacion;
        Spinner spnRack;
        Spinner spnColumna;
        Spinner spnFila;
        Spinner spnAltura;



        /// <summary>
        /// Tipo de comprobante del pedido
        /// </summary>
        string tipcom;
        /// <summary>
        /// Tipo de factura del pedido
        /// </summary>
        string tipfac;
        /// <summary>
        /// Together with tipcom and tipfac these identify the order, and they are sent back
        /// unchanged to PreparaPedido.
        /// </summary>
        int nrosuc;
        int nrofac;


        /// <summary>
        /// Expected as "codmer - nombre", the shape the detail handler builds, because that
        /// comparison is exact.
        /// </summary>
        string descriProd;

        /// <summary>
        /// One client serves every call; its Completed events are attached once in InicializaWS.
        /// </summary>
        WSRalbedex.WSPedidos ws = new WSRalbedex.WSPedidos();


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Window features must be requested before SetContentView, so this order is required.
            Window.RequestFeature(WindowFeatures.NoTitle);

            SetContentView(Resource.Layout.ProductoSeleccionado);

            lblRubroCodigo = FindViewById<TextView>(Resource.Id.lblRubroCodigo);
            lblDescriProd = FindViewById<TextView>(Resource.Id.lblDescriProd);
            lblPendiente = FindViewById<TextView>(Resource.Id.lbl_Pendiente);
            lblAdicionales = FindViewById<TextView>(Resource.Id.lblAdicionales);
            lblAleer = FindViewById<TextView>(Resource.Id.lblAleer);
            lblAleer.Visibility = ViewStates.Invisible;
            lblMensaje = FindViewById<TextView>(Resource.Id.lblMensaje);

            txtCodbar = FindViewById<EditText>(Resource.Id.id_CodBar);
            txtAleer = FindViewById<EditText>(Resource.Id.id_aleer);
            txtAleer.Visibility = ViewStates.Invisible;

            btnScan = FindViewById<Button>(Resource.Id.btnScan);
            btnConfirma = FindViewById<Button>(Resource.Id.btn_Confirma);
            // Confirmar waits, like the inputs, for a read product that matches the line.
            btnConfirma.Enabled = false;
            btnCancela = FindViewById<Button>(Resource.Id.btn_Cancela);

            lblUbicacion = FindViewById<TextView>(Resource.Id.lblUbicacion);
            // The quantity field and the location area stay hidden until the detail handler
            // accepts the product.
            lblUbicacion.Visibility = ViewStates.Invisible;
            glUbicacion = FindViewById<GridLayout>(Resource.Id.glUbicacion);
            glUbicacion.Visibility = ViewStates.Invisible;
            spnRack = FindViewById<Spinner>(Resource.Id.spnRack);

            btnScan.Click += BtnScan_Click;
            btnConfirma.Click += BtnConfirma_Click;
            btnCancela.Click += BtnCancela_Click;
            txtCodbar.TextChanged += TxtCodbar_TextChanged;


            //Recibe datos pasados de PreparaPedidos
            idUsrLog = Intent.GetStringExtra("idUsrLog");
            // Convert.ToInt32 of a missing extra (null) gives 0, and then any read quantity above
            // 0 is rejected.
            cantidad = Convert.ToInt32(Intent.GetStringExtra("CantPendiente"));
            descriProd = Intent.GetStringExtra("Producto");

            tipcom = Intent.GetStringExtra("tipcom");
            tipfac = Intent.GetStringExtra("tipfac");
            nrosuc = Convert.ToInt32(Intent.GetStringExtra("nrosuc"));
            nrofac = Convert.ToInt32(Intent.GetStringExtra("nrofac"));
            item = Convert.ToInt32(Intent.GetStringExtra("item"));

            lblPendiente.Text = "Cantidad Pendiente: " + cantidad.ToString();
            lblDescriProd.Text = "Producto: " + descriProd;

            // Blocking call on the UI thread; the result is kept only to be rewritten by
            // Confirmar.
            pedido = ws.BuscaPedido(tipcom, tipfac, nrosuc, nrofac);

            // Handlers are attached once the order keys are set, since each handler uses them to
            // chain the next request.
            InicializaWS();

        }

        /// <summary>
        /// The back key does not leave this screen; it only shows a notice, so leaving goes through
        /// the two buttons.
        /// </summary>
        public override void OnBackPressed()
        {
            Toast.MakeText(this,
                "Este botón se encuentra deshabilitado",
                ToastLength.Short).Show();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // When data or its Data is null, codigo is null.
            string codigo = data?.Data?.ToString();
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                if (requestCode == CodigoResultado)
                {
                    // Setting the text raises TxtCodbar_TextChanged, which starts the lookup for
                    // the scanned code.
                    txtCodbar.Text = codigo;
                }
                else
                {
                    txtCodbar.Text = "";
                }
            }
        }

        /// <summary>
        /// Runs on every text change, typed or set from the scanner, and picks the lookup by the
        /// form of the text. It first resets the other-orders label, which the last handler in the
        /// chain appends to.
        /// </summary>
        private async void TxtCodbar_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            lblAdicionales.Text = "Otros Pedidos: ";
            // The text "000" finds the product by the name part of descriProd instead, and demands
            // a scan if that product does have a barcode.
            if (txtCodbar.Text == "000")
            {
                // Takes the text after the first "-", e.g. "A12 - Tornillo" gives "Tornillo"; with
                // no "-", IndexOf is -1 and the whole description is used.
                string nombreProd = descriProd.Substring(descriProd.IndexOf("-") + 1).Trim();
                // Synchronous lookup; the asynchronous one below then goes through
                // Ws_BuscaProductoCompleted to reach the detail lookup.
                var prod = ws.BuscaProductoNombre(nombreProd);
                if (prod != null && prod.codbar > 0)
                {
                    await Mensaje.Mostrar("Error!", "El producto seleccionado tiene codigo de barras. Debe escanear el mismo para continuar", this);
                }
                else
                {
                    if (prod != null && prod.rubro > 0)
                    {
                        lblRubroCodigo.Text = "Rubro: " + prod.rubro + " - Código: " + prod.codmer;
                        ws.BuscaProductoAsync(prod.rubro, prod.codmer);
                    }
                    else
                    {
                        lblRubroCodigo.Text = "Rubro: - Código: ";
                    }
                }
            }
            else 
            {
                // Input such as "12-ABC" is split at the first "-". A left part that is no int
                // makes rubro 0, so no product is found.
                if (txtCodbar.Text.Contains("-"))
                {
                    int.TryParse(txtCodbar.Text.Substring(0, txtCodbar.Text.IndexOf("-")), out int rubro);
                    // The code part keeps everything after the first "-", so "12-AB-3" gives rubro
                    // 12 and codmer "AB-3".
                    string codmer = txtCodbar.Text.Substring(txtCodbar.Text.IndexOf("-") + 1);
                    ws.BuscaProductoAsync(rubro, codmer);
                }
                else
                {
                    // "0" and "00" are the first steps of typing "000", so they send no barcode
                    // lookup.
                    if (txtCodbar.Text != "0" && txtCodbar.Text != "00")
                    {
                        ws.BuscaProductoCodbarAsync(txtCodbar.Text);
                    }
                }
            }
        }

        private void BtnScan_Click(object sender, EventArgs e)
        {
            // The code comes back through OnActivityResult, which reads it from the result's Data.
            var intent = new Intent(this, typeof(Scanner.ScanCodbar));
            StartActivityForResult(intent, CodigoResultado);
        }
        /// <summary>
        /// Leaves without writing anything: PreparaPedido is started with the order keys and a read
        /// quantity of 0.
        /// </summary>
        private void BtnCancela_Click(object sender, EventArgs e)
        {
            cantLeido = 0;
            Intent intent = new Intent(this, typeof(PreparaPedido));
            intent.PutExtra("idUsrLog", idUsrLog);
            intent.PutExtra("tipcom", tipcom);
            intent.PutExtra("tipfac", tipfac);
            intent.PutExtra("nrosuc", nrosuc.ToString());
            intent.PutExtra("nrofac", nrofac.ToString());
            intent.PutExtra("cantLeido", cantLeido.ToString());
            base.StartActivity(intent);
            // FinishAffinity finishes this activity and those below it in the task that share its
            // affinity.
            FinishAffinity();
        }
        /// <summary>
        /// Validates the read quantity, then writes in order: order, line, stock movement. An
        /// exception in any step shows its message and stays on this screen, with earlier writes
        /// left in place.
        /// </summary>
        private async void BtnConfirma_Click(object sender, EventArgs e)
        {
            // An empty field counts as 0 units read.
            if (txtAleer.Text == "")
            {
                cantLeido = 0;
            }
            else 
            {
                cantLeido = Convert.ToInt32(txtAleer.Text);
            }
            // Nothing is written when more is read than pending; e.g. pending 3 and read 4 only
            // shows this message.
            if (cantLeido > cantidad)
            {
                lblMensaje.Text = "La cantidad ingresada es superior a la solicitada. Verifique los datos e intente nuevamente.";
                lblMensaje.SetTextColor(Color.DarkRed);
            }
            else
            {
                try
                {
                    // The whole order is written back from the copy loaded in OnCreate, with the
                    // logged user in the preparer slot. Values changed on the server since then
                    // are overwritten. Confirmar is enabled only while detalle is the matched line
                    // and a location can be chosen.
                    ws.ModificaPedido(pedido.tipcom, pedido.tipfac, pedido.nrosuc, pedido.nrofac, pedido.nrocli,
                    pedido.moneda, pedido.fecent, pedido.fecvto, pedido.fectrx, pedido.hortrx, pedido.coniva,
                    pedido.concepto, pedido.estado, pedido.importe, pedido.iva21, pedido.iva105, pedido.nogravado,
                    pedido.descuento, pedido.interes, pedido.imppgo, pedido.tipoPago, pedido.cuit, pedido.idUsuario,
                    pedido.preparado, idUsrLog, pedido.codEstado, pedido.observaciones, pedido.usrControlo );

                    // The line's own values are passed back unchanged, with cantLeido added as the
                    // last argument.
                    ws.ModificaPedidosDetalles(detalle.tipcom, detalle.tipfac, detalle.nrosuc, detalle.nrofac, detalle.nrocli,
                    detalle.rubro, detalle.codmer, detalle.item, detalle.fecent, detalle.fecvto, detalle.fectrx,
                    detalle.hortrx, detalle.cantidad, detalle.precio, cantLeido);

                    // Entries have the form built in the detail handler and are cut at each space,
                    // e.g. "A 3 2 1 - Disponible: 10" gives rack "A", columna "3", fila 2 and
                    // altura 1. This needs rack and columna without spaces and fila and altura as
                    // integers.
                    var ubic = spnRack.SelectedItem.ToString();
                    string rack = ubic.Substring(0, ubic.IndexOf(" "));
                    ubic = ubic.Substring(ubic.IndexOf(" ") + 1);
                    string columna = ubic.Substring(0, ubic.IndexOf(" "));
                    ubic = ubic.Substring(ubic.IndexOf(" ") + 1);
                    int fila = Convert.ToInt32(ubic.Substring(0, ubic.IndexOf(" ")));
                    ubic = ubic.Substring(ubic.IndexOf(" ") + 1);
                    int altura = Convert.ToInt32(ubic.Substring(0, ubic.IndexOf(" ")));

                    ubic = ubic.Substring(ubic.IndexOf(" ") + 1);

                    var user = ws.BuscaUsuario(idUsrLog);

                    // Deposit 2 is used unless the user has a non-zero branch, e.g. idSucursal 5
                    // gives deposit 5.
                    int deposito = 2;

                    if (user.idSucursal != null && user.idSucursal != 0)
                    {
                        deposito = Convert.ToInt32(user.idSucursal);
                    }

                    var ubicacion = ws.BuscastUbicacion(deposito,
                                                rack,
                                                columna,
                                                fila,
                                                altura);

                    // This local shadows the field holding the pending quantity. The stored
                    // movement is the quantity read, negated so the stock is recorded as taken
                    // out. For example, 5 units read are stored as -5.
                    int cantidad = cantLeido * -1;
                    // The movement uses the same deposit and location as the lookup above and is
                    // stamped with the device's local time.
                    var rta = ws.AgregaMovStock(DateTime.Now, deposito, rack, columna, fila, altura, detalle.rubro, detalle.codmer, cantidad);

                    // A non-"OK" answer is shown, but the code then still returns to
                    // PreparaPedido; the order and line updates are not undone.
                    if (rta != "OK")
                    {
                        await Mensaje.Mostrar("Error!", "Se produjo un error al actualizar la ubicacion del producto.\nError: " + rta, this);
                    }

                    // Same hand-off as Cancelar, but with the quantity actually read.
                    Intent intent = new Intent(this, typeof(PreparaPedido));
                    intent.PutExtra("idUsrLog", idUsrLog);
                    intent.PutExtra("tipcom", tipcom);
                    intent.PutExtra("tipfac", tipfac);
                    intent.PutExtra("nrosuc", nrosuc.ToString());
                    intent.PutExtra("nrofac", nrofac.ToString());
                    intent.PutExtra("cantLeido", cantLeido.ToString());
                    base.StartActivity(intent);
                    FinishAffinity();
                }
                catch (Exception exc)
                {
                    await Mensaje.Mostrar("Error!", "Se produjo un error confirmar la lectura. Error: " + exc.Message, this);
                }
            }
        }


        #region WEBSERVICE

        /// <summary>
        /// Called once from OnCreate; attaching again would run each handler more than once per
        /// response.
        /// </summary>
        private void InicializaWS()
        {
            ws.BuscaDetalleRCCompleted += Ws_BuscaDetalleRCCompleted;
            ws.BuscaProductoCompleted += Ws_BuscaProductoCompleted;
            ws.BuscaProductoCodbarCompleted += Ws_BuscaProductoCodbarCompleted;
            ws.BuscaPedidosAdicionalesUserCompleted += Ws_BuscaPedidosAdicionalesUserCompleted;
        }

        /// <summary>
        /// Appends the other orders reported for this product to the label reset by
        /// TxtCodbar_TextChanged, or shows "-" for an empty answer. On error or cancellation the
        /// label keeps its text and no message is shown.
        /// </summary>
        private void Ws_BuscaPedidosAdicionalesUserCompleted(object sender, WSRalbedex.BuscaPedidosAdicionalesUserCompletedEventArgs e)
        {
            string error = string.Empty;
            string strLista = "";

            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else
            {
                if (e.Cancelled == true)
                {
                    error = "La busqueda del producto ha sido cancelada. Intente nuevamente.";
                }
                else
                {
                    error = string.Empty;
                    strLista = e.Result;
                }
                if (error.Equals(string.Empty))
                {
                    if (strLista != "")
                        lblAdicionales.Text = lblAdicionales.Text + " " + strLista;
                    else
                        lblAdicionales.Text = "Otros Pedidos: -";
                }
            }
        }

        /// <summary>
        /// Handles the barcode lookup: keeps the product in the field and, when its rubro is
        /// positive, asks for this order's line for that product and item.
        /// </summary>
        private void Ws_BuscaProductoCodbarCompleted(object sender, WSRalbedex.BuscaProductoCodbarCompletedEventArgs e)
        {
            string error = string.Empty;

            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else
            {
                if (e.Cancelled == true)
                {
                    error = "La busqueda del producto ha sido cancelada. Intente nuevamente.";
                }
                else
                {
                    error = string.Empty;
                    producto = e.Result;
                }
                if (error.Equals(string.Empty))
                {
                    if (producto != null && producto.rubro > 0)
                    {
                        lblRubroCodigo.Text = "Rubro: " + producto.rubro + " - Código: " + producto.codmer;
                        ws.BuscaDetalleRCAsync(tipcom, tipfac, nrosuc, nrofac, producto.rubro, producto.codmer, item);
                    }
                    else
                    {
                        lblRubroCodigo.Text = "Rubro: - Código: ";
                    }
                }
            }
            if (!error.Equals(string.Empty))
            {
                lblMensaje.Text = error;
            }
        }

        /// <summary>
        /// Same steps as the barcode handler, for lookups by rubro and code, which include the
        /// "000" path.
        /// </summary>
        private void Ws_BuscaProductoCompleted(object sender, WSRalbedex.BuscaProductoCompletedEventArgs e)
        {
            string error = string.Empty;
            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else
            {
                if (e.Cancelled == true)
                {
                    error = "La busqueda del producto ha sido cancelada. Intente nuevamente.";
                }
                else
                {
                    error = string.Empty;
                    producto = e.Result;
                }
                if (error.Equals(string.Empty))
                {
                    if (producto != null && producto.rubro > 0)
                    {
                        lblRubroCodigo.Text = "Rubro: " + producto.rubro + " - Código: " + producto.codmer;
                        ws.BuscaDetalleRCAsync(tipcom, tipfac, nrosuc, nrofac, producto.rubro, producto.codmer, item);
                    }
                    else
                    {
                        lblRubroCodigo.Text = "Rubro: - Código: ";
                    }
                }
            }
            if (!error.Equals(string.Empty))
            {
                lblMensaje.Text = error;
            }
        }


        /// <summary>
        /// Last step of the lookup chain, which decides from the line found whether the read
        /// product is accepted. It is accepted only when the line's "codmer - nombre" equals
        /// descriProd exactly; then the quantity field and locations are shown and other orders are
        /// requested.
        /// </summary>
        private void Ws_BuscaDetalleRCCompleted(object sender, WSRalbedex.BuscaDetalleRCCompletedEventArgs e)
        {
            string error = string.Empty;

            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else
            {
                if (e.Cancelled == true)
                {
                    error = "La busqueda del detalle ha sido cancelada. Intente nuevamente.";
                }
                else
                {
                    error = string.Empty;
                    detalle = e.Result;
                }
                if (error.Equals(string.Empty))
                {
                    // A missing line, zero rubro or empty code hides the inputs and disables
                    // Confirmar without a message.
                    if (detalle != null && detalle.rubro != 0 && detalle.codmer != null && detalle.codmer != "")
                    {
                        // Synchronous lookup to get the product name for the comparison.
                        var prod = ws.BuscaProducto(detalle.rubro, detalle.codmer);
                        string productoLeido = prod.codmer + " - " + prod.nombre;
                        if (productoLeido == descriProd)
                        {
                            lblAleer.Visibility = ViewStates.Visible;
                            txtAleer.Visibility = ViewStates.Visible;

                            lblUbicacion.Visibility = ViewStates.Visible;
                            glUbicacion.Visibility = ViewStates.Visible;
                            lblMensaje.Text = "";


                            // Locations are asked for the user and the line's product, with the
                            // pending quantity passed along.
                            var ubicaciones = ws.BuscaUbicaciones(idUsrLog, detalle.rubro, detalle.codmer, cantidad).ToList();

                            List<string> arrUbic = new List<string>();

                            foreach (var ubi in ubicaciones)
                            {
                                // This text is what Confirmar later splits at spaces to recover
                                // the location.
                                arrUbic.Add(ubi.rack + " " + ubi.columna + " " + ubi.fila + " " + ubi.altura + " - Disponible: " + ubi.cantidad);
                            }
                            ArrayAdapter adapterUbic = new ArrayAdapter(this, Android.Resource.Layout.SimpleSpinnerItem, arrUbic);
                            spnRack.Adapter = adapterUbic;
                            // With no location Confirmar stays disabled, since the stock movement
                            // needs one.
                            btnConfirma.Enabled = arrUbic.Count > 0;

                            // Uses producto from the earlier product handler, and "nrosuc-nrofac"
                            // such as "1-345" to name the current order.
                            ws.BuscaPedidosAdicionalesUserAsync(producto.rubro, producto.codmer, (nrosuc + "-" + nrofac), idUsrLog);
                        }
                        else
                        {
                            lblMensaje.Text = "El producto leído no coincide con el seleccionado";
                            lblMensaje.SetTextColor(Color.DarkRed);
                            btnConfirma.Enabled = false;
                            lblAleer.Visibility = ViewStates.Invisible;
                            txtAleer.Visibility = ViewStates.Invisible;

                            lblUbicacion.Visibility = ViewStates.Invisible;
                            glUbicacion.Visibility = ViewStates.Invisible;
                        };
                    }
                    else
                    {
                        btnConfirma.Enabled = false;
                        lblAleer.Visibility = ViewStates.Invisible;
                        txtAleer.Visibility = ViewStates.Invisible;

                        lblUbicacion.Visibility = ViewStates.Invisible;
                        glUbicacion.Visibility = ViewStates.Invisible;
                    }
                }
            }
            // Errors and cancellation are shown in the message label, and the visibility and
            // button state set earlier are kept.
            if (!error.Equals(string.Empty))
            {
                lblMensaje.Text = error;
            }
        }
        #endregion




    }
}
