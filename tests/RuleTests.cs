/*
 * Exercises the app's refusals, side branches and error paths, one scenario per test. Each test
 * starts a screen through Sicom, optionally with a user id and order extras, and drives it with
 * text commands. It then checks the rendered text, either as dialog substrings or as single view
 * lines that Line picks out. xUnit builds a new RuleTests for each test, so every test gets its
 * own server process and device, and Dispose tears them down. Tests run one at a time because the
 * assembly disables parallelization.
 */
using System;
using Xunit;
using static ElnoZa.Tests.JobTests;
using static ElnoZa.Tests.Sicom;

namespace ElnoZa.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests : IDisposable
    {
        /// <summary>
        /// Name/value pairs that Start reads two at a time, pairing extras[i] with extras[i + 1],
        /// so the array must keep an even length.
        /// </summary>
        static readonly string[] Pedido102 = { "tipcom", "PE", "tipfac", "A", "nrosuc", "1", "nrofac", "102" };
        /// <summary>
        /// A new Sicom per test means a change one test makes, such as rejecting order 91 or
        /// killing the server, does not carry into the next test.
        /// </summary>
        readonly Sicom app = new Sicom();

        /// <summary>
        /// Sicom.Dispose kills the server only if it is still running, so a test that already
        /// called StopServer still disposes cleanly.
        /// </summary>
        public void Dispose() => app.Dispose();

        [Fact]
        public void SignInRefusesBlankFieldsAndWrongPairs()
        {
            // Start passes no intent for LogIn, so the launcher path runs and no idUsrLog extra is
            // set.
            app.Start<LogIn>();
            Assert.Contains("dialog \"Error!\": \"El campo del usuario no puede quedar en blanco.\"", app.Do("click btnLogIn"));
            // Do returns only the screen after its last command, so the OK and the typing are not
            // asserted on their own, only the refusal they lead to.
            Assert.Contains("\"El campo de la contraseña no puede quedar en blanco.\"", app.Do("press OK", "type txtUsuario juan", "click btnLogIn"));
            const string wrong = "dialog \"Error!\": \"Alguno de los datos ingresados no es correcto. Verifiquelos e intente nuevamente.\"";
            // The same refusal text covers a wrong password for the typed user and a user/password
            // pair that does not match.
            Assert.Contains(wrong, app.Do("press OK", "type txtPass 4321", "click btnLogIn"));
            Assert.Contains(wrong, app.Do("press OK", "type txtUsuario pedro", "type txtPass pedro", "click btnLogIn"));
            Assert.StartsWith("== LogIn", app.Do("press OK"));
            // The app reports it has closed only on the second back from LogIn.
            app.Do("back");
            Assert.Contains("the app has closed", app.Do("back"));
        }

        [Fact]
        public void ReadingRefusesAnotherProductAndTooManyUnits()
        {
            app.Start<PreparaPedido>("juan", Pedido101);
            // Line returns the first trimmed line that starts with the view name followed by a
            // space, or null if there is none, which makes Assert.Equal fail.
            Assert.Equal("btn_Confirma Button \"Confirmar\" disabled", Line(app.Do("click glDetalle:1,3"), "btn_Confirma"));
            // A code with nothing before the dash blanks rubro and code instead of raising a
            // dialog.
            Assert.Equal("lblRubroCodigo TextView \"Rubro: - Código: \"", Line(app.Do("type id_CodBar -A100"), "lblRubroCodigo"));
            var otro = app.Do("type id_CodBar 2-B300");
            Assert.Equal("lblMensaje TextView \"El producto leído no coincide con el seleccionado\"", Line(otro, "lblMensaje"));
            Assert.Equal("id_aleer EditText \"\" invisible", Line(otro, "id_aleer"));
            Assert.Equal("btn_Confirma Button \"Confirmar\" disabled", Line(otro, "btn_Confirma"));
            // Nine units is more than the row asks for, so the screen stays on
            // ProductoSeleccionado with a message instead of confirming.
            var demasiado = app.Do("type id_CodBar 1-A100", "type id_aleer 9", "click btn_Confirma");
            Assert.StartsWith("== ProductoSeleccionado", demasiado);
            Assert.Equal("lblMensaje TextView \"La cantidad ingresada es superior a la solicitada. Verifique los datos e intente nuevamente.\"", Line(demasiado, "lblMensaje"));
            // After cancelling, the row still reads 5/0 and lists both racks unchanged, which
            // shows that the refused nine units were not recorded.
            var pedido = app.Do("click btn_Cancela");
            Assert.Equal("glDetalle:1,0 TextView \"5/0\"", Line(pedido, "glDetalle:1,0"));
            Assert.Equal("glDetalle:1,2 TextView \"A 01 1 1 (50)\\nB 02 2 1 (20)\"", Line(pedido, "glDetalle:1,2"));
        }

        [Fact]
        public void ReadingByNameIsOnlyForProductsWithoutBarcode()
        {
            app.Start<PreparaPedido>("juan", Pedido101);
            // "000" is the by-name reading. Row 2 has no barcode, so it opens with its one rack,
            // showing 15 available.
            var sinCodigo = app.Do("click glDetalle:2,3", "type id_CodBar 000");
            Assert.Equal("lblRubroCodigo TextView \"Rubro: 2 - Código: B300\"", Line(sinCodigo, "lblRubroCodigo"));
            Assert.Equal("spnRack Spinner [\"B 02 2 1 - Disponible: 15\"] selected 0", Line(sinCodigo, "spnRack"));
            Assert.Equal("lblAdicionales TextView \"Otros Pedidos: -\"", Line(sinCodigo, "lblAdicionales"));
            // Row 1 has a barcode, so the same "000" entry is refused with a dialog.
            var conCodigo = app.Do("click btn_Cancela", "click glDetalle:1,3", "type id_CodBar 000");
            Assert.Contains("dialog \"Error!\": \"El producto seleccionado tiene codigo de barras. Debe escanear el mismo para continuar\"", conCodigo);
        }

        [Fact]
        public void AMovementThatLeavesTheSlotBelowZeroIsReported()
        {
            app.Start<PreparaPedido>("juan", Pedido102);
            var leido = app.Do("click glDetalle:1,3", "type id_CodBar 7790001000028");
            // The rack offers 3 units, which sets up the shortfall below.
            Assert.Equal("spnRack Spinner [\"A 01 1 2 - Disponible: 3\"] selected 0", Line(leido, "spnRack"));
            // Asking for 4 where 3 are available makes the slot update fail. Afterwards the row
            // reads 4/4 while the rack still shows 3.
            var error = app.Do("type id_aleer 4", "click btn_Confirma");
            Assert.Contains("dialog \"Error!\": \"Se produjo un error al actualizar la ubicacion del producto.\\nError: No hay stock suficiente de 1-A200 en A 01 1 2\"", error);
            var pedido = app.Do("press OK");
            Assert.Equal("glDetalle:1,0 TextView \"4/4\"", Line(pedido, "glDetalle:1,0"));
            Assert.Equal("glDetalle:1,2 TextView \"A 01 1 2 (3)\"", Line(pedido, "glDetalle:1,2"));
        }

        [Fact]
        public void LeavingAnOrderReturnsWhereItCameFrom()
        {
            app.Start<PreparaPedido>("juan", Pedido101);
            // btnCancela and btnItem both return to MenuPrincipal from PreparaPedido, while
            // ControlaPedido returns to SeleccionaControl.
            Assert.StartsWith("== MenuPrincipal", app.Do("click btnCancela"));
            app.Start<PreparaPedido>("juan", Pedido101);
            Assert.StartsWith("== MenuPrincipal", app.Do("click btnItem"));
            app.Start<ControlaPedido>("juan", Pedido91);
            Assert.StartsWith("== SeleccionaControl", app.Do("click btnCancela"));
            app.Start<EnviaControl>("juan", Pedido101);
            // EnviaControl asks before leaving. Cancelar keeps the screen, and Aceptar goes back
            // to PreparaPedido.
            Assert.Contains("dialog \"Salir\": \"Está seguro que desea salir sin enviar el pedido a control?\" buttons: Aceptar | Cancelar", app.Do("click btnCancela"));
            Assert.StartsWith("== EnviaControl", app.Do("press Cancelar"));
            Assert.StartsWith("== PreparaPedido", app.Do("click btnCancela", "press Aceptar"));
        }

        [Fact]
        public void SendingToAnUnknownUserIsRefused()
        {
            app.Start<EnviaControl>("juan", Pedido101);
            // The user is validated as it is typed, before anything is confirmed.
            Assert.Equal("lblValidacion TextView \"El usuario ingresado no está disponible\"", Line(app.Do("type txtUsuario nadie"), "lblValidacion"));
            var error = app.Do("click btnConfirma");
            Assert.Contains("dialog \"Error!\": \"El usuario ingresado para control no existe. Verifique los datos e intente nuevamente\"", error);
            Assert.StartsWith("== EnviaControl", app.Do("press OK"));
        }

        [Fact]
        public void ControlRefusesPackagesThatAreNoNumberAndShortReasons()
        {
            app.Start<ControlaPedido>("juan", Pedido91);
            // Only the prefix up to "Error: " is asserted, so the detail that follows for a
            // non-numeric package count is not pinned.
            var bultos = app.Do("click btnScan", "type txtBultos dos", "click btnConfirma");
            Assert.Contains("dialog \"Error!\": \"Se produjo un error al intentar confirmar el control del pedido.\\nError: ", bultos);
            // A three-letter reason is refused with the same message as a missing one.
            var motivo = app.Do("press OK", "click chkRechazo", "type txtRechazo mal", "click btnConfirma");
            Assert.Contains("dialog \"Error!\": \"Si el pedido es rechazado debe indicar el motivo del mismo.\"", motivo);
            Assert.StartsWith("== ControlaPedido", app.Do("press OK"));
            // Neither refused attempt went through, so order 91 is still listed for control.
            Assert.Contains("0001-00000091 - Kiosco Rio", app.Start<SeleccionaControl>("juan"));
        }

        [Fact]
        public void ARejectedOrderGoesBackToItsPreparer()
        {
            app.Start<ControlaPedido>("juan", Pedido91);
            // A rejection with a valid reason returns to the main menu. The order then leaves
            // juan's control list and appears in maria's preparation list, with the reason shown
            // as observations.
            Assert.StartsWith("== MenuPrincipal", app.Do("click btnScan", "click chkRechazo", "type txtRechazo falta una tuerca", "click btnConfirma"));
            Assert.Contains("No hay pedidos pendientes de controlar", app.Start<SeleccionaControl>("juan"));
            Assert.Contains("0001-00000091 - Kiosco Rio", app.Start<SeleccionaPedido>("maria"));
            Assert.Equal("lblObservaciones TextView \"Observaciones: falta una tuerca\"", Line(app.Start<PreparaPedido>("maria", Pedido91), "lblObservaciones"));
        }

        [Fact]
        public void WithTheServerDownAnOrderIsNeitherClosedNorListed()
        {
            app.Start<PreparaPedido>("juan", Pedido101);
            // StopServer kills the process and waits for it to exit, so every later server call
            // fails.
            app.StopServer();
            Assert.Contains("dialog \"Error!\": \"Se produjo un error al intentar cerrar el pedido.", app.Do("click btnConfirma"));
            Assert.StartsWith("== PreparaPedido", app.Do("press OK"));
            var control = app.Start<SeleccionaControl>("juan");
            Assert.StartsWith("lblMensaje TextView \"Se produjo un error al buscar los pedidos pendientes de controlar.", Line(control, "lblMensaje"));
            app.Start<PreparaPedido>("juan", Pedido101);
            // Two presses of OK clear what reopening the order shows with the server down, and
            // they leave Confirmar disabled.
            Assert.Equal("btnConfirma Button \"Confirmar\" disabled", Line(app.Do("press OK", "press OK"), "btnConfirma"));
        }

        [Fact]
        public void StockLookupOfAnUnknownCodeAndOfAnotherDeposit()
        {
            app.Start<ConsultaStock>("juan");
            // An unknown code yields blank fields and stock 0 rather than an error.
            var desconocido = app.Do("type txtCodbar 999");
            Assert.Equal("lblRubroCodigo TextView \"Rubro: - Código: \"", Line(desconocido, "lblRubroCodigo"));
            Assert.Equal("lblStock TextView \"Stock: 0\"", Line(desconocido, "lblStock"));
            Assert.Equal("lblStock TextView \"Stock total: 0\"", Line(app.Do("type txtCodbar 3-C400"), "lblStock"));
            var sinRubro = app.Do("type txtCodbar -C400");
            Assert.Equal("lblRubroCodigo TextView \"Rubro: - Código: \"", Line(sinRubro, "lblRubroCodigo"));
            Assert.Equal("lblDescriProd TextView \"Producto: \"", Line(sinRubro, "lblDescriProd"));
            // For ana the same code shows a stock of 8 in Z 09 1 1, while juan sees 0, so the
            // lookup depends on the user.
            app.Start<ConsultaStock>("ana");
            var otroDeposito = app.Do("type txtCodbar 3-C400");
            Assert.Equal("lblStock TextView \"Stock total: 8\"", Line(otroDeposito, "lblStock"));
            Assert.Equal("lblUbicacion TextView \"Ubicacion:\\nZ 09 1 1: 8\"", Line(otroDeposito, "lblUbicacion"));
        }
    }
}
