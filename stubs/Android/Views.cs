// Stand-in for the Android host: the views, widgets and small types of Android.Views,
// Android.Widget, Android.Text, Android.Graphics and Android.Util that the app's screens use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Text;
using Android.Views;

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint argb;

        Color(uint argb)
        {
            this.argb = argb;
        }

        public static Color White => new Color(0xFFFFFFFF);
        public static Color DarkRed => new Color(0xFF8B0000);
        public static Color DarkGreen => new Color(0xFF006400);
    }

    public enum Format
    {
        Unknown = 0,
    }
}

namespace Android.Util
{
    public class SparseArray
    {
        readonly List<Java.Lang.Object> values = new List<Java.Lang.Object>();

        internal SparseArray(params Java.Lang.Object[] items)
        {
            values.AddRange(items);
        }

        public int Size() => values.Count;

        public Java.Lang.Object ValueAt(int index) => values[index];
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        Left = 3,
        Center = 17,
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    public class Window
    {
        /// <summary>
        /// Always true, with no effect. Android reports whether the feature is supported and throws
        /// if this is called after content has been added.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    public class View : Java.Lang.Object
    {
        internal int Id;
        internal ViewGroup Parent;
        internal ViewGroup.LayoutParams Params;

        public View(Context context)
        {
        }

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public event EventHandler Click;

        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        /// <summary>Queues the action on the UI thread, from any thread.</summary>
        public bool Post(Action action)
        {
            Device.Current.Post(action);
            // Always true. Android returns false when the action cannot be queued.
            return true;
        }

        /// <summary>
        /// Nothing is drawn: the call only checks that the id names an image file, and it throws if
        /// not.
        /// </summary>
        public void SetBackgroundResource(int resid) => Device.Current.CheckImage(resid);

        internal virtual View Find(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams
        {
        }

        public void AddView(View child) => AddView(child, null);

        public void AddView(View child, LayoutParams @params)
        {
            child.Parent = this;
            child.Params = @params;
            Children.Add(child);
        }

        public void RemoveAllViews()
        {
            Children.ForEach(child => child.Parent = null);
            Children.Clear();
        }

        internal override View Find(int id) => base.Find(id) ?? Children.Select(child => child.Find(id)).FirstOrDefault(found => found != null);
    }

    public interface ISurfaceHolder
    {
        void AddCallback(ISurfaceHolderCallback callback);
    }

    public interface ISurfaceHolderCallback
    {
        void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context)
        {
        }

        public ISurfaceHolder Holder { get; } = new SurfaceHolder();
    }

    /// <summary>The holder of a SurfaceView: the device tells its callbacks when the surface comes and goes.</summary>
    class SurfaceHolder : ISurfaceHolder
    {
        internal readonly List<ISurfaceHolderCallback> Callbacks = new List<ISurfaceHolderCallback>();

        public void AddCallback(ISurfaceHolderCallback callback) => Callbacks.Add(callback);
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
    }

    public class Toast
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Device.Current.Note("toast: " + text);
    }

    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context)
        {
        }

        /// <summary>Setting the text, even to the same value, tells the TextChanged listeners, as setText does.</summary>
        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public GravityFlags Gravity { get; set; }

        /// <summary>
        /// The colour is dropped, so nothing on the screen reflects it.
        /// </summary>
        public void SetTextColor(Color color)
        {
        }

        public int Length() => text.Length;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
                }
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }
    }

    public class GridLayout : ViewGroup
    {
        public GridLayout(Context context) : base(context)
        {
        }

        public static readonly Alignment LeftAlighment = new Alignment();
        public static readonly Alignment Center = new Alignment();

        public class Alignment
        {
        }

        public class Spec
        {
            internal readonly int Start;

            internal Spec(int start)
            {
                Start = start;
            }
        }

        /// <summary>
        /// Only the start is kept. Size and alignment are ignored, so a cell spanning several rows
        /// or columns is named and placed by its first one only.
        /// </summary>
        public static Spec InvokeSpec(int start, int size, Alignment alignment) => new Spec(start);

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            internal readonly int Row, Column;

            public LayoutParams(Spec rowSpec, Spec columnSpec)
            {
                Row = rowSpec.Start;
                Column = columnSpec.Start;
            }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>
        /// No image is shown. The id is only checked against the drawable and mipmap files.
        /// </summary>
        public void SetImageResource(int resId) => Device.Current.CheckImage(resId);
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context)
        {
        }
    }

    public class Spinner : AdapterView
    {
        ArrayAdapter adapter;
        internal int Selected = -1;

        public Spinner(Context context) : base(context)
        {
        }

        /// <summary>A new adapter selects its first item, as Android does.</summary>
        public ArrayAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                Selected = value != null && value.Items.Count > 0 ? 0 : -1;
            }
        }

        public object SelectedItem => Selected >= 0 ? adapter.Items[Selected] : null;
    }

    public class ArrayAdapter
    {
        internal readonly IList Items;

        /// <summary>
        /// The resource id is ignored, so no row layout is inflated.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            Items = objects;
        }
    }
}
