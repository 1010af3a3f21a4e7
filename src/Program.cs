/*
 * Starts the WPF application with one fixed-size window around the game canvas, shows the menu
 * background and the main menu, and runs the app loop. Key presses go to OnKeyDown. There E first
 * moves an open dialogue on, and only otherwise do E and the arrow keys reach the world player as
 * a use or a one-cell move.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WPFObjects;

namespace LAEngine
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The Application must exist before any picture is made, because every WPFObjects call
            // goes through Application.Current.Dispatcher.
            Application app = new Application();
            Window window = new Window();
            window.Title = "LAGame";
            window.ResizeMode = ResizeMode.NoResize;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            // 27 x 16 cells of 48 px.
            window.Content = WPFObjects.WPFObjects.CreateCanvas(1296, 768);
            window.KeyDown += OnKeyDown;

            LAEngine.BgPic = new PictureWPF(0, 0, @"img\ui\bg_menu.png");
            LAEngine.DrawMainMenu();
            app.Run(window);
        }

        internal static void OnKeyDown(object sender, KeyEventArgs e)
        {
            // E shows the rest of a line, the next one or closes the dialogue while it runs.
            if (e.Key == Key.E && DialogHandler.NextMessage()) return;
            PlayerWorld p = LAEngine.Player;
            // Keys are dropped while a dialogue runs, while no level is open (the menu or a level
            // change leave Player null) and while the player is blocked.
            if (DialogHandler.isInDialogue || p == null || p.isBlocked) return;
            if (e.Key == Key.E) p.UseGrid();
            else if (e.Key == Key.Left) p.MoveOn(-1, 0, "left");
            else if (e.Key == Key.Right) p.MoveOn(1, 0, "right");
            else if (e.Key == Key.Up) p.MoveOn(0, -1, "up");
            else if (e.Key == Key.Down) p.MoveOn(0, 1, "down");
        }
    }
}
