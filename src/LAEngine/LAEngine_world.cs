/*
 * Objects that live on the level grid in 48-pixel cells: pickups that vanish and apply their
 * effect when stepped on, and the player's avatar in the world. PlayerWorld keeps a cell position
 * and animates an invisible point toward it, while a 10 ms timer pins the sprite and the "E" hint
 * to that point. A move timer announces the new cell through OnPlayerMove once the walk finishes.
 * After each move or turn, CheckGridUse decides whether the hint is shown, and UseGrid acts only
 * when it is.
 */
using GraphWPF;
using System;
using System.Windows;
using WPFObjects;

namespace LAEngine
{
    public class PickableCell : UseObject
    {
        PictureWPF sprite;
        bool isPickup = false;
        /// <summary>
        /// Marks the cell as taken and removes its picture; subclasses call this first and then
        /// apply their effect.
        /// </summary>
        internal virtual void Pickup()
        {
            isPickup = true;
            sprite.Destroy();
            sprite = null;
        }

        public PickableCell(int x, int y, string path)
        {
            this.sprite = new PictureWPF(x * 48, y * 48, path);
        }

        public override void Use()
        {
          // CheckGridUse calls Use every time the player stands on this cell, and the grid entry
          // is not cleared, so the flag keeps the effect from repeating.
          if (!isPickup) Pickup();
        }

        public override void Destroy()
        {
            // The sprite may already be gone after a pickup, hence the null check.
            if (sprite != null) sprite.Destroy();
            sprite = null;
        }

    }
   

    /// <summary>
    /// Ячейка, выдающая предмет
    /// </summary>
    public class PotionPickup : PickableCell
    {
        int potionPower;
        public void InitializePotionPickup() => potionPower = 10;

        internal override void Pickup()
        {
            base.Pickup();
            LAEngine.BPlayer.AddHP(potionPower);
            string[] p = {String.Format("Вы восстановили {0} ед. маны.", potionPower)};
            DialogHandler.StartDialog(p);
        }

        /// <summary>
        /// The base constructor places the picture first; the default of 10 is then overwritten by
        /// amount, which is the value actually used.
        /// </summary>
        public PotionPickup(int x, int y, int amount) :
            base(x, y, "img/potion.png") { InitializePotionPickup(); potionPower = amount; }
    }

    public class ArmorPickup : PickableCell
    {
        int armorValue;
        public void InitializeArmorPickup() => armorValue = 10;

        internal override void Pickup()
        {
            base.Pickup();
            // Only strictly weaker pickups are refused: with armor 10, a pickup of 10 is still
            // equipped and shows the message.
            if (LAEngine.BPlayer.SetGetArmor > armorValue)
            {
                string[] p = { "Эта броня хуже вашей." };
                DialogHandler.StartDialog(p);
            } 
            else 
            {
                LAEngine.BPlayer.SetGetArmor = armorValue;
                string[] p = { String.Format(
                    "Вы надели броню поглощающую {0} ед. урона.", armorValue) };
                DialogHandler.StartDialog(p);
            }
        }

        public ArmorPickup(int x, int y, int amount) :
            base(x, y, "img/armor.png")
        { InitializeArmorPickup(); armorValue = amount; }
    }

    /// <summary>
    /// обьект, представляющий игрока в миру
    /// </summary>
    public class PlayerWorld
    {
        RectangleWPF point;
        PictureWPF useRect;
        Point position;

        LSprite sprite;
        Timers.Timer moveTimer;
        /// <summary>
        /// Таймер проигрывания анимации
        /// </summary>
        Timers.Timer updateSprite;

        string dir;
        int speed;
        bool Blocked;

