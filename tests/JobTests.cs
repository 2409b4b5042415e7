/*
 * Drives the Sicom app one job at a time. Start<Screen> opens a screen for a user, optionally with
 * order extras, and Do runs text commands such as click, type, select, scan and back. Both return
 * a text dump of the resulting screen. Line picks the dump line of one view id, and the tests
 * expect null when no view has that id. Every expected name, quantity and order depends on the
 * data the app starts with, and each test begins from a new Sicom.
 */
using System;
using Xunit;
using static ElnoZa.Tests.Sicom;

namespace ElnoZa.Tests
{
    /// <summary>One test a job of shared/jobs.md, from the screen where it starts.</summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Name and value pairs of the order key tipcom, tipfac, nrosuc and nrofac, passed to Start
        /// for order 0001-00000101.
        /// </summary>
        internal static readonly string[] Pedido101 = { "tipcom", "PE", "tipfac", "A", "nrosuc", "1", "nrofac", "101" };
        /// <summary>
        /// The same key for order 0001-00000091, which the tests expect in juan's list of orders to
        /// control.
        /// </summary>
        internal static readonly string[] Pedido91 = { "tipcom", "PE", "tipfac", "A", "nrosuc", "1", "nrofac", "91" };
        /// <summary>
        /// xUnit builds a new JobTests for each test and calls Dispose after it, so no test shares
        /// this Sicom with another.
        /// </summary>
        readonly Sicom app = new Sicom();

        public void Dispose() => app.Dispose();

        [Fact]
        public void SignInOpensTheMenuWithTheUser()
        {
            Assert.StartsWith("== LogIn", app.Start<LogIn>());
            // The first back on LogIn only warns with a toast and leaves the screen in place.
            var warned = app.Do("back");
            Assert.StartsWith("== LogIn", warned);
            Assert.Contains("toast: Presione nuevamente para salir de la aplicación", warned);
            Assert.StartsWith("== MenuPrincipal", app.Do("type txtUsuario juan", "type txtPass 1234", "click btnLogIn"));
            Assert.Contains("0001-00000091 - Kiosco Rio", app.Do("click btnControlaPedidos"));
        }

        [Fact]
        public void MenuOpensEachScreenAndBackTwiceCloses()
        {
            app.Start<MenuPrincipal>("juan");
            var preparar = app.Do("click btnPreparaPedidos");
            Assert.StartsWith("== SeleccionaPedido", preparar);
            Assert.Contains("0001-00000101 - Ferreteria Sol", preparar);
            Assert.StartsWith("== MenuPrincipal", app.Do("back"));
            var controlar = app.Do("click btnControlaPedidos");
            Assert.StartsWith("== SeleccionaControl", controlar);
            Assert.Contains("0001-00000091 - Kiosco Rio", controlar);
            app.Do("back");
            Assert.StartsWith("== ConsultaStock", app.Do("click btnConsultaStock"));
            // Reopening the menu here means the two backs below start from MenuPrincipal and not
            // from ConsultaStock.
            app.Start<MenuPrincipal>("juan");
            Assert.Contains("toast: Presione nuevamente para salir de la aplicación", app.Do("back"));
            Assert.Contains("the app has closed", app.Do("back"));
        }

        /// <summary>
        /// Checks that the buttons of layPrincipal begin, in order, with the given texts and that
        /// no button follows the last. StartsWith lets a caller give only the order number, as in
        /// "0001-00000102".
        /// </summary>
        static void AssertOrder(string screen, params string[] pedidos)
        {
            for (int i = 0; i < pedidos.Length; i++)
            {
                Assert.StartsWith($"layPrincipal/{i} Button \"{pedidos[i]}", Line(screen, $"layPrincipal/{i}"));
            }
            Assert.Null(Line(screen, $"layPrincipal/{pedidos.Length}"));
        }

        [Fact]
        public void OrdersToPrepareAreSortedByTheChosenButton()
        {
            // The default order is nrosuc then nrofac: 1-101, 1-102, then 2-50, because sucursal 1
            // comes before 2.
            AssertOrder(app.Start<SeleccionaPedido>("juan"), "0001-00000101 - Ferreteria Sol", "0001-00000102 - Mercado Oeste", "0002-00000050 - Bazar Andes");
            AssertOrder(app.Do("click rbFecha"), "0001-00000102", "0002-00000050", "0001-00000101");
            // By client name the ordinal order is Bazar, Ferreteria, Mercado, so button 1 is now
            // order 0001-00000101.
            AssertOrder(app.Do("click rbCliente"), "0002-00000050", "0001-00000101", "0001-00000102");
            var pedido = app.Do("click layPrincipal/1");
            Assert.StartsWith("== PreparaPedido", pedido);
            Assert.Equal("lblNroPedido TextView \"Nro de Pedido: 0001-00000101\"", Line(pedido, "lblNroPedido"));
            // The test expects ana to have no pending order, so the message label shows.
            Assert.Equal("lblMensaje TextView \"No hay pedidos pendientes de preparar\"", Line(app.Start<SeleccionaPedido>("ana"), "lblMensaje"));
        }

