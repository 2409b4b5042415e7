/*
 * Shows the login form, checks that both fields are filled in and asks the WSPedidos service to
 * validate the user name and password. On success it opens MenuPrincipal with the typed user name
 * as the "idUsrLog" extra, then closes the whole task so Back cannot return here. Pressing Back
 * twice leaves the app.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using ElnoZa.WSRalbedex;
using System;
using ElnoZa.Alertas;

namespace ElnoZa
{
    /// <summary>
    /// Launcher activity, so this is the first screen the app shows.
    /// </summary>
    [Activity(Label = "Sicom", MainLauncher = true, Icon = "@drawable/icon_Sicom", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LogIn : Activity
    {
        /// <summary>
        /// The first Back press sets this flag and shows a toast, and the second one exits. Nothing
        /// ever clears it, so every Back press after the first exits.
        /// </summary>
        bool sale = false;

        ImageView imgLogoSicom;
        EditText txtUsuario, txtPass;
        Button btnLogIn;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Window.RequestFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.LogIn);
            imgLogoSicom = FindViewById<ImageView>(Resource.Id.imgLogoSicom);
            imgLogoSicom.SetImageResource(Resource.Drawable.logoComercial);
            txtUsuario = FindViewById<EditText>(Resource.Id.txtUsuario);
            txtPass = FindViewById<EditText>(Resource.Id.txtPass);
            btnLogIn = FindViewById<Button>(Resource.Id.btnLogIn);
            btnLogIn.Click += BtnLogIn_Click;
        }
        public override void OnBackPressed()
        {
            if (!sale)
            {
                sale = true;
                Toast.MakeText(this, "Presione nuevamente para salir de la aplicación", ToastLength.Short).Show();
            }
            else
            {
                // FinishAffinity closes this activity and every activity below it in the task that
                // shares its affinity.
                FinishAffinity();
            }
        }

        /// <summary>
        /// The handler is async void so it can await Mensaje.Mostrar. The empty checks compare with
        /// "" only, so a field holding only spaces still goes to the service.
        /// </summary>
        private async void BtnLogIn_Click(object sender, EventArgs e)
        {
            if (txtUsuario.Text == "")
            {
                await Mensaje.Mostrar("Error!", "El campo del usuario no puede quedar en blanco.", this);
            }
            else if (txtPass.Text == "")
            {
                await Mensaje.Mostrar("Error!", "El campo de la contraseña no puede quedar en blanco.", this);
            }
            else
            {
                WSPedidos ws = new WSPedidos();
                // ValidaUsuario is a synchronous call, and the handler waits for its answer before
                // going on.
                bool valido = ws.ValidaUsuario(txtUsuario.Text, txtPass.Text);
                if (valido)
                {
                    var intent = new Intent(this, typeof(MenuPrincipal));
                    // Every later screen reads this user name as "idUsrLog" and passes it on.
                    intent.PutExtra("idUsrLog", txtUsuario.Text);
                    this.StartActivity(intent);
                    this.FinishAffinity();
                }
                else
                {
                    await Mensaje.Mostrar("Error!", "Alguno de los datos ingresados no es correcto. Verifiquelos e intente nuevamente.", this);
                }
            }
        }
    }
}
