using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GraphWPF;

namespace WPFObjects
{
    /// <summary>
    /// One WPF element on the game's canvas. The element sits in a Grid together with the children
    /// added by AddChild and a text on top; the Grid is what is placed, moved and shown. Every
    /// member goes through GraphWPFBase.Invoke, so timers can use it from other threads.
    /// </summary>
    public class ObjectWPF
	{
		internal FrameworkElement ob;
		internal Grid gr;
		internal TextBlock tb;
		
		// The highest ZIndex given by ToFront so far.
		internal static int topZ;
		
		internal void InitOb(double x, double y, double w, double h, FrameworkElement element, bool SetWH = true, bool hidden = false)
		{
			ob = element;
			gr = new Grid();
			tb = new TextBlock();
			tb.TextWrapping = TextWrapping.Wrap;
			if (SetWH)
			{
				ob.Width = gr.Width = w;
				ob.Height = gr.Height = h;
			}
			gr.Children.Add(ob);
			gr.Children.Add(tb);
			if (hidden) gr.Visibility = Visibility.Hidden;
			Canvas.SetLeft(gr, x);
			Canvas.SetTop(gr, y);
			WPFObjects.MainCanvas.Children.Add(gr);
		}
		
		internal static void Align(FrameworkElement e, Alignment a)
		{
			e.HorizontalAlignment = a == Alignment.LeftTop ? HorizontalAlignment.Left : HorizontalAlignment.Center;
			e.VerticalAlignment = a == Alignment.LeftTop ? VerticalAlignment.Top : VerticalAlignment.Center;
		}
		
		// The colour behind the object; BoundedObjectWPF gives its shape's fill instead.
		public virtual Color Color
		{
			get { return GraphWPFBase.GraphWPFBase.Invoke(() => gr.Background is SolidColorBrush b ? b.Color : Colors.Transparent); }
			set { WPFObjects.Redraw(() => gr.Background = WPFObjects.ColorBrush(value)); }
		}
		
		internal virtual Geometry GetInternalGeometry()
		{
			return new RectangleGeometry(WPFObjects.Rect(0,0,Width,Height));
		}
		
		public double Width => GraphWPFBase.GraphWPFBase.InvokeReal(() => ob.Width);
		
		public double Height => GraphWPFBase.GraphWPFBase.InvokeReal(() => ob.Height);
		
		// While AnimMoveTo runs, GetLeft and GetTop give the animated value.
		public Point LeftTop => GraphWPFBase.GraphWPFBase.Invoke(() => new Point(Canvas.GetLeft(gr), Canvas.GetTop(gr)));
		
		public Point Center
		{
			get
			{
				Point p = LeftTop;
				return new Point(p.X + Width / 2, p.Y + Height / 2);
			}
			set { MoveTo(value.X - Width / 2, value.Y - Height / 2); }
		}
		
		public void MoveTo(double x, double y) => WPFObjects.Redraw(() =>
		{
			// An animation holds its end value, so it is removed before the new place is set.
			gr.BeginAnimation(Canvas.LeftProperty, null);
			gr.BeginAnimation(Canvas.TopProperty, null);
			Canvas.SetLeft(gr, x);
			Canvas.SetTop(gr, y);
		});
		
		public void AnimMoveTo(double x, double y, double seconds)
		{
			if (seconds == 0)
			{
				MoveTo(x, y);
				return;
			}
			WPFObjects.Redraw(() =>
			{
				Duration d = new Duration(TimeSpan.FromSeconds(seconds));
				gr.BeginAnimation(Canvas.LeftProperty, new DoubleAnimation(x, d));
				gr.BeginAnimation(Canvas.TopProperty, new DoubleAnimation(y, d));
			});
		}
		
		public bool Visible
		{
			get { return GraphWPFBase.GraphWPFBase.Invoke(() => gr.Visibility == Visibility.Visible); }
			set { WPFObjects.Redraw(() => gr.Visibility = value ? Visibility.Visible : Visibility.Hidden); }
		}
		
		// Transition calls this on every frame, so an object already on top keeps its ZIndex.
		public void ToFront() => WPFObjects.Redraw(() =>
		{
			if (topZ == 0 || Panel.GetZIndex(gr) < topZ) Panel.SetZIndex(gr, ++topZ);
		});
		
		public void Destroy() => WPFObjects.Redraw(() => (gr.Parent as Panel)?.Children.Remove(gr));
		
		public string Text
		{
			get { return GraphWPFBase.GraphWPFBase.Invoke(() => tb.Text); }
			set { WPFObjects.Redraw(() => tb.Text = value); }
		}
		
		public double FontSize
		{
			set { WPFObjects.Redraw(() => tb.FontSize = value); }
		}
		
		public string FontName
		{
			set { WPFObjects.Redraw(() => tb.FontFamily = new FontFamily(value)); }
		}
		
		public Color FontColor
		{
			set { WPFObjects.Redraw(() => tb.Foreground = WPFObjects.ColorBrush(value)); }
		}
		
		public Alignment TextAlignment
		{
			set { WPFObjects.Redraw(() => Align(tb, value)); }
		}
		
		// The child leaves the canvas and shows inside this object, under its text.
		public void AddChild(ObjectWPF child, Alignment a) => WPFObjects.Redraw(() =>
		{
			WPFObjects.MainCanvas.Children.Remove(child.gr);
			Align(child.gr, a);
			gr.Children.Insert(1, child.gr);
		});
	}
	
	public static class WPFObjects
	{
		internal static Canvas MainCanvas;
		
		// x, y on the canvas, and the button still down after the event: 0 none, 1 left, 2 right.
		public static event Action<double, double, int> OnMouseDown;
		public static event Action<double, double, int> OnMouseUp;
		// Raised once for every frame that WPF renders, with its time in seconds.
		public static event Action<double> OnDrawFrame;
		
		public static SolidColorBrush ColorBrush(Color c) => new SolidColorBrush(c);
		
		public static Color ARGB(byte a, byte r, byte g, byte b) => Color.FromArgb(a, r, g, b);
		
		public static Rect Rect(double x, double y, double w, double h) => new Rect(x, y, w, h);
		
		public static void Redraw(Action a) => GraphWPFBase.GraphWPFBase.Invoke(a);
		
		// Makes the game's canvas, which the start puts in its window, and raises the events above.
		public static Canvas CreateCanvas(double w, double h)
		{
			MainCanvas = new Canvas();
			MainCanvas.Width = w;
			MainCanvas.Height = h;
			MainCanvas.ClipToBounds = true;
			MainCanvas.Background = ColorBrush(Colors.Black);
			MainCanvas.MouseDown += (s, e) => RaiseMouse(OnMouseDown, e);
			MainCanvas.MouseUp += (s, e) => RaiseMouse(OnMouseUp, e);
			CompositionTarget.Rendering += (s, e) => OnDrawFrame?.Invoke(((RenderingEventArgs)e).RenderingTime.TotalSeconds);
			return MainCanvas;
		}
		
		internal static void RaiseMouse(Action<double, double, int> handler, MouseButtonEventArgs e)
		{
			Point p = e.GetPosition(MainCanvas);
			int b = 0;
			if (e.LeftButton == MouseButtonState.Pressed) b = 1;
			else if (e.RightButton == MouseButtonState.Pressed) b = 2;
			handler?.Invoke(p.X, p.Y, b);
		}
	}
}