        /// <summary>
        /// Создает новый объект игрока в мире на позиции x, y
        /// </summary>
        /// <param name="x">x: игрока</param>
        /// <param name="y">y: игрока</param>
        public PlayerWorld(int x, int y)
        {
            // Must run before moveTimer is built, because the timer interval and the walk
            // animation both read speed (480 ms).
            InitializeWorld();
            
            position.X = x;
            position.Y = y;
            // Hidden 4×4 marker whose animated position decides where the sprite and the hint are
            // drawn.
            point = new RectangleWPF(x * 48, y * 48 , 4, 4, System.Windows.Media.Colors.Black);
            point.Visible = false;
            useRect = LAEngine.ApplyFontSettings(new PictureWPF(x * 48 + 12, y * 48, @"img\ui\rect_small.png")) as PictureWPF;
            useRect.FontSize = 18;
            useRect.Text = "E";
            useRect.Visible = false;

            sprite = new LSprite(x, y, "idledown", LAEngine.LoadSprite("player/down2"), 160, false);
            sprite.AddAnim("rotateleft", LAEngine.LoadSprite("player/left4"), 100, false, null);
            sprite.AddAnim("rotateright", LAEngine.LoadSprite("player/right4"), 100, false, null);
            sprite.AddAnim("rotateup", LAEngine.LoadSprite("player/up2"), 100, false, null);
            sprite.AddAnim("rotatedown", LAEngine.LoadSprite("player/down2"), 100, false, null);
            sprite.AddAnim("walkleft", LAEngine.LoadSprites("player/left", 4), 120, false, null);
            sprite.AddAnim("walkright", LAEngine.LoadSprites("player/right", 4), 120, false, null);
            sprite.AddAnim("walkup", LAEngine.LoadSprites("player/up", 4), 120, false, null);
            sprite.AddAnim("walkdown", LAEngine.LoadSprites("player/down", 4), 120, false, null);
            sprite.PlayAnim("idledown");

            LAEngine.OnEnterBattle += OnBattleStarted;
            LAEngine.OnExitBattle += OnBattleEnded;

            // One-shot timer started by MoveOn: it fires after speed ms, matching the 0.48 s walk
            // animation, stops itself and reports the new cell; while it is Enabled, MoveOn
            // refuses further steps.
            moveTimer = new Timers.Timer(speed, delegate
            {
                moveTimer.Stop();
                if (LAEngine.OnPlayerMove != null) LAEngine.OnPlayerMove(this.GetX, this.GetY);
            });

            // Every 10 ms the sprite follows the point shifted 12 px down, and the hint sits 12 px
            // to the right of it and 48 px above it.
            updateSprite = new Timers.Timer(10, delegate
            {
                Point p = point.LeftTop;
                p.Y += 12;
                sprite.Pos = p;
                useRect.MoveTo(point.LeftTop.X + 12, point.LeftTop.Y - 48);
            });

            updateSprite.Start();
        }

        /// <summary>
        /// Установка позиции игрока
        /// </summary>
        /// <param name="x">x: игрока</param>
        /// <param name="y">y: игрока</param>
        public void SetPos(int x, int y)
        {
            position.X = x;
            position.Y = y;
            // Zero duration jumps the point instantly; OnPlayerMove is raised right away rather
            // than through moveTimer, so battle cells check the new position at once.
            point.AnimMoveTo(x * 48, y * 48, 0);
            sprite.PlayAnim("idledown");
            if (LAEngine.OnPlayerMove != null) LAEngine.OnPlayerMove(this.GetX, this.GetY);
            CheckGridUse();
        }

        /// <summary>
        /// Перемещение игрока на позицию x,y по +-
        /// </summary>
        /// <param name="x">x: смещения</param>
        /// <param name="y">y: смещения</param>
        /// <param name="dir">направление</param>
        public void MoveOn(int x, int y, string dir)
        {
            // Direction is stored even while a step is in progress, so CheckGridUse below looks at
            // the newly faced cell.
            this.dir = dir;
            if (moveTimer != null && moveTimer.Enabled) return;

            // X is checked against GridCell.UpperIndex and Y against levelGrid.UpperIndex; a
            // target that is out of range or blocked only turns the sprite toward dir and leaves
            // the position unchanged.
            if (this.GetX + x < 0 || this.GetX + x > GridCell.UpperIndex ||
                this.GetY + y < 0 || this.GetY + y > levelGrid.UpperIndex ||
                LAEngine.Grid[this.GetY + y].NullBasedArray[this.GetX + x].CantGet)
            {
                sprite.PlayAnim("rotate" + dir);
            }
            else
            {
                sprite.PlayAnim("walk" + dir);
                // Position changes immediately while the point animates over speed/1000 seconds,
                // so GetX and GetY report the destination during the walk.
                position.X += x;
                position.Y += y;
                point.AnimMoveTo(this.GetX * 48, this.GetY * 48, speed / 1000.0);
                moveTimer.Start();
            }

            CheckGridUse();
        }

