/*
 * Shows a camera preview, passes its frames to a barcode detector, and hands the first decoded
 * value back to the calling activity as the result Intent's data before finishing. OnCreate builds
 * the detector and the camera source and registers this activity for surface and detection
 * callbacks. The camera starts in SurfaceCreated when permission is already held, otherwise in
 * OnRequestPermissionsResult after it is granted. ReceiveDetections posts the result to the UI
 * thread once.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using System;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using Xamarin.Essentials;

namespace ElnoZa.Scanner
{
    [Activity(Label = "ScanCodbar", Theme = "@style/Theme.AppCompat.Light.NoActionBar")]
    public class ScanCodbar : AndroidX.AppCompat.App.AppCompatActivity, ISurfaceHolderCallback, Detector.IProcessor
    {
        SurfaceView cameraPreview;
        TextView txtResult;
        BarcodeDetector barcodeDetector;
        CameraSource cameraSource;
        /// <summary>
        /// Sent with the permission request and matched in OnRequestPermissionsResult.
        /// </summary>
        const int RequestCameraPermissionID = 1001;
        /// <summary>
        /// Set on the first detection so that later frames don't post a second result.
        /// </summary>
        bool leido = false;

        /// <summary>
        /// Only this activity's request code is handled. When the grant is refused or the result
        /// arrays are empty, nothing starts and the preview stays blank. An
        /// InvalidOperationException from Start is swallowed.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            switch (requestCode)
            {
                case RequestCameraPermissionID:
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                    {
                        if (ContextCompat.CheckSelfPermission(ApplicationContext, Android.Manifest.Permission.Camera) != Permission.Granted)
                        {
                            ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Camera }, RequestCameraPermissionID);
                            return;
                        }
                        try
                        {
                            cameraSource.Start(cameraPreview.Holder);
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    }
                    break;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ScanCodbar);

            cameraPreview = FindViewById<SurfaceView>(Resource.Id.cameraPreview);
            txtResult = FindViewById<TextView>(Resource.Id.txtResult);

            // AllFormats accepts every barcode type the detector supports, not only QR codes.
            barcodeDetector = new BarcodeDetector.Builder(this)
                .SetBarcodeFormats(BarcodeFormat.AllFormats)
                .Build();

            // The 640x480 size is a request to the camera source, and autofocus helps it read
            // codes held close.
            cameraSource = new CameraSource.Builder(this, barcodeDetector)
                .SetRequestedPreviewSize(640, 480)
                .SetAutoFocusEnabled(true)
                .Build();

            // The camera can only start once the surface exists, so starting it is left to
            // SurfaceCreated.
            cameraPreview.Holder.AddCallback(this);
            barcodeDetector.SetProcessor(this);
        }

        /// <summary>
        /// Releases the camera source and, with it, the barcode detector.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            cameraSource.Release();
        }

        #region Surface
        public void SurfaceChanged(ISurfaceHolder holder, [GeneratedEnum] Android.Graphics.Format format, int width, int height)
        {
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            if (ContextCompat.CheckSelfPermission(ApplicationContext, Android.Manifest.Permission.Camera) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Camera }, RequestCameraPermissionID);
                return;
            }
            try
            {
                cameraSource.Start(cameraPreview.Holder);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Stops the camera while the surface is gone; SurfaceCreated starts it again when the
        /// surface returns.
        /// </summary>
        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            cameraSource.Stop();
        }
        #endregion
        #region Service
        public void ReceiveDetections(Detector.Detections detections)
        {
            SparseArray qrcodes = detections.DetectedItems;
            // Empty frames are ignored; only the first item of the first frame with a code is
            // used, so a code that stays in view is returned once.
            if (qrcodes.Size() != 0 && !leido)
            {
                leido = true;
                // Post runs the block on the view's UI thread, where the text view may be updated
                // and Finish called.
                txtResult.Post(() =>
                {
                    Vibration.Vibrate(TimeSpan.FromSeconds(1));

                    txtResult.Text = ((Barcode)qrcodes.ValueAt(0)).RawValue;

                    Intent data = new Intent();
                    // The raw value is parsed as a URI just as it reads, and the caller gets it
                    // back through the result Intent's data.
                    data.SetData(Android.Net.Uri.Parse(txtResult.Text));
                    SetResult(Result.Ok, data);
                    Finish();
                });
            }
        }
        #endregion
        #region Async
        /// <summary>
        /// Required by Detector.IProcessor; nothing is held here that needs releasing.
        /// </summary>
        public void Release()
        {
        }
        #endregion
    }
}
