/*
 * Wraps WPF shapes and images as drawable objects, routing construction and each property read or
 * write through GraphWPFBase.Invoke so that the underlying elements are touched on the UI thread.
 * BoundedObjectWPF adds fill colour, border colour and border width on top of ObjectWPF by working
 * on the element held in ob as a Shape. RectangleWPF builds a Rectangle through InitOb1, and its
 * constructors that take a border apply it afterwards through SetBorder. PictureWPF loads a bitmap
 * from a path and sizes its Image either from the bitmap's pixel size or from a given width and
 * height.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using GraphWPFBase;

namespace WPFObjects 
{
    public class BoundedObjectWPF : ObjectWPF
	{
		/// <summary>
		/// The "as" cast gives null when ob is not a Shape; every Apply and Get method below goes
		/// through it.
		/// </summary>
		internal Shape Element() => ob as Shape;
		
		internal void ApplyFill(Color value) => Element().Fill = WPFObjects.ColorBrush(value);
		
		/// <summary>
		/// The Color setter lands here, so a fill change is always applied on the UI thread rather
		/// than on the caller's thread.
		/// </summary>
		internal void SetFillOnUiThread(Color value) => GraphWPFBase.GraphWPFBase.Invoke(new Action<Color>(ApplyFill), value);
		
		internal void InitOb1(double x, double y, double w, double h, Color c, FrameworkElement o, bool SetWH = true)
		{
			InitOb(x,y,w,h,o,SetWH);
			// Runs after InitOb, because the fill setter needs ob to already hold the new shape.
			Color = c;
		}
		
		internal void ApplyStroke(Color value) => Element().Stroke = WPFObjects.ColorBrush(value);
		
		internal void SetStrokeOnUiThread(Color value) => GraphWPFBase.GraphWPFBase.Invoke(new Action<Color>(ApplyStroke), value);
		
		internal void ApplyStrokeWidth(double value)
		{
			Element().StrokeThickness = value;
			// A thickness without a stroke brush would draw nothing, so black is supplied only
			// when no brush exists; an existing border colour is kept.
			if (Element().Stroke == null)
				Element().Stroke = WPFObjects.ColorBrush(Colors.Black);
		}
		
		internal void SetStrokeWidthOnUiThread(double value) => GraphWPFBase.GraphWPFBase.Invoke(new Action<double>(ApplyStrokeWidth), value);
		
		public BoundedObjectWPF SetBorder(double w, Color c)
		{
			// Colour is set before width, so ApplyStrokeWidth finds a brush already present and
			// keeps it; returning this lets calls be chained.
			BorderColor = c;
			BorderWidth = w;
			return this;
		}
		
		internal Color GetFillColor()
		{
			return GraphWPFBase.GraphWPFBase.Invoke<Color>(() => (Element().Fill as SolidColorBrush).Color);
		}
		
		public override System.Windows.Media.Color Color 
		{
		    get 
		    {
		    	return GetFillColor();
		    }

		    set 
		    {
		    	SetFillOnUiThread(value);
		    }
		}
		
		internal Color GetStrokeColor()
		{
			return GraphWPFBase.GraphWPFBase.Invoke<Color>(() =>
			{
				SolidColorBrush scb = Element().Stroke as SolidColorBrush;
				// A shape with no solid stroke brush reports opaque black (alpha 255, RGB 0,0,0),
				// the same colour ApplyStrokeWidth assigns by default.
				return (scb == null) ? WPFObjects.ARGB(255,0,0,0) : scb.Color;
			});
		}
		
		public Color BorderColor 
		{
		    get 
		    {
		    	return GetStrokeColor();
		    }

		    set 
		    {
		    	SetStrokeOnUiThread(value);
		    }
		}
		
		internal double GetStrokeWidth()
		{
			return GraphWPFBase.GraphWPFBase.InvokeReal(() => Element().StrokeThickness);
		}
		
		public double BorderWidth
		{
		    get 
		    {
		    	return GetStrokeWidth();
		    }

		    set 
		    {
		    	SetStrokeWidthOnUiThread(value);
		    }
		}
	}
	
	public class RectangleWPF : BoundedObjectWPF
	{
		internal void InitOb2(double x, double y, double w, double h, Color c)
		{
			InitOb1(x,y,w,h,c,new System.Windows.Shapes.Rectangle());
		}
		
		public RectangleWPF(double x, double y, double w, double h, Color c)
		{
			GraphWPFBase.GraphWPFBase.Invoke(new Action<double, double, double, double, Color>(InitOb2),x,y,w,h,c);
		}
		
		/// <summary>
		/// Hides the base method to add a default width of 1 and to cast the result back, so
		/// chained calls keep the RectangleWPF type.
		/// </summary>
		public RectangleWPF SetBorder([Optional, DefaultParameterValue(1d)]double w, Color c) => base.SetBorder(w,c) as RectangleWPF;
		
		public RectangleWPF(double x, double y, double w, double h, Color c, double borderWidth, Color borderColor)
		{
			GraphWPFBase.GraphWPFBase.Invoke(new Action<double, double, double, double, Color>(InitOb2),x,y,w,h,c);
			// The border is applied after the shape exists, as separate UI-thread calls for colour
			// and then width.
			SetBorder(borderWidth, borderColor);
		}
		
		/// <summary>
		/// Only a width given: the border colour falls back to black.
		/// </summary>
		public RectangleWPF(double x, double y, double w, double h, Color c, double borderWidth) : 
		this(x,y,w,h,c, borderWidth, Colors.Black)
		{
		}
		
		public RectangleWPF(Point p, double w, double h, Color c)
		{
			GraphWPFBase.GraphWPFBase.Invoke(new Action<double, double, double, double, Color>(InitOb2),p.X,p.Y,w,h,c);
		}
		
		public RectangleWPF(Point p, double w, double h, Color c, double borderWidth, Color borderColor)
		{
			GraphWPFBase.GraphWPFBase.Invoke(new Action<double, double, double, double, Color>(InitOb2),p.X,p.Y,w,h,c);
			SetBorder(borderWidth, borderColor);
		}
		
		public RectangleWPF(Point p, double w, double h, Color c, double borderWidth) : 
		this(p,w,h,c, borderWidth, Colors.Black)
		{
		}
		
		internal override Geometry GetInternalGeometry()
		{
			return (ob as Shape).RenderedGeometry;
		}
	}
	
	//Контрол "Картинка". Поддерживает JPG, PNG и GIF(нет анимации)
	public class PictureWPF : ObjectWPF
	{
		//Чтение файла(нет проверки на существование файла)
		internal BitmapImage CreateBitmapImage(string fname) => new BitmapImage(new Uri(fname, UriKind.RelativeOrAbsolute));
		
		internal void InitImage(double x, double y, double w, double h, BitmapImage b)
		{
			Image i = new Image();
			i.Source = b;
			i.Width = w; 
			i.Height = h;
			InitOb(x,y,w,h,i);
		}
		
		internal void InitOb2(double x, double y, string fname)
		{
			var b = CreateBitmapImage(fname);
			// Uses the bitmap's pixel size, so a 96 by 48 pixel file gives a 96 by 48 object.
			InitImage(x,y,b.PixelWidth,b.PixelHeight,b);
		}
		
		//Создание. x, y - позиция(левый верхний угол), fname - путь к файлу 
		public PictureWPF(double x, double y, string fname)
		{
			GraphWPFBase.GraphWPFBase.Invoke(new Action<double, double, string>(InitOb2),x,y,fname);
		}
		
		//Создание. x, y - позиция(левый верхний угол), w, h - ширина, высота, fname - путь к файлу 
		internal void InitOb3(double x, double y, double w, double h, string fname)
		{
			var b = CreateBitmapImage(fname);
			InitImage(x,y,w,h,b);
		}
		
		public PictureWPF(double x, double y, double w, double h, string fname)
		{
			GraphWPFBase.GraphWPFBase.Invoke(new Action<double, double, double, double, string>(InitOb3),x,y,w,h,fname);
		}
		
		public PictureWPF(Point p, string fname)
		{
			GraphWPFBase.GraphWPFBase.Invoke(new Action<double, double, string>(InitOb2),p.X,p.Y,fname);
		}
		
		//Создание. p - позиция(левый верхний угол), w, h - ширина, высота, fname - путь к файлу 
		public PictureWPF(Point p, double w, double h, string fname)
		{
			GraphWPFBase.GraphWPFBase.Invoke(new Action<double, double, double, double, string>(InitOb3),p.X,p.Y,w,h,fname);
		}
	
		internal override Geometry GetInternalGeometry()
		{
			// The geometry is the full image rectangle from 0,0 to Width,Height in local
			// coordinates, so transparent pixels count as inside.
			Rect r = WPFObjects.Rect(0,0,Width,Height);
			return new RectangleGeometry(r);
		}
		
		internal void InitObHidden(double x, double y, string fname)
		{
			Image i = new Image();
			var b = CreateBitmapImage(fname);
			i.Source = b;
			i.Width = b.PixelWidth; 
			i.Height = b.PixelHeight;
			// Same sizing as InitOb2 but passes an extra true flag to InitOb, which the public
			// constructors never do.
			InitOb(x,y,b.PixelWidth,b.PixelHeight,i,true,true);
		}
		internal PictureWPF(bool Hidden, double x, double y, string fname)
		{
			GraphWPFBase.GraphWPFBase.Invoke(new Action<double, double, string>(InitObHidden),x,y,fname);
		}
	}
}
