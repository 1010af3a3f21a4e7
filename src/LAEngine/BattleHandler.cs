using GraphWPF;
using System;
using System.Collections.Generic;
using WPFObjects;

namespace LAEngine
{
    /// <summary>
    /// Static battle state: only one battle can run at a time, and StartBattle overwrites every
    /// field for each new battle.
    /// </summary>
    public class BattleHandler
    {
        #region variables
        /// <summary>
        /// Таймер обработки действий
        /// </summary>
        internal static Timers.Timer ProcessTimer;
        /// <summary>
        /// Set while a ProcessTimer run is in progress so CombatTimer ticks skip building a new
        /// action queue; EndBattle clears it.
        /// </summary>
        internal static bool StopTimer;
        
        /// <summary>
        /// Panel with enemy name
        /// </summary>
        internal static PictureWPF EnemyPanel;
        
        /// <summary>
        /// Кто сейчас ходит?
        /// </summary>
        internal static bool isPlayerTurn;

        /// <summary>
        /// Визуализация урона
        /// </summary>
        internal static PictureWPF DamagePanel;
        
        /// <summary>
        /// Визуализация брони и здоровья
        /// </summary>
        internal static PictureWPF ArmorPanel, HpPanel;
        
        /// <summary>
        /// Панель хода
        /// </summary>
        internal static PictureWPF TurnRect;
        
        /// <summary>
        /// Кнопка атаковать
        /// </summary>
        internal static Button b_attack;
        
        /// <summary>
        /// Кнопка убежать
        /// </summary>
        internal static Button b_run;
        
        /// <summary>
        /// Таймер для цикла боя
        /// </summary>
        internal static Timers.Timer CombatTimer;
        
        /// <summary>
        /// Кол-во противников
        /// </summary>
        internal static int enemyCount = 0;
        
        /// <summary>
        /// common collection of enemys
        /// </summary>
        internal static List<Enemy> EnemyList;
        /// <summary>
        /// Grid cell of the battle point, used by EndBattle to destroy the cell's object after a
        /// win or loss.
        /// </summary>
        internal static int BattleX;
        internal static int BattleY;
        #endregion

        #region Private helpers
        /// <summary>
        /// Create enemy and add to enemyList
        /// </summary>
        internal static void CreateEnemy(string enemyName, int X, int Y)
        {
            Enemy e = null;
            // An unknown name leaves e null, and the null is still added and counted, so later
            // loops over EnemyList would hit a null entry.
            if (enemyName == "Skeleton") e = new SkeletonEnemy(X, Y);
            else if (enemyName == "TreeEnemy") e = new TreeEnemy(X, Y);
            else if (enemyName == "Golem") e = new GolemEnemy(X, Y);
            EnemyList.Add(e);
            // enemyCount is the win counter: the attack handler decrements it on a kill and the
            // combat tick ends the battle at zero or below.
            enemyCount++;
        }

        /// <summary>
        /// Обработка и рассылка действий.
        /// </summary>
        /// <param name="ActionList">список участников</param>
        internal static void ProcessAttack(List<BattleEntity> ActionList)
        {
            // Комбат список, для перебора действий.
            ActionQueue combatQueue = new ActionQueue(ActionList);
            // The processor is polled every 100 ms and walks the queue from Index 0, one
            // participant at a time.
            BattleTurnProcessor processor = new BattleTurnProcessor();
            processor.Queue = combatQueue;
            processor.Index = 0;

            // создание, объявление таймера
            ProcessTimer = new Timers.Timer(100, processor.ProcessTurn);
            // Старт таймера
            ProcessTimer.Start();
        }

        /// <summary>
        /// Завершение боя
        /// </summary>
        /// <param name="Res">Результат боя: Win, Lose, Run</param>
        public static void EndBattle(string Res)
        {
            // Buttons are disabled first so no click can start another action while the battle
            // closes.
            b_attack.isActive = false;
            b_run.isActive = false;

            CombatTimer.Stop();
            // Stopping both timers halts the tick loop and any half-processed queue, and StopTimer
            // is reset so the next battle's ticks are not skipped.
            if (ProcessTimer != null) ProcessTimer.Stop();

            StopTimer = false;
            isPlayerTurn = false;
            
            // On "Run" the battle cell is kept, so the fight can be entered again later; on any
            // other result its object is destroyed and cleared from the grid.
            if (Res != "Run")
            {
                LAEngine.Grid[BattleY].NullBasedArray[BattleX].GridObject.Destroy();
                LAEngine.Grid[BattleY].NullBasedArray[BattleX].GridObject = null;
            }

            // The result is handled after a 1250 ms pause so the last actions stay on screen.
            LAEngine.DelayAction(1250, new BattleResultHandler(Res).ProcessResult);
        }
        #endregion

