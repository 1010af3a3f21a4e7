/*
 * Groups the two buttons and two callbacks of a confirm/cancel dialog so DialogController can
 * react to either choice, and collects the three start-menu buttons into one object.
 */
using GraphWPF;
using System.Windows;
using WPFObjects;

namespace LAEngine
{
    /// <summary>
    /// параметры кнопок для повторного использования
    /// </summary>
    public class DialogOptions
    {
        public Button b_confirm;
        public Button b_cancel;
        public DialogAction confirm;
        public DialogAction cancel;

        public DialogOptions(Button _b_confirm, Button _b_cancel,
            DialogAction _confirm, DialogAction _cancel)
        {
            b_confirm = _b_confirm;
            b_cancel = _b_cancel;
            confirm = _confirm;
            cancel = _cancel;
        }
    }
    
    public class DialogController
    {
        public DialogOptions DialogData;
        public PictureWPF r_body;

        /// <summary>
        /// Runs the cancel callback first, then removes the dialog body and both buttons;
        /// DialogData and r_body must be set before this is called.
        /// </summary>
        public void OnCancel()
        {
            DialogData.cancel();

            r_body.Destroy();
            DialogData.b_confirm.Destroy();
            DialogData.b_cancel.Destroy();
        }

        /// <summary>
        /// Same teardown as OnCancel after the confirm callback, so whichever button is pressed,
        /// both buttons disappear together.
        /// </summary>
        public void OnConfirm()
        {
            DialogData.confirm();

            r_body.Destroy();
            DialogData.b_confirm.Destroy();
            DialogData.b_cancel.Destroy();
        }
    }

    /// <summary>
    /// Обьект, отвечающий за меню стартового экрана игрового приложения;
    /// </summary>
    public class MainMenuButtons
    {
        public Button b_continue;
        public Button b_startNew;
        public Button b_exit;

        public MainMenuButtons(Button _b_continue,
            Button _b_startNew, Button _b_exit)
        {
            b_continue = _b_continue;
            b_startNew = _b_startNew;
            b_exit = _b_exit;
        }
    }
}