        /// <summary>
        /// проверка на активность /использование ячейки игрового поля
        /// </summary>
        internal void CheckGridUse()
        {
            useRect.Visible = false;
            // A NextLevelCell underfoot shows the hint and takes priority; a PickableCell
            // underfoot is used at once; otherwise the cell in front is examined.
            UseObject u = LAEngine.Grid[GetY].NullBasedArray[GetX].GridObject;

            if (u != null)
            {
                if (u is NextLevelCell) { useRect.Visible = true; return; }
                if (u is PickableCell) { u.Use(); return; }
            }

            int g = 0;
            int l = 0;
            // dir maps to a one-cell offset; with the initial empty dir both offsets stay 0, so
            // the cell "in front" is the player's own.
            if (dir == "left") g = -1;
            else if (dir == "right") g = 1;
            else if (dir == "up") l = -1;
            else if (dir == "down") l = 1;

            if (GetX + g < 0 || GetX + g > GridCell.UpperIndex ||
                GetY + l < 0 || GetY + l > levelGrid.UpperIndex) return;
            
            u = LAEngine.Grid[GetY + l].NullBasedArray[GetX + g].GridObject;

            // Only a message in front shows the hint; an out-of-bounds front cell returns with the
            // hint already hidden.
            if (u != null && u is MessageCell)
                useRect.Visible = true;
        }

        public void UseGrid()
        {
            // Relies on CheckGridUse having set the hint, so using does nothing unless the last
            // move or turn found something usable.
            if (!useRect.Visible) return;

            UseObject u = LAEngine.Grid[GetY].NullBasedArray[GetX].GridObject;

            if (u != null && u is NextLevelCell)
            {
                u.Use();
                return;
            }

            int a = 0;
            int b = 0;
            if (dir == "left") a = -1;
            else if (dir == "right") a = 1;
            else if (dir == "up") b = -1;
            else if (dir == "down") b = 1;

            if (GetX + a < 0 || GetX + a > GridCell.UpperIndex ||
                GetY + b < 0 || GetY + b > levelGrid.UpperIndex) return;

            // Same offset rules as CheckGridUse; whatever object now occupies the faced cell is
            // used.
            u = LAEngine.Grid[GetY + b].NullBasedArray[GetX + a].GridObject;
            if (u != null) u.Use();

        }

        /// <summary>
        /// Удаление игрока из мира
        /// </summary>
        public void Destroy()
        {
            // Unsubscribes from the battle events first, so a later battle does not touch the
            // destroyed sprite.
            LAEngine.OnEnterBattle -= OnBattleStarted;
            LAEngine.OnExitBattle -= OnBattleEnded;
            moveTimer.Stop();
            updateSprite.Stop();
            point.Destroy();
            useRect.Destroy();
            sprite.Destroy();
        }

        internal int GetFloorX()
        {
            // Gives the same value as GetX; flooring turns the stored double into a cell index.
            return (int)Math.Floor(position.X);
        }

        internal int GetFloorY()
        {
            return (int)Math.Floor(position.Y);
        }

        /// <summary>
        /// получение x
        /// </summary>
        public int GetX
        {
            get
            {
                return (int)Math.Floor(position.X);
            }
        }

        /// <summary>
        /// получение y
        /// </summary>
        public int GetY
        {
            get
            {
                return (int)Math.Floor(position.Y);
            }
        }

        /// <summary>
        /// Блокировка/разблокировка
        /// </summary>
        public bool isBlocked
        {
            get { return this.Blocked; }
            set
            {
                SetBlocking(value);
            }
        }

        internal void SetBlocking(bool blocked)
        {
            this.Blocked = blocked;
            // Blocking hides the sprite during a battle; unblocking shows it again, facing down.
            sprite.Visible = !blocked;
            if (!blocked)
                sprite.PlayAnim("rotatedown");
        }

        protected internal void OnBattleStarted()
        {
            SetBlocking(true);
        }

        protected internal void OnBattleEnded()
        {
            SetBlocking(false);
        }

        /// <summary>
        /// установление переменных по умолчанию 
        /// </summary>
        public void InitializeWorld()
        {
            // A null dir becomes empty, which CheckGridUse and UseGrid treat as no offset.
            if (String.IsNullOrEmpty(dir)) dir = "";
            speed = 480;
        }
    }
}
