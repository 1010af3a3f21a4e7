/*
 * Keeps the game's shared state in static fields and moves the game between the main menu, the
 * confirm dialog and the levels. The menu's Continue button reads the saved level name and calls
 * ChangeLevel. Its New Game button opens ShowDialog, whose confirm runs StartNewGame, which resets
 * the save and also ends in ChangeLevel. ChangeLevel closes the open level, writes progress to the
 * save and passes LoadLevel to a transition; LoadLevel then builds the picture, walls, cell
 * objects and player. Grid, Player and LevelPic are filled by LoadLevel and emptied by CloseLevel,
 * so a level must be closed before the next one is loaded.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GraphWPF;
using WPFObjects;
using Timers;

namespace LAEngine
{
    /// <summary>
    /// Одна ячейка уровня из data/levels/levels.json: type - sign, exit, battle, potion или armor.
    /// </summary>
    public class LevelCell
    {
        public string type;
        public int x, y;
        public string[] lines;
        public string level;
        public string[] enemies;
        public int amount;

        /// <summary>
        /// Each type gets only the fields it uses, so x and y reach battles and pickups but not
        /// signs or exits. An unknown type gives null, which LoadLevel stores as an empty cell and
        /// CloseLevel skips.
        /// </summary>
        internal UseObject Create()
        {
            if (type == "sign") return new MessageCell(lines);
            if (type == "exit") return new NextLevelCell(level);
            if (type == "battle") return new BattleCell(x, y, enemies);
            if (type == "potion") return new PotionPickup(x, y, amount);
            if (type == "armor") return new ArmorPickup(x, y, amount);
            return null;
        }
    }

    /// <summary>
    /// Общее состояние игры: уровень, игрок, бой, меню и события, которые они разделяют.
    /// </summary>
    public static class LAEngine
    {
        /// <summary>
        /// Relative paths, resolved against the current folder; the tests change that folder to
        /// point BattlePlayer at a temporary save.
        /// </summary>
        const string SavePath = @"data/userdata.json";
        const string LevelsPath = @"data/levels/levels.json";
        const string FirstLevel = "level1";

        /// <summary>
        /// CloseLevel replaces this with a new grid, so a reference kept to the old grid no longer
        /// sees the level.
        /// </summary>
        public static levelGrid Grid = new levelGrid();
        /// <summary>
        /// BPlayer lasts across levels: LoadLevel creates it only once, and ChangeLevel saves its
        /// hp and armor. Player is destroyed and set to null by CloseLevel and made again by
        /// LoadLevel.
        /// </summary>
        public static BattlePlayer BPlayer;
        public static PlayerWorld Player;
        public static PictureWPF BgPic;
        public static PictureWPF CombatPic;
        public static PictureWPF LevelPic;
        public static MainMenuButtons MenuButtons;

        public static Action<int, int> OnPlayerMove;
        public static Action OnEnterBattle;
        public static Action OnExitBattle;

        /// <summary>
        /// Uses the object's current LeftTop, so during AnimMoveTo the rectangle moves with it.
        /// WPF's Rect.Contains counts the edges, so an object at 100,100 that is 50 wide contains x
        /// = 150.
        /// </summary>
        public static bool PtInside(double x, double y, ObjectWPF ob)
        {
            Point p = ob.LeftTop;
            return WPFObjects.WPFObjects.Rect(p.X, p.Y, ob.Width, ob.Height).Contains(x, y);
        }

        /// <summary>
        /// The new picture is placed at the old one's LeftTop before the old one is destroyed. The
        /// caller's variable is rebound through ref, but any other reference still points at the
        /// destroyed picture.
        /// </summary>
        public static void ChangePicture(ref PictureWPF pic, string path)
        {
            PictureWPF old = pic;
            pic = new PictureWPF(old.LeftTop, path);
            old.Destroy();
        }

        /// <summary>
        /// Returns the object it was given, so the call can wrap a constructor, as ShowDialog does.
        /// </summary>
        public static ObjectWPF ApplyFontSettings(ObjectWPF ob)
        {
            ob.FontName = "Arial";
            ob.FontColor = Colors.White;
            ob.FontSize = 20;
            ob.TextAlignment = Alignment.Center;
            return ob;
        }

        public static PictureWPF[] LoadSprite(string name)
        {
            return new PictureWPF[] { new PictureWPF(true, 0, 0, "img\\" + name + ".png") };
        }

        /// <summary>
        /// Frame numbers start at 1: LoadSprites("hero", 3) loads img\hero1.png, img\hero2.png and
        /// img\hero3.png. A count of 0 gives an empty array.
        /// </summary>
        public static PictureWPF[] LoadSprites(string name, int count)
        {
            PictureWPF[] frames = new PictureWPF[count];
            for (int i = 0; i < count; i++)
                frames[i] = new PictureWPF(true, 0, 0, "img\\" + name + (i + 1) + ".png");
            return frames;
        }

        /// <summary>
        /// Nothing here keeps t. The started timer holds its action, t.OnTimerTick, and through it
        /// t, so t stays alive. The callback runs on the timer's worker thread, not the UI thread.
        /// </summary>
        public static void DelayAction(int delay, Action callback)
        {
            TimedCallback t = new TimedCallback();
            t.callbackHolder = new CallbackHolder(callback);
            t.Timer = new Timer(delay, t.OnTimerTick);
            t.Timer.Start();
        }

        /// <summary>
        /// Сохраняет прогресс и загружает уровень name после экрана загрузки.
        /// </summary>
        public static void ChangeLevel(string name)
        {
            // The old player and cell objects go before anything else. When no level is open, as
            // when coming from the main menu, CloseLevel does nothing.
            CloseLevel();
            LALoader save = new LALoader(SavePath);
            save.SetValue("level", name);
            // BPlayer is null until the first level loads, so then only the level name is set, and
            // the hp and armor already in the file are not touched.
            if (BPlayer != null)
            {
                save.SetValue("hp", BPlayer.GetHP);
                save.SetValue("armor", BPlayer.SetGetArmor);
            }
            save.SaveFile();
            // LoadLevel is passed as the callback, so the new level is built when the transition
            // calls it, not during this call.
            Transition.Show(1000, () => LoadLevel(name));
        }

        internal static void LoadLevel(string name)
        {
            // Reads three keys under the level's name: walls, cells and spawn.
            LALoader level = new LALoader(LevelsPath);
            // Made first, so everything of the level is drawn over it.
            LevelPic = new PictureWPF(0, 0, @"data\levels\LALevels\png\" + name + ".png");
            // Rows index y and characters index x; '#' blocks a cell and any other character
            // leaves it free. Nothing here clears the grid, so a fresh grid from CloseLevel is
            // relied on.
            string[] walls = level.GetValue<string[]>(name + ".walls");
            for (int y = 0; y < walls.Length; y++)
                for (int x = 0; x < walls[y].Length; x++)
                    Grid[y].NullBasedArray[x].CantGet = walls[y][x] == '#';
            // Each cell is placed at its own x and y; if two cells share a place, the later one in
            // the file wins.
            foreach (LevelCell c in level.GetValue<LevelCell[]>(name + ".cells"))
                Grid[c.y].NullBasedArray[c.x].GridObject = c.Create();

            if (BPlayer == null) BPlayer = new BattlePlayer();
            int[] spawn = level.GetValue<int[]>(name + ".spawn");
            // Because CloseLevel sets Player to null, a level reached through ChangeLevel always
            // gets a new player at the spawn. The reuse branch is taken only when LoadLevel runs
            // without CloseLevel.
            if (Player == null) Player = new PlayerWorld(spawn[0], spawn[1]);
            Player.SetPos(spawn[0], spawn[1]);
        }

        public static void CloseLevel()
        {
            // A null Player is the sign that no level is open, so LevelPic and the grid are then
            // left alone.
            if (Player == null) return;
            Player.Destroy();
            Player = null;
            LevelPic.Destroy();
            // Both bounds are inclusive.
            for (int y = levelGrid.LowerIndex; y <= levelGrid.UpperIndex; y++)
                foreach (levelGridRecord r in Grid[y].NullBasedArray)
                    if (r.GridObject != null) r.GridObject.Destroy();
            Grid = new levelGrid();
        }

        public static void DrawMainMenu()
        {
            MenuButtons = new MainMenuButtons(
                new Button(488, 320, "ПРОДОЛЖИТЬ", "rect_button_menu.png", "rect_button_menu_click.png"),
                new Button(488, 400, "НОВАЯ ИГРА", "rect_button_menu.png", "rect_button_menu_click.png"),
                new Button(488, 480, "ВЫХОД", "rect_button_menu.png", "rect_button_menu_click.png"));
            // The background is hidden before ChangeLevel so the level shows once the transition
            // ends.
            MenuButtons.b_continue.OnClick += () =>
            {
                CloseMainMenu();
                BgPic.Visible = false;
                ChangeLevel(new LALoader(SavePath).GetValue<string>("level"));
            };
            // The menu is closed before the dialog opens. Cancel redraws it through DrawMainMenu,
            // and confirm runs StartNewGame.
            MenuButtons.b_startNew.OnClick += () =>
            {
                CloseMainMenu();
                ShowDialog("Начать новую игру? Сохранённый прогресс будет потерян.", StartNewGame, DrawMainMenu);
            };
            MenuButtons.b_exit.OnClick += () =>
            {
                CloseMainMenu();
                Application.Current.Shutdown();
            };
        }

        internal static void CloseMainMenu()
        {
            MenuButtons.b_continue.Destroy();
            MenuButtons.b_startNew.Destroy();
            MenuButtons.b_exit.Destroy();
            MenuButtons = null;
        }

        /// <summary>
        /// hp is reset to the max_hp stored in the same save file and armor to 0 before the first
        /// level is loaded.
        /// </summary>
        internal static void StartNewGame()
        {
            LALoader save = new LALoader(SavePath);
            save.SetValue("level", FirstLevel);
            save.SetValue("hp", save.GetValue<int>("max_hp"));
            save.SetValue("armor", 0);
            save.SaveFile();
            BgPic.Visible = false;
            ChangeLevel(FirstLevel);
        }

        /// <summary>
        /// Окно подтверждения: вопрос и кнопки ДА и НЕТ, которые выполняют confirm или cancel.
        /// </summary>
        public static void ShowDialog(string question, DialogAction confirm, DialogAction cancel)
        {
            // The body picture gets the shared font settings and is cast back from ObjectWPF with
            // as. The two buttons sit side by side on one row, 360 px apart.
            DialogController d = new DialogController();
            d.r_body = ApplyFontSettings(new PictureWPF(288, 264, @"img\ui\rect_dialog.png")) as PictureWPF;
            d.r_body.Text = question;
            d.DialogData = new DialogOptions(
                new Button(308, 440, "ДА", "rect_button_menu.png", "rect_button_menu_click.png"),
                new Button(668, 440, "НЕТ", "rect_button_menu.png", "rect_button_menu_click.png"),
                confirm, cancel);
            d.DialogData.b_confirm.OnClick += d.OnConfirm;
            d.DialogData.b_cancel.OnClick += d.OnCancel;
        }
    }
}
