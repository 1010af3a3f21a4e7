/*
 * Map cells that react to the player: a message cell opens a dialog when used, and a battle cell
 * shows a flame marker when the player comes near and starts a battle when the player steps onto
 * it. A level exit refuses to change level while any battle cell is still alive. Battle cells are
 * driven by the OnPlayerMove, OnEnterBattle and OnExitBattle events, and the shared
 * battleCellCount links them to NextLevelCell.
 */
using System;
using WPFObjects;

namespace LAEngine
{
    /// <summary>
    /// Сообщение в игровой карте
    /// </summary>
    public class MessageCell : UseObject
    {
        string[] messages;

        public MessageCell(string[] messages)
        {
            this.messages = messages;
        }

        public override void Use()
        {
            DialogHandler.StartDialog(messages);
        }
    }
    
    /// <summary>
    /// Начало боя в игровой карте
    /// </summary>
    public class BattleCell : UseObject
    {
        /// <summary>
        /// наименование типа врагов
        /// </summary>
        string[] EnemyOnPoint;
        /// <summary>
        /// Counts battle cells that have been constructed and not yet destroyed; NextLevelCell.Use
        /// reads it.
        /// </summary>
        public static int battleCellCount;
        int x, y;
        bool isCompleted = false, isInBattle = false;
        /// <summary>
        /// анимация
        /// </summary>
        public LSprite ePointAnim;

        /// <summary>
        /// Проверка состояния игрока возле ячейки с боем.
        /// </summary>
        /// <param name="x">x: игрока</param>
        /// <param name="y">y: игрока</param>
        internal void CheckPlayerDistance(int x, int y)
        {
            // Does nothing once the cell is destroyed (marker null) or completed, or while its own
            // battle runs, so later moves during the fight cannot start it again.
            if (this.ePointAnim == null || 
                isCompleted || 
                this.isInBattle) return;
            //Визуализация.
            int distance = (int)Math.Round(Math.Sqrt(Math.Pow(this.x - x, 2) +
                Math.Pow(this.y - y, 2)));

            ePointAnim.Visible = distance < 2;

            if (this.x != x || this.y != y) return;

            // The flag is set first; raising OnEnterBattle then hides every subscribed battle
            // marker and blocks a subscribed PlayerWorld before StartBattle builds the fight.
            this.isInBattle = true;
            if (LAEngine.OnEnterBattle != null)
                LAEngine.OnEnterBattle();

            BattleHandler.StartBattle(this.EnemyOnPoint, x, y);
        }

        public BattleCell(int x, int y, string[] EnemyOnPoint)
        {
            battleCellCount++;
            this.EnemyOnPoint = EnemyOnPoint;
            this.x = x;
            this.y = y;

            ePointAnim = new LSprite(x, y, "idle", LAEngine.LoadSprites("blue_fire", 8));
            ePointAnim.Pos = new System.Windows.Point(x * 48, y * 48 + 16);
            ePointAnim.Visible = false;
            ePointAnim.PlayAnim("idle");

            LAEngine.OnPlayerMove += OnPlayerMoved;
            LAEngine.OnEnterBattle += HideMarkerOnEnterBattle;
            LAEngine.OnExitBattle += ClearInBattle;
        }

        public override void Destroy()
        {
            battleCellCount--;
            isCompleted = true;
            ePointAnim.Destroy();
            ePointAnim = null;
            LAEngine.OnPlayerMove -= OnPlayerMoved;
            LAEngine.OnEnterBattle -= HideMarkerOnEnterBattle;
            LAEngine.OnExitBattle -= ClearInBattle;
        }

        protected internal void OnPlayerMoved(int a, int b)
        {
            CheckPlayerDistance(a, b);
        }

        protected internal void HideMarkerOnEnterBattle()
        {
            if (this.ePointAnim != null) ePointAnim.Visible = false;
        }

        /// <summary>
        /// Cleared when OnExitBattle is raised, so a cell left by running away, which EndBattle
        /// does not destroy, can start a battle again.
        /// </summary>
        protected internal void ClearInBattle() { this.isInBattle = false; }
    }

    /// <summary>
    /// Ячейка, отвечающая за существующий переход в другой уровень
    /// </summary>
    public class NextLevelCell : UseObject
    {
        string levelName;

        public void InitializeLevelCell()
        {
            if (String.IsNullOrEmpty(levelName)) levelName = "";
        }

        public NextLevelCell(string levelName)
        {
            InitializeLevelCell();
            this.levelName = levelName;
        }

        public override void Use()
        {
            if (BattleCell.battleCellCount > 0)
            {
                string[] rec = { "За моей спиной остались противники, " +
                        "я не могу быть небрежным!" };
                DialogHandler.StartDialog(rec);
            }
            else LAEngine.ChangeLevel(levelName);
        }
    }
}