        #region Public Helpers
        /// <summary>
        /// Инициализация боя
        /// </summary>
        /// <param name="enemys">Строка типов противников</param>
        /// <param name="xc">x: ячейки боя</param>
        /// <param name="yc">y: ячейки боя</param>
        public static void StartBattle(string[] enemys, int xc, int yc)
        {
            // Remembers the cell for EndBattle, which indexes the grid by row BattleY and then
            // column BattleX.
            BattleX = xc;
            BattleY = yc;

            // The combat loop starts only after the 1000 ms intro transition, so no actions are
            // queued while it is on screen; a battle already ended by ПОБЕГ is not started.
            Transition.Show("НАЧАЛО БОЯ", 1000, delegate {
                if (b_run.isActive) CombatTimer.Start(); });

            // The panels are built inside Redraw, but the code after this call uses b_attack,
            // b_run and EnemyPanel, so it depends on them existing once Redraw returns.
            WPFObjects.WPFObjects.Redraw(() =>
            {
                LAEngine.CombatPic = new PictureWPF(0, 0, @"data\levels\LALevels\png\CombatField.png");

                // Объявление кнопок
                b_attack = new Button(167, 692, "АТАКА", "rect_button_battle.png", "rect_button_battle_click.png");
                b_run = new Button(656, 692, "ПОБЕГ", "rect_button_battle.png", "rect_button_battle_click.png");

                // Объявление элементов интерфейса
                TurnRect = new PictureWPF(327, 572, @"img\ui\rect_battle_turn.png");
                TurnRect = LAEngine.ApplyFontSettings(TurnRect) as PictureWPF;
                TurnRect.FontSize = 28;

                EnemyPanel = new PictureWPF(167, 616, @"img\ui\rect_panel_battle.png");
                EnemyPanel = LAEngine.ApplyFontSettings(EnemyPanel) as PictureWPF;

                HpPanel = new PictureWPF(167, 572, @"img\ui\hp_bar.png");
                ArmorPanel = new PictureWPF(936, 572, @"img\ui\rect_battle_mini.png");
                DamagePanel = new PictureWPF(1041, 572, @"img\ui\rect_battle_mini.png");

                PictureWPF icon = new PictureWPF(0, 0, @"img\ui\icon_hp.png");

                HpPanel.AddChild(icon, GraphWPF.Alignment.LeftTop);
                HpPanel = LAEngine.ApplyFontSettings(HpPanel) as PictureWPF;
                // The panels show the player's stats as they are at battle start; nothing in this
                // method refreshes them later.
                HpPanel.Text = LAEngine.BPlayer.GetHP + "/" + LAEngine.BPlayer.GetMaxHP;

                icon = new PictureWPF(0, 0, @"img\ui\icon_armor.png");
                ArmorPanel.AddChild(icon, GraphWPF.Alignment.LeftTop);
                ArmorPanel = LAEngine.ApplyFontSettings(ArmorPanel) as PictureWPF;
                ArmorPanel.Text = LAEngine.BPlayer.SetGetArmor.ToString();

                icon = new PictureWPF(0, 0, @"img\ui\icon_damage.png");
                DamagePanel.AddChild(icon, GraphWPF.Alignment.LeftTop);
                DamagePanel = LAEngine.ApplyFontSettings(DamagePanel) as PictureWPF;
                DamagePanel.Text = LAEngine.BPlayer.GetDamage.ToString();

                EnemyPanel.Text = "";
            });

            // Only one attack per player turn: isPlayerTurn is cleared before the attack so
            // repeated clicks do nothing.
            b_attack.OnClick += () =>
            {
                // Нанести урон выбранному противнику
                if (isPlayerTurn && Enemy.SelectedEnemy != null)
                {
                    isPlayerTurn = false;
                    LAEngine.BPlayer.Attack(Enemy.SelectedEnemy);
                    // A kill is counted only when this attack brings HP to zero or below; deaths
                    // from other sources do not lower enemyCount here.
                    if (Enemy.SelectedEnemy.GetHP <= 0)
                        enemyCount--;
                    Enemy.SelectedEnemy.Deselect();
                }
            };

            b_run.OnClick += () => {
                b_run.isActive = false;
                EndBattle("Run"); };

            EnemyList = new List<Enemy>();
            // Enemies are created from the last entry to the first, so EnemyList is in reverse
            // order. The slot number is i + 1, so at most five enemies are placed; any entries
            // past the fifth are ignored.
            for (int i = enemys.Length - 1; i >= 0; i--)
            {
                switch (i + 1)
                {
                    case 3: CreateEnemy(enemys[i], 10, 3); break;
                    case 2: CreateEnemy(enemys[i], 16, 3); break;
                    case 4: CreateEnemy(enemys[i], 7, 5); break;
                    case 1: CreateEnemy(enemys[i], 13, 5); break;
                    case 5: CreateEnemy(enemys[i], 19, 5); break;
                    default: break;
                }
            }

            foreach (Enemy e in EnemyList)
                if (!e.GetDeath)
                    EnemyPanel.Text += e.GetName + "  |  ";

            // Every 250 ms the loop refreshes the enemy panel, checks for a win, and gathers every
            // entity whose AddAction returns true into one action batch.
            CombatTimer = new Timers.Timer(250, delegate
            {
                // Если идет обработка действий, пропустить тик
                if (StopTimer) return;

                // Обновление поля боя
                EnemyPanel.Text = "";
                foreach (Enemy e in EnemyList)
                    if (!e.GetDeath)
                        EnemyPanel.Text += e.GetName + "  |  ";

                #region кастиль
                // Убрать последний разделитель
                EnemyPanel.Text = EnemyPanel.Text.Length >= 5
                    ? EnemyPanel.Text.Substring(0, EnemyPanel.Text.Length - 5)
                    : "";
                #endregion

                // Проверка конца боя
                if (enemyCount <= 0)
                {
                    EndBattle("Win");
                    return;
                }

                // Создать очередь действий
                List<BattleEntity> List = new List<BattleEntity>();
                foreach (Enemy e in EnemyList)
                    if (e.AddAction())
                        List.Add(e);

                if (LAEngine.BPlayer.AddAction())
                    List.Add(LAEngine.BPlayer);

                // Если есть участники, запустить таймер и начать процесс.
                if (List.Count > 0)
                {
                    // Set before ProcessAttack so following ticks skip until the batch is done and
                    // StopTimer is cleared.
                    StopTimer = true;
                    ProcessAttack(List);
                }
            });
        }
        #endregion
    }
}