        [Fact]
        public void PreparingAnOrderShowsItsLinesAndConfirmsIt()
        {
            var pedido = app.Start<PreparaPedido>("juan", Pedido101);
            Assert.Equal("lblCliente TextView \"Cliente: Ferreteria Sol\"", Line(pedido, "lblCliente"));
            Assert.Equal("lblObservaciones TextView \"Observaciones: Entregar por la mañana\"", Line(pedido, "lblObservaciones"));
            // Grid cells are named row,column; column 0 shows cantidad/cantLeida, so "5/0" means 5
            // asked for and none read yet.
            Assert.Equal("glDetalle:1,0 TextView \"5/0\"", Line(pedido, "glDetalle:1,0"));
            Assert.Equal("glDetalle:1,1 TextView \"A100 - Tornillo 10mm\"", Line(pedido, "glDetalle:1,1"));
            // Column 2 lists the product's locations in juan's deposit, largest first with their
            // quantity, one per line; the \n is the escaped line break of the dump.
            Assert.Equal("glDetalle:1,2 TextView \"A 01 1 1 (50)\\nB 02 2 1 (20)\"", Line(pedido, "glDetalle:1,2"));
            Assert.Equal("glDetalle:2,1 TextView \"B300 - Arandela plana\"", Line(pedido, "glDetalle:2,1"));
            // Back is disabled while an order is open and gives only a toast.
            Assert.Contains("toast: Este botón se encuentra deshabilitado", app.Do("back"));
            // Column 3 of a row opens the reading screen for that line, and btn_Cancela returns to
            // the order.
            var leer = app.Do("click glDetalle:2,3");
            Assert.Equal("lblDescriProd TextView \"Producto: B300 - Arandela plana\"", Line(leer, "lblDescriProd"));
            app.Do("click btn_Cancela");
            Assert.StartsWith("== EnviaControl", app.Do("click btnConfirma"));
            // Once confirmed, the order leaves juan's list of orders to prepare.
            Assert.DoesNotContain("Ferreteria Sol", app.Start<SeleccionaPedido>("juan"));
        }

        [Fact]
        public void ReadingAScannedProductWritesTheLineAndTheStock()
        {
            app.Start<PreparaPedido>("juan", Pedido101);
            // Barcode 7790001000011 resolves to rubro 1, product A100. "Otros Pedidos" lists
            // juan's other pending orders that contain A100, which leaves out the open 1-101 and
            // gives 1-102.
            var leido = app.Do("click glDetalle:1,3", "click btnScan", "scan 7790001000011");
            Assert.Equal("lblRubroCodigo TextView \"Rubro: 1 - Código: A100\"", Line(leido, "lblRubroCodigo"));
            Assert.Equal("id_aleer EditText \"\"", Line(leido, "id_aleer"));
            Assert.Equal("lblAdicionales TextView \"Otros Pedidos:  1-102\"", Line(leido, "lblAdicionales"));
            // The spinner holds the same locations largest first and starts on index 0.
            Assert.Equal("spnRack Spinner [\"A 01 1 1 - Disponible: 50\", \"B 02 2 1 - Disponible: 20\"] selected 0", Line(leido, "spnRack"));
            // Reading 3 units from index 1, B 02 2 1, moves its stock from 20 to 17 and the line's
            // read count from 0 to 3, giving "5/3".
            var pedido = app.Do("type id_aleer 3", "select spnRack 1", "click btn_Confirma");
            Assert.Equal("glDetalle:1,0 TextView \"5/3\"", Line(pedido, "glDetalle:1,0"));
            Assert.Equal("glDetalle:1,2 TextView \"A 01 1 1 (50)\\nB 02 2 1 (17)\"", Line(pedido, "glDetalle:1,2"));
            Assert.StartsWith("== MenuPrincipal", app.Do("click btnCancela"));
            // After btnCancela the test expects the reopened order to show "5/0" again, so the
            // read count does not stay.
            Assert.Equal("glDetalle:1,0 TextView \"5/0\"", Line(app.Start<PreparaPedido>("juan", Pedido101), "glDetalle:1,0"));
        }

