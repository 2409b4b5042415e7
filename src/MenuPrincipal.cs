/*
 * Main menu reached after login. It reads "idUsrLog" from its intent and hands it unchanged to
 * whichever of three screens the user picks: SeleccionaPedido, SeleccionaControl or ConsultaStock.
 * Each button starts its screen and then closes the task below it, so the chosen screen becomes
 * the only one left. As on the login screen, two Back presses exit the app.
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
    [Activity(Label = "MenuPrincipal", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait )]
    public class MenuPrincipal : Activity
    {
        Button btnPreparaPedidos, btnControlaPedidos, btnConsultaStock;
        ImageView ImgLogoEmpresa;
        /// <summary>
        /// This can be null if the menu is started without the extra. It is passed on as is.
        /// </summary>
        string idUsrLog;
        /// <summary>
        /// Same two-press exit rule as LogIn. Once set, the flag stays set.
        /// </summary>
        bool sale = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Window.RequestFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.MenuPrincipal);
            idUsrLog = Intent.GetStringExtra("idUsrLog");
            btnPreparaPedidos = FindViewById<Button>(Resource.Id.btnPreparaPedidos);
            btnControlaPedidos = FindViewById<Button>(Resource.Id.btnControlaPedidos);
            btnConsultaStock = FindViewById<Button>(Resource.Id.btnConsultaStock);
            ImgLogoEmpresa = FindViewById<ImageView>(Resource.Id.imgLogoEmpresa);
            // The logo is set as the view background, not through SetImageResource as on the login
            // screen.
            ImgLogoEmpresa.SetBackgroundResource(Resource.Drawable.logoEmpresa);
            btnPreparaPedidos.Click += BtnPreparaPedidos_Click;
            btnControlaPedidos.Click += BtnControlaPedidos_Click;
            btnConsultaStock.Click += BtnConsultaStock_Click;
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
                FinishAffinity();
            }
        }
        /// <summary>
        /// Each of the three handlers builds its intent with the user id, starts the target and
        /// then finishes. Getting back to this menu depends on the target screen starting it again.
        /// </summary>
        private void BtnControlaPedidos_Click(object sender, System.EventArgs e)
        {
            var intent = new Intent(this, typeof(SeleccionaControl));
            intent.PutExtra("idUsrLog", idUsrLog);
            this.StartActivity(intent);
            // FinishAffinity runs after StartActivity, so the new screen is already queued when
            // the task is cleared.
            this.FinishAffinity();
        }

        private void BtnPreparaPedidos_Click(object sender, System.EventArgs e)
        {
            var intent = new Intent(this, typeof(SeleccionaPedido));
            intent.PutExtra("idUsrLog", idUsrLog);
            this.StartActivity(intent);
            this.FinishAffinity();
        }

        private void BtnConsultaStock_Click(object sender, System.EventArgs e)
        {
            var intent = new Intent(this, typeof(ConsultaStock));
            intent.PutExtra("idUsrLog", idUsrLog);
            this.StartActivity(intent);
            this.FinishAffinity();
        }

    }
}
