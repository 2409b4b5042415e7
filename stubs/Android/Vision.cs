// Stand-in for the Android host: Google Play Services Vision's camera source and barcode
// detector. The device's `scan` command is the barcode that the open camera sees.
using Android.Content;
using Android.Host;
using Android.Util;
using Android.Views;

namespace Android.Gms.Vision
{
    public class Detector : Java.Lang.Object
    {
        internal IProcessor Processor;

        public void SetProcessor(IProcessor processor) => Processor = processor;

        public interface IProcessor
        {
            void ReceiveDetections(Detections detections);
            void Release();
        }

        public class Detections
        {
            internal Detections(SparseArray detectedItems)
            {
                DetectedItems = detectedItems;
            }

            public SparseArray DetectedItems { get; }
        }
    }

    public class CameraSource
    {
        internal readonly Detector Detector;

        CameraSource(Detector detector)
        {
            Detector = detector;
        }

        public class Builder
        {
            readonly Detector detector;

            public Builder(Context context, Detector detector)
            {
                this.detector = detector;
            }

            /// <summary>
            /// Play Services uses this call to set the preview size the camera asks for, but this
            /// stub ignores both arguments.
            /// </summary>
            public Builder SetRequestedPreviewSize(int width, int height) => this;

            public Builder SetAutoFocusEnabled(bool autoFocusEnabled) => this;

            public CameraSource Build() => new CameraSource(detector);
        }

        public CameraSource Start(ISurfaceHolder surfaceHolder)
        {
            Device.Current.Camera = this;
            return this;
        }

        public void Stop()
        {
            if (Device.Current.Camera == this)
            {
                Device.Current.Camera = null;
            }
        }

        /// <summary>Stops the camera and releases it with its detector, which gets no more frames.</summary>
        public void Release()
        {
            Stop();
            Detector.Processor = null;
        }
    }
}

namespace Android.Gms.Vision.Barcodes
{
    public enum BarcodeFormat
    {
        AllFormats = 0,
    }

    public class BarcodeDetector : Detector
    {
        public class Builder
        {
            public Builder(Context context)
            {
            }

            /// <summary>
            /// This stub ignores the format, while the Play Services builder limits detection to
            /// the formats given.
            /// </summary>
            public Builder SetBarcodeFormats(BarcodeFormat format) => this;

            public BarcodeDetector Build() => new BarcodeDetector();
        }
    }

    public class Barcode : Java.Lang.Object
    {
        public string RawValue { get; internal set; }
    }
}