        [Fact]
        public void SendingToControlAssignsTheOrder()
        {
            app.Start<EnviaControl>("juan", Pedido101);
            // Typing a user name looks the user up, and the label shows that user's full name.
            Assert.Equal("lblValidacion TextView \"Usuario encontrado: María Gómez\"", Line(app.Do("type txtUsuario maria"), "lblValidacion"));
            Assert.StartsWith("== MenuPrincipal", app.Do("click btnConfirma"));
            // After confirming, the order appears in maria's list of orders to control.
            Assert.Contains("0001-00000101 - Ferreteria Sol", app.Start<SeleccionaControl>("maria"));
        }

        [Fact]
        public void OrdersToControlAreTheUsersPreparedOnes()
        {
            var lista = app.Start<SeleccionaControl>("juan");
            // juan's list holds only order 91, and the missing layPrincipal/1 confirms there is no
            // second button.
            Assert.Equal("layPrincipal/0 Button \"0001-00000091 - Kiosco Rio\"", Line(lista, "layPrincipal/0"));
            Assert.Null(Line(lista, "layPrincipal/1"));
            Assert.StartsWith("== ControlaPedido", app.Do("click layPrincipal/0"));
            Assert.Equal("lblMensaje TextView \"No hay pedidos pendientes de controlar\"", Line(app.Start<SeleccionaControl>("maria"), "lblMensaje"));
        }

        [Fact]
        public void ControllingAnOrderConfirmsIt()
        {
            app.Start<ControlaPedido>("juan", Pedido91);
            // The detail checks below read the screen that this click returns. This grid's id is
            // gldetalle in lower case, unlike glDetalle on PreparaPedido.
            var pedido = app.Do("click btnScan");
            Assert.Equal("lblCliente TextView \"Cliente: Kiosco Rio\"", Line(pedido, "lblCliente"));
            Assert.Equal("gldetalle:1,0 TextView \"2/2\"", Line(pedido, "gldetalle:1,0"));
            Assert.Equal("gldetalle:2,1 TextView \"A200 - Tuerca 10mm\"", Line(pedido, "gldetalle:2,1"));
            // No row 3 means order 91 has exactly two lines.
            Assert.Null(Line(pedido, "gldetalle:3,1"));
            Assert.Equal("txtBultos EditText \"\"", Line(pedido, "txtBultos"));
            Assert.StartsWith("== MenuPrincipal", app.Do("type txtBultos 3", "type txtUbiPedido Z9", "click btnConfirma"));
            // After the control is confirmed, order 91 leaves juan's list, which is then empty.
            Assert.Contains("No hay pedidos pendientes de controlar", app.Start<SeleccionaControl>("juan"));
        }

        [Fact]
        public void StockLookupShowsTheUsersDeposit()
        {
            app.Start<ConsultaStock>("juan");
            // The field also takes rubro-codmer text. 1-A100 sums its two locations, 50 + 20 = 70.
            var stock = app.Do("type txtCodbar 1-A100");
            Assert.Equal("lblRubroCodigo TextView \"Rubro: 1 - Código: A100\"", Line(stock, "lblRubroCodigo"));
            Assert.Equal("lblDescriProd TextView \"Producto: Tornillo 10mm\"", Line(stock, "lblDescriProd"));
            Assert.Equal("lblStock TextView \"Stock total: 70\"", Line(stock, "lblStock"));
            Assert.Equal("lblUbicacion TextView \"Ubicacion:\\nA 01 1 1: 50\\nB 02 2 1: 20\"", Line(stock, "lblUbicacion"));
            // A numeric barcode is looked up as well, and here it finds Tuerca 10mm with 3 in
            // stock.
            var codbar = app.Do("type txtCodbar 7790001000028");
            Assert.Equal("lblDescriProd TextView \"Producto: Tuerca 10mm\"", Line(codbar, "lblDescriProd"));
            Assert.Equal("lblStock TextView \"Stock total: 3\"", Line(codbar, "lblStock"));
        }

        [Fact]
        public void ScanningABarcodeLooksItUp()
        {
            app.Start<ConsultaStock>("juan");
            // btnScan asks for the camera permission, which is granted, and opens the camera
            // before the scan command feeds it a barcode.
            var camara = app.Do("click btnScan");
            Assert.StartsWith("== ScanCodbar", camara);
            Assert.Contains("permission asked: android.permission.CAMERA granted", camara);
            Assert.Contains("camera: open", camara);
            // A scan returns to ConsultaStock with a one-second vibration and looks the code up as
            // if it had been typed.
            var stock = app.Do("scan 7790001000028");
            Assert.StartsWith("== ConsultaStock", stock);
            Assert.Contains("vibrate: 1s", stock);
            Assert.Equal("lblRubroCodigo TextView \"Rubro: 1 - Código: A200\"", Line(stock, "lblRubroCodigo"));
            Assert.Equal("lblStock TextView \"Stock total: 3\"", Line(stock, "lblStock"));
        }
    }
}
