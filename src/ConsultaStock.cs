/*
 * Looks up a product typed or scanned into txtCodbar and shows its rubro and code, name, total
 * stock and locations. Each text change starts an asynchronous product search on the WSPedidos
 * client: by rubro and codmer when the text holds a dash, or by barcode otherwise. When a search
 * completes with a product, its handler stores rubro and codmer in the shared fields, fills the
 * labels and starts the stock query. The stock handler then fills the stock and location labels.
 * The completion handlers are attached in InicializaWS, and each one writes its error text, or an
 * empty string, to lblMensaje.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Java.IO;
using Android.Runtime;
using Android.Views;
using Android.Provider;
using Android.Graphics;
using Android.Hardware;
using ElnoZa.Alertas;
using ElnoZa.WSRalbedex;
using ElnoZa.Scanner;
using System;

namespace ElnoZa
{
    /// <summary>
    /// Keeps the product last found in producto and its key in rubro and codmer; the key is reset
    /// to 0 and empty whenever a search finds nothing.
    /// </summary>
    [Activity(Label = "ConsultaStock", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ConsultaStock : Activity
    {
        //Declaro variables Globales....
        private int CodigoResultado = 0;

        private sicom_Productos producto = null;
        private sicom_Pedidos pedido = null;
        private sicom_PedidosDetalle detalle = null;

        /// <summary>
        /// Key of the current product. The text handler sets it from typed text, and the search
        /// handlers overwrite it with the found product's values before starting the stock query.
        /// </summary>
        private int rubro = 0;
        private string codmer = "";
        private string idUsrLog;

        //Declaracion de variables de pantalla
        TextView lblRubroCodigo, lblDescriProd, lblMensaje, lblStock, lblUbicacion;
        EditText txtCodbar;
        Button btnScan;
        private string descriProd;

        //Declaracion del WS
        WSPedidos ws = new WSPedidos();

        /// <summary>
        /// Binds the views, attaches the click and text handlers, reads the caller's extras and
        /// resets the labels, then subscribes to the service completion events.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Window.RequestFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_stock);

            lblRubroCodigo = FindViewById<TextView>(Resource.Id.lblRubroCodigo);
            lblDescriProd = FindViewById<TextView>(Resource.Id.lblDescriProd);
            lblMensaje = FindViewById<TextView>(Resource.Id.lblMensaje);

            txtCodbar = FindViewById<EditText>(Resource.Id.txtCodbar);

            btnScan = FindViewById<Button>(Resource.Id.btnScan);

            lblStock = FindViewById<TextView>(Resource.Id.lblStock);
            lblUbicacion = FindViewById<TextView>(Resource.Id.lblUbicacion);

            btnScan.Click += BtnScan_Click;
            txtCodbar.TextChanged += TxtCodbar_TextChanged;

            // idUsrLog is passed to every stock query started from this screen.
            idUsrLog = Intent.GetStringExtra("idUsrLog");
            descriProd = Intent.GetStringExtra("Producto");

            lblStock.Text = "Stock: 0";
            lblDescriProd.Text = "Producto: ";

            // Subscribes the three completion handlers that carry every search result back to the
            // screen.
            InicializaWS();
        }

        /// <summary>
        /// Overriding without calling base keeps the back button from closing this screen.
        /// </summary>
        public override void OnBackPressed()
        {
            // do nothing on back pressed
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Read with null-conditional access, so a returned Intent without data gives null
            // instead of throwing.
            var dataScan = data?.Data?.ToString();

            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                if (requestCode == CodigoResultado)
                {
                    // Setting the text fires TxtCodbar_TextChanged, which starts the product
                    // search for the scanned code.
                    txtCodbar.Text = dataScan;
                }
                else
                {
                    // Clearing the text also fires TxtCodbar_TextChanged; with no dash it resets
                    // rubro and codmer and sends the empty text as a barcode search.
                    txtCodbar.Text = "";
                }
            }
        }

        //Funciones de interface usuario
        private void TxtCodbar_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // A dash marks the rubro-codmer form, e.g. "12-ABC" gives rubro 12 and codmer "ABC".
            // Text before the dash that is no integer makes rubro 0, so no product is found.
            if (txtCodbar.Text.Contains("-"))
            {
                //Se busca por rubro y codmer
                int.TryParse(txtCodbar.Text.Substring(0, txtCodbar.Text.IndexOf("-")), out rubro);
                // Everything after the first dash is the codmer, later dashes included: "12-AB-3"
                // gives rubro 12 and codmer "AB-3".
                codmer = txtCodbar.Text.Substring(txtCodbar.Text.IndexOf("-") + 1);

                // Only starts the search; Ws_BuscaProductoCompleted receives the result. Each text
                // change that still holds a dash starts another search.
                ws.BuscaProductoAsync(rubro, codmer);
            }
            else
            {

                // Cleared before the barcode search so a key parsed from an earlier rubro-codmer
                // entry is not kept.
                rubro = 0;
                codmer = "";

                //Se busca por código de barras
                if (txtCodbar.Text != "0" && txtCodbar.Text != "00")
                {
                    // The texts "0" and "00" send no search; any other dash-free text, the empty
                    // one included, goes to the service and its answer to
                    // Ws_BuscaProductoCodbarCompleted.
                    ws.BuscaProductoCodbarAsync(txtCodbar.Text);

                }
            }
        }
        private void BtnScan_Click(object sender, EventArgs e)
        {
            var scanner = new Intent(this, typeof(ScanCodbar));
            // Starts the scanner with CodigoResultado as request code, which OnActivityResult
            // checks before copying the scan into txtCodbar.
            StartActivityForResult(scanner, CodigoResultado);
        }


        //Funciones de WS
        private void InicializaWS()
        {
            ws.ConsultaStockCompleted += Ws_ConsultaStockCompleted;
            ws.BuscaProductoCompleted += Ws_BuscaProductoCompleted;
            ws.BuscaProductoCodbarCompleted += Ws_BuscaProductoCodbarCompleted;
        }

        /// <summary>
        /// Shows stock and locations for the product found last. On error or cancellation the
        /// labels keep their values and only lblMensaje shows the reason; a null result shows an
        /// empty stock and no location.
        /// </summary>
        private void Ws_ConsultaStockCompleted(object sender, ConsultaStockCompletedEventArgs e)
        {
            string error = string.Empty;
            AppConsultaStock consulta = new AppConsultaStock(); // Creo un objeto vacio del tipo de dato que se espera recibir en "e.Result"

            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else
            {
                if (e.Cancelled)
                {
                    error = "La busqueda del producto ha sido cancelada. Intente nuevamente.";
                }
                else
                {
                    error = string.Empty;
                    // consulta starts as an empty object, but here it is replaced by the service
                    // result, which may be null.
                    consulta = e.Result;
                }

                if (error.Equals(string.Empty))
                {
                    if (consulta != null)
                    {
                        lblStock.Text = "Stock total: " + consulta.Stock.ToString();
                        lblUbicacion.Text = "Ubicacion:\n" + consulta.ubicaciones;
                    }
                    else
                    {
                        lblStock.Text = "Stock: ";
                        lblUbicacion.Text = "";
                    }
                }
            }
            // Runs on every outcome, so a successful query clears an earlier message.
            lblMensaje.Text = error;
        }

        /// <summary>
        /// Handles the barcode search result. A product counts as found only when it is not null
        /// and its rubro is above 0; for example, a result with rubro 0 clears every label and sets
        /// the stock to 0.
        /// </summary>
        private void Ws_BuscaProductoCodbarCompleted(object sender, BuscaProductoCodbarCompletedEventArgs e)
        {
            //Se busca producto por código de barras
            string error = string.Empty;

            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else
            {
                if (e.Cancelled)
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
                        //Si el producto existe
                        rubro = producto.rubro;
                        // The stored key is the one the stock query below is started with, so the
                        // stock shown belongs to this product.
                        codmer = producto.codmer;
                        //Cargo pantalla
                        lblRubroCodigo.Text = "Rubro: " + producto.rubro.ToString() + " - Código: " + producto.codmer;
                        lblDescriProd.Text = "Producto: " + producto.nombre;
                        //Consulto si tiene stock y ubicacion
                        ws.ConsultaStockAsync(idUsrLog, rubro, codmer);
                    }
                    else
                    {
                        //Si el producto no existe
                        rubro = 0;
                        codmer = "";
                        lblRubroCodigo.Text = "Rubro: - Código: ";
                        lblDescriProd.Text = "Producto: ";
                        // Stock and location are reset here because no stock query follows a
                        // failed search.
                        lblStock.Text = "Stock: 0";
                        lblUbicacion.Text = "";
                    }
                }
            }
            lblMensaje.Text = error;
        }

        /// <summary>
        /// Same handling as the barcode handler, for searches by rubro and codmer; the found
        /// product's rubro and codmer replace the ones parsed from the typed text.
        /// </summary>
        private void Ws_BuscaProductoCompleted(object sender, BuscaProductoCompletedEventArgs e)
        {
            //Se busca el producto
            string error = string.Empty;

            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else
            {
                if (e.Cancelled)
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
                        //Si el producto existe

                        rubro = producto.rubro;
                        codmer = producto.codmer;

                        lblRubroCodigo.Text = "Rubro: " + rubro.ToString() + " - Código: " + codmer;
                        lblDescriProd.Text = "Producto: " + producto.nombre;

                        //Consulto si tiene stock y ubicacion
                        ws.ConsultaStockAsync(idUsrLog, rubro, codmer);
                    }
                    else
                    {
                        //Si el producto no existe
                        rubro = 0;
                        codmer = "";
                        lblRubroCodigo.Text = "Rubro: - Código: ";
                        lblDescriProd.Text = "Producto: ";
                        lblStock.Text = "Stock: 0";
                        lblUbicacion.Text = "";
                    }
                }
            }
            lblMensaje.Text = error;
        }
    }
}
