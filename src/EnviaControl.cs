/*
 * Hands a prepared order to another user for control. OnCreate reads the order keys from the
 * Intent and loads the order record synchronously. Each change to the user box looks that user up
 * and sets valida. Confirming works only while valida is true: it sends the order back through
 * ModificaPedido with the typed user id, then opens the main menu. Cancelling asks first and
 * returns to PreparaPedido for the same order.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using ElnoZa.Alertas;
using ElnoZa.WSRalbedex;
using System;

namespace ElnoZa
{
    [Activity(Label = "EnviaControl", ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]
    public class EnviaControl : Activity
    {
        #region Declaracion de objetos.....
        LinearLayout layPrincipal;
        TextView lblTitulo, lblValidacion;
        EditText txtUsuario;
        Button btnConfirma, btnCancela;
        /// <summary>
        /// Reflects only the latest text in txtUsuario; set by TxtUsuario_TextChanged after each
        /// lookup and read by BtnConfirma_Click.
        /// </summary>
        bool valida = false;

        WSPedidos ws = new WSPedidos();
        /// <summary>
        /// Replaced in OnCreate by the order record from the service; BtnConfirma_Click copies its
        /// fields into ModificaPedido.
        /// </summary>
        sicom_Pedidos pedido = new sicom_Pedidos();

        string idUsrLog, tipcom, tipfac;
        int nrosuc, nrofac;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {


            #region Declaraciones....
            base.OnCreate(savedInstanceState);
            Window.RequestFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_envia_control);

            layPrincipal = FindViewById<LinearLayout>(Resource.Id.layPrincipal);
            lblTitulo = FindViewById<TextView>(Resource.Id.lblTitulo);
            lblValidacion = FindViewById<TextView>(Resource.Id.lblValidacion);
            txtUsuario = FindViewById<EditText>(Resource.Id.txtUsuario);
            btnConfirma = FindViewById<Button>(Resource.Id.btnConfirma);
            btnCancela = FindViewById<Button>(Resource.Id.btnCancela);
            #endregion

            #region Manejadores
            txtUsuario.TextChanged += TxtUsuario_TextChanged;
            btnConfirma.Click += BtnConfirma_Click;
            btnCancela.Click += BtnCancela_Click;
            #endregion

            idUsrLog = Intent.GetStringExtra("idUsrLog");
            tipcom = Intent.GetStringExtra("tipcom");
            tipfac = Intent.GetStringExtra("tipfac");
            nrosuc = Convert.ToInt32(Intent.GetStringExtra("nrosuc"));
            nrofac = Convert.ToInt32(Intent.GetStringExtra("nrofac"));


            // Blocking call, so OnCreate finishes only after the order record has been returned.
            pedido = ws.BuscaPedido(tipcom, tipfac, nrosuc, nrofac);
        }

        private async void BtnCancela_Click(object sender, EventArgs e)
        {
            // Only the answer "OK" leaves; any other answer keeps the screen open.
            var respuesta = await Mensaje.Confirmar("Salir", "Está seguro que desea salir sin enviar el pedido a control?", this);
            if (respuesta == "OK")
            {
                Intent intent = new Intent(this, typeof(PreparaPedido));
                intent.PutExtra("idUsrLog", idUsrLog);
                intent.PutExtra("tipcom", tipcom);
                intent.PutExtra("tipfac", tipfac);
                intent.PutExtra("nrosuc", nrosuc.ToString());
                intent.PutExtra("nrofac", nrofac.ToString());
                //Del detalle se envían todos no solo el que se escaneó
                intent.PutExtra("rubroLeido", "0");
                intent.PutExtra("codigoLeido", "");
                intent.PutExtra("cantLeido", "0");

                StartActivity(intent);
                // FinishAffinity closes this screen and those below it in the task, so the back
                // button does not lead here.
                FinishAffinity();
            }

        }

        private async void BtnConfirma_Click(object sender, EventArgs e)
        {

            try
            {
                // valida reflects the last lookup, so an id edited after a match must match again
                // before it can be sent. The order record from OnCreate is sent back with
                // txtUsuario.Text and true in the two positions after cuit; the other arguments
                // keep the loaded values.
                if (valida)
                {
                    // The screen moves to the main menu only when ModificaPedido answers "OK".
                    string rta = ws.ModificaPedido(pedido.tipcom, pedido.tipfac, pedido.nrosuc, pedido.nrofac, pedido.nrocli, pedido.moneda,
                                      pedido.fecent, pedido.fecvto, pedido.fectrx, pedido.hortrx, pedido.coniva, pedido.concepto,
                                      pedido.estado, pedido.importe, pedido.iva21, pedido.iva105, pedido.nogravado, pedido.descuento,
                                      pedido.interes, pedido.imppgo, pedido.tipoPago, pedido.cuit, txtUsuario.Text,
                                      true, pedido.usrPreparo, pedido.codEstado, pedido.observaciones, pedido.usrControlo);
                    // An error answer returns early and leaves the typed user in place.
                    if (rta != "OK")
                    {
                        await Mensaje.Mostrar("Error!", "Se produjo un error al enviar el pedido a control. Intente nuevamente.\nError: " + rta, this);
                        return;
                    }

                    Intent intent = new Intent(this, typeof(MenuPrincipal));
                    intent.PutExtra("idUsrLog", idUsrLog);
                    StartActivity(intent);
                    FinishAffinity();
                }
                else
                {
                    await Mensaje.Mostrar("Error!", "El usuario ingresado para control no existe. Verifique los datos e intente nuevamente", this);
                }
            }
            catch (Exception ex)
            {
                await Mensaje.Mostrar("Error!", "Se produjo un error al confirmar la selección del control. Intente nuevamente.\nError: " + ex.Message, this);
            }
        }

        /// <summary>
        /// Queries the service synchronously on every text change. A user counts as found only when
        /// the result and its Nombre are not null, so a partial id with no match sets valida to
        /// false.
        /// </summary>
        private void TxtUsuario_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            secUsuarios usuario = ws.BuscaUsuario(txtUsuario.Text);
            if (usuario != null && usuario.Nombre != null)
            {
                lblValidacion.Text = "Usuario encontrado: " + usuario.Nombre + " " + usuario.Apellido;
                lblValidacion.SetTextColor(Android.Graphics.Color.DarkGreen);
                valida = true;
            }
            else
            {
                lblValidacion.Text = "El usuario ingresado no está disponible";
                lblValidacion.SetTextColor(Android.Graphics.Color.DarkRed);
                valida = false;
            }
        }


    }
}
