// Stand-in for the outside library GraphWPFBase, which no registry serves: runs a call on the
// WPF UI thread, waits for it and returns its value.
using System;
using System.Windows;

namespace GraphWPFBase
{
    public static class GraphWPFBase
    {
        public static object Invoke(Delegate d, params object[] args) => Application.Current.Dispatcher.Invoke(d, args);

        public static T Invoke<T>(Func<T> f) => Application.Current.Dispatcher.Invoke(f);

        public static double InvokeReal(Func<double> f) => Invoke(f);
    }
}
