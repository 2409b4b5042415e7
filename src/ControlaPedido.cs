/*
 * Lets a controller check one order whose keys tipcom, tipfac, nrosuc and nrofac arrive in the
 * starting Intent. The scan button rebuilds the order's 12-digit code. When that code matches the
 * expected keys, synchronous service calls load the detail lines into detaScan and the order
 * header into pedScan, and ArmaPantalla draws both into the grid and labels. Confirming either
 * sends the order back to preparation with a rejection reason or records the control with the
 * parcel count and location, then opens the main menu. The service client is created in
 * InicializaWS at the end of OnCreate.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using ElnoZa.Alertas;
using ElnoZa.WSRalbedex;
using System;
using System.Collections.Generic;
using System.Linq;
using static Android.Views.View;

namespace ElnoZa
{
    [Activity(Label = "ControlaPedido", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ControlaPedido : Activity
    {
        //Variables usadas
        string idUsrLog;
        /// <summary>
        /// Created in InicializaWS; the calls made through it here return their result directly, so
        /// they block the UI thread while they run.
        /// </summary>
        private WSPedidos ws = null;
        /// <summary>
        /// Request code compared in OnActivityResult.
        /// </summary>
        int CodigoResultado = 1;
        /// <summary>
        /// Filled together by a matching scan; ArmaPantalla draws them, and the rejection path of
        /// BtnConfirma_Click sends pedScan back to the service.
        /// </summary>
        List<sicom_PedidosDetalle> detaScan = null;
        sicom_Pedidos pedScan = null;

        //Declaro variables para los objetos en pantalla
        TextView lblNroPedido, lblCliente, lblUbicacion, lblObservaciones, lblProductos, Head1, Head2, lblUbiPedido;
        EditText txtUbiPedido, txtCodbar;
        Button btnScan, btnConfirma, btnCancela;
        GridLayout glDetalle;

        /// <summary>
        /// Rejection checkbox and its reason box; the box is shown only while the checkbox is
        /// checked and is emptied on each change.
        /// </summary>
        CheckBox chkRechazo;
        EditText txtRechazo;

        /// <summary>
        /// Parcel count controls, hidden in OnCreate and shown by ArmaPantalla once an order header
        /// is loaded; BtnConfirma_Click parses txtBultos as an integer.
        /// </summary>
        TextView lblBultos;
        EditText txtBultos;

        //Datos que provienen desde la actividad anterior
        string tipcom, tipfac;
        /// <summary>
        /// Keys of the order to check; they arrive as strings and every scanned code must match
        /// them.
        /// </summary>
        int nrosuc, nrofac;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set our view from the "control" layout resource
            Window.RequestFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_control);

            //Elementos de pantalla
            #region Ubicaciones

            lblNroPedido = FindViewById<TextView>(Resource.Id.lblNroPedido);
            lblCliente = FindViewById<TextView>(Resource.Id.lblCliente);
            lblUbicacion = FindViewById<TextView>(Resource.Id.lblUbicacion);
            lblObservaciones = FindViewById<TextView>(Resource.Id.lblObservaciones);
            lblProductos = FindViewById<TextView>(Resource.Id.lblProductos);
            Head1 = FindViewById<TextView>(Resource.Id.Head1);
            Head2 = FindViewById<TextView>(Resource.Id.Head2);

            btnScan = FindViewById<Button>(Resource.Id.btnScan);
            btnConfirma = FindViewById<Button>(Resource.Id.btnConfirma);
            btnCancela = FindViewById<Button>(Resource.Id.btnCancela);
            glDetalle = FindViewById<GridLayout>(Resource.Id.gldetalle);

            chkRechazo = FindViewById<CheckBox>(Resource.Id.chkRechazo);
            txtRechazo = FindViewById<EditText>(Resource.Id.txtRechazo);

            txtCodbar = FindViewById<EditText>(Resource.Id.txtCodbar);

            lblBultos = FindViewById<TextView>(Resource.Id.lblBultos);
            txtBultos = FindViewById<EditText>(Resource.Id.txtBultos);

            lblUbiPedido = FindViewById<TextView>(Resource.Id.lblUbiPedido);
            txtUbiPedido = FindViewById<EditText>(Resource.Id.txtUbiPedido);
            #endregion

            btnScan.Click += BtnScan_Click;
            btnConfirma.Click += BtnConfirma_Click;
            btnCancela.Click += BtnCancela_Click;
            chkRechazo.CheckedChange += ChkRechazo_CheckedChange;
            // The parcel controls stay hidden until a scan loads the order.
            lblBultos.Visibility = ViewStates.Invisible;
            txtBultos.Visibility = ViewStates.Invisible;

            #region Get
            //Obtengo usuario que ingresó
            idUsrLog = Intent.GetStringExtra("idUsrLog");

            //Obtengo datos para armar el detalle del pedido
            tipcom = Intent.GetStringExtra("tipcom");
            tipfac = Intent.GetStringExtra("tipfac");
            // Convert.ToInt32 gives 0 for a missing extra and throws FormatException on text that
            // is not a number.
            nrosuc = Convert.ToInt32(Intent.GetStringExtra("nrosuc"));
            nrofac = Convert.ToInt32(Intent.GetStringExtra("nrofac"));
            #endregion

            // Runs before any handler can use ws, which is null until then.
            InicializaWS();
        }

        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            var dataScan = data.Data.ToString();

            // The code is split as four digits of branch and eight of order number: "000300001520"
            // gives nrosucScan 3 and nrofacScan 1520.
            int nrosucScan = Convert.ToInt32(dataScan.Substring(0, 4));
            int nrofacScan = Convert.ToInt32(dataScan.Substring(4, 8));

            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                if (requestCode == CodigoResultado)
                {
                    // Only the expected order is loaded; any other code shows an error and leaves
                    // the screen as it was.
                    if (nrosucScan == nrosuc && nrofacScan == nrofac)
                    {
                        detaScan = ws.BuscaDetalle(tipcom, tipfac, nrosucScan, nrofacScan).ToList();
                        pedScan = ws.BuscaPedido(tipcom, tipfac, nrosucScan, nrofacScan);
                        ArmaPantalla();
                    }
                    else
                    {
                        await Mensaje.Mostrar("Error!", "El código del pedido escaneado no es el correcto.", this);
                    }

                }
            }
        }

        //Funciones de interface usuario
        private async void BtnScan_Click(object sender, EventArgs e)
        {
            // Failures in the service calls or while drawing the grid land in the catch, which
            // re-enables the button and shows the exception message.
            try
            {
                // Builds the code from the expected keys with zero padding: nrosuc 3 and nrofac
                // 1520 give "000300001520".
                txtCodbar.Text = nrosuc.ToString("0000") + nrofac.ToString("00000000");
                // Disabled while the synchronous service calls run, to block a second tap; it is
                // re-enabled on the 12-character path and after an error.
                btnScan.Enabled = false;
                // The code has 12 characters only while nrosuc fits in four digits and nrofac in
                // eight; a longer code skips loading and hides the rejection controls.
                if (txtCodbar.Text.Length == 12)
                {
                    int nrosucScan = Convert.ToInt32(txtCodbar.Text.Substring(0, 4));
                    int nrofacScan = Convert.ToInt32(txtCodbar.Text.Substring(4, 8));

                    if (nrosucScan == nrosuc && nrofacScan == nrofac)
                    {
                        detaScan = ws.BuscaDetalle(tipcom, tipfac, nrosucScan, nrofacScan).ToList();
                        pedScan = ws.BuscaPedido(tipcom, tipfac, nrosucScan, nrofacScan);
                        // The rejection checkbox becomes available only once an order has been
                        // loaded.
                        chkRechazo.Visibility = ViewStates.Visible;
                        ArmaPantalla();
                    }
                    else
                    {
                        await Mensaje.Mostrar("Error!", "El código del pedido escaneado no es el correcto.", this);

                    }
                    btnScan.Enabled = true;
                }
                else
                {
                    chkRechazo.Visibility = ViewStates.Invisible;
                    txtRechazo.Visibility = ViewStates.Invisible;
                }
            }
            catch (Exception ex)
            {
                btnScan.Enabled = true;
                await Mensaje.Mostrar("Error!", "Se produjo un error al intentar escanear el código del pedido.\nError: " + ex.Message, this);
            }
        }


        /// <summary>
        /// Abandons the check and returns to SeleccionaControl. FinishAffinity closes this screen
        /// and those below it in the task, so the back button does not lead here.
        /// </summary>
        private void BtnCancela_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(SeleccionaControl));
            intent.PutExtra("idUsrLog", idUsrLog);
            StartActivity(intent);
            FinishAffinity();
        }

        /// <summary>
        /// Sends the outcome of the check, then opens the main menu. After either service call the
        /// menu opens even when the answer was not "OK", once the error message is closed; only a
        /// short rejection reason or an exception keeps this screen open.
        /// </summary>
        private async void BtnConfirma_Click(object sender, EventArgs e)
        {
            try
            {

                // A rejection needs a reason of at least five characters: "roto" is refused,
                // "falta" is accepted.
                if (chkRechazo.Checked && (txtRechazo.Text == "" || txtRechazo.Length() < 5))
                {
                    await Mensaje.Mostrar("Error!", "Si el pedido es rechazado debe indicar el motivo del mismo.", this);
                    return;
                }

                string rta = "";
                // This path reads pedScan, so it relies on a scan having loaded the order; without
                // one, the null access lands in the catch.
                if (chkRechazo.Checked)
                {
                    // Sends back the whole order record unchanged except the assigned user (its
                    // preparer), the prepared flag, the preparer, the controller and the
                    // observations, which carry the rejection reason.
                    rta = ws.ModificaPedido(pedScan.tipcom, pedScan.tipfac, pedScan.nrosuc, pedScan.nrofac, pedScan.nrocli, pedScan.moneda,
                                            pedScan.fecent, pedScan.fecvto, pedScan.fectrx, pedScan.hortrx, pedScan.coniva, pedScan.concepto,
                                            pedScan.estado, pedScan.importe, pedScan.iva21, pedScan.iva105, pedScan.nogravado, pedScan.descuento,
                                            pedScan.interes, pedScan.imppgo, pedScan.tipoPago, pedScan.cuit, pedScan.usrPreparo,
                                            false, "", // Indica que debe volver a preparación sin importar que ya haya sido preparado por otro
                                            pedScan.codEstado, txtRechazo.Text, pedScan.idUsuario);

                    if (rta != "OK")
                    {
                        await Mensaje.Mostrar("Error!", "Se produjo un error al devolver el pedido para preparar. Por favor, vuelva a intentarlo.\nError: " + rta, this);
                    }
                }
                else
                {
                    // Convert.ToInt32 throws on an empty or non-numeric parcel count, so the catch
                    // shows the error and the screen stays open. txtRechazo.Text is empty here
                    // because unchecking the box clears it.
                    rta = ws.ConfirmaControl(tipcom, tipfac, nrosuc, nrofac, idUsrLog, txtRechazo.Text, Convert.ToInt32(txtBultos.Text), txtUbiPedido.Text);
                    if (rta != "OK")
                    {
                        await Mensaje.Mostrar("Error!", "Se produjo un error al confirmar el control del pedido. Por favor, vuelva a intentarlo.\nError: " + rta, this);
                    }
                }

                Intent intent = new Intent(this, typeof(MenuPrincipal));
                intent.PutExtra("idUsrLog", idUsrLog);
                StartActivity(intent);
                FinishAffinity();
            }
            catch (Exception ex)
            {
                await Mensaje.Mostrar("Error!", "Se produjo un error al intentar confirmar el control del pedido.\nError: " + ex.Message, this);
            }
        }

        /// <summary>
        /// Clears the reason on both transitions, so text typed for a rejection never reaches a
        /// normal confirmation.
        /// </summary>
        private void ChkRechazo_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (chkRechazo.Checked)
            {
                txtRechazo.Text = "";
                txtRechazo.Visibility = ViewStates.Visible;
            }
            else
            {
                txtRechazo.Text = "";
                txtRechazo.Visibility = ViewStates.Invisible;
            }
        }

        private void TxtCodbar_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {

        }

        //Funciones de WS
        private void InicializaWS()
        {
            ws = new WSPedidos();
        }


        /// <summary>
        /// Rebuilds the detail grid and header labels from detaScan and pedScan; each call starts
        /// again from the two header views.
        /// </summary>
        private void ArmaPantalla()
        {
            glDetalle.Visibility = ViewStates.Visible;

            // Column specs: detail rows place the quantity in column 0 and the description in
            // column 1.
            GridLayout.Spec spLeft = GridLayout.InvokeSpec(0, 1, GridLayout.LeftAlighment);
            GridLayout.Spec spLeftDos = GridLayout.InvokeSpec(1, 1, GridLayout.LeftAlighment);
            GridLayout.Spec spCenter = GridLayout.InvokeSpec(2, 1, GridLayout.Center);
            GridLayout.Spec spRight = GridLayout.InvokeSpec(3, 1, GridLayout.Center);

            // Row 0 is left for the headers, so detail rows start at 1. A second scan builds the
            // grid again from the headers alone.
            glDetalle.RemoveAllViews();
            glDetalle.AddView(Head1);
            glDetalle.AddView(Head2);
            int row = 1;

            //Armar detalle del pedido
            if (detaScan != null)
            {
                glDetalle.Visibility = ViewStates.Visible;
                foreach (sicom_PedidosDetalle det in detaScan)
                {
                    // Only lines with a read quantity above 0 get a row, and row advances only for
                    // them, so skipped lines leave no gaps.
                    if (det.cantLeida > 0)
                    {
                        GridLayout.Spec spRow = GridLayout.InvokeSpec(row, 1, GridLayout.Center);

                        TextView txtCantidad = new TextView(this);
                        // Ordered quantity over read quantity: cantidad 10 and cantLeida 8 give
                        // "10/8".
                        txtCantidad.Text = det.cantidad + "/" + det.cantLeida;
                        txtCantidad.Gravity = GravityFlags.Left;
                        glDetalle.AddView(txtCantidad, new GridLayout.LayoutParams(spRow, spLeft));

                        //Se busca la descripcion del producto
                        sicom_Productos producto = ws.BuscaProducto(det.rubro, det.codmer);

                        // Each shown line makes its own synchronous product lookup; a product that
                        // is null or has an empty codmer falls back to the line's own codmer.
                        TextView txtDescriProd;
                        if (producto != null && producto.codmer != "")
                        {
                            //si el producto existe
                            string descripcion = "";
                            // Names longer than 30 characters are cut to their first 30.
                            if (producto.nombre.Length > 30)
                            {
                                descripcion = producto.nombre.Substring(0, 30);
                            }
                            else
                            {
                                descripcion = producto.nombre;
                            }

                            txtDescriProd = new TextView(this) { Text = producto.codmer + " - " + descripcion, Gravity = GravityFlags.Left };
                        }
                        else
                        {
                            txtDescriProd = new TextView(this) { Text = det.codmer + " (No se encontró el producto)", Gravity = GravityFlags.Left };
                        }
                        glDetalle.AddView(txtDescriProd, new GridLayout.LayoutParams(spRow, spLeftDos));

                        row++;
                    }
                }
            }

            //Armar datos del pedido
            if (pedScan != null)
            {
                // Same 4 plus 8 zero padding as the scan code, joined by a dash: nrosuc 3 and
                // nrofac 1520 show "0003-00001520".
                lblNroPedido.Text = "Nro de Pedido: " + pedScan.nrosuc.ToString("0000") + "-" + pedScan.nrofac.ToString("00000000");
                lblCliente.Text = "Cliente: " + pedScan.concepto;
                lblObservaciones.Text = "Observaciones: " + pedScan.observaciones;
                // The parcel controls appear only here, so txtBultos can be filled only after the
                // header is loaded.
                lblBultos.Visibility = ViewStates.Visible;
                txtBultos.Visibility = ViewStates.Visible;
            }

        }

        private void Ws_BuscaPedidosPreparadosCompleted(object sender, BuscaPedidosPreparadosCompletedEventArgs e)
        {
            string error = string.Empty;

            List<sicom_Pedidos> data = new List<sicom_Pedidos>();

            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else
            {
                if (e.Cancelled)
                {
                    error = "La verificacion del puesto fue cancelada. Intente nuevamente";
                }
                else
                {
                    error = string.Empty;
                    data = e.Result.ToList();
                }

                if (error.Equals(string.Empty))
                {
                    foreach (sicom_Pedidos pedido in data)
                    {

                        string composicion = pedido.nrosuc.ToString("0000") + "-" + pedido.nrofac.ToString("00000000") + " - " + pedido.concepto;
                        Button pedidoPreparado = new Button(this);
                        pedidoPreparado.SetBackgroundResource(Resource.Drawable.botones);
                        pedidoPreparado.SetTextColor(Android.Graphics.Color.White);
                        pedidoPreparado.Text = composicion;
                    }
                }
            }
        }
    }
}
