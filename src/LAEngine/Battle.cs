/*
 * Runs the battle side of a WPF game: level background frames, a full-screen black transition
 * panel, a typewriter dialog box, and turn-based combat between the player and enemies. Entities
 * gain turns by adding agility to action points. BattleTurnProcessor steps through an ActionQueue
 * on BattleHandler.ProcessTimer, either handing control to the player or making an enemy attack
 * LAEngine.BPlayer. BattleResultHandler shows the outcome and tears down the battle UI and
 * enemies. Enemies listen to global mouse-down so that one of them at a time becomes
 * Enemy.SelectedEnemy. levelGrid and GridCell hold a 16 by 27 grid of records that is copied by
 * value and compared element by element.
 */
using System;
using System.IO;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Interop;
using Newtonsoft.Json;
using Timers;
using WPFObjects;

namespace LAEngine
{
public partial class LevelBackground
{
public LevelInfo Level;
public PictureWPF[] Pictures;
public void CreatePictures()
{
// Loads Level.count frames with 1-based suffixes; for example, sname "lvl" with count 3 loads
// img/lvl1.png to img/lvl3.png. Pictures must already hold at least count slots, and every frame
// starts hidden.
for (var a = 0;a <= Level.count-1; a++) 
{
Pictures[a] = new PictureWPF(0,0,$"img/{Level.sname}{(a+1)}.png");
Pictures[a].Visible = false;
}
}
static LevelBackground()
{
}
}
public partial class Transition
{
internal static RectangleWPF Panel;
internal static Action proc;
static Transition()
{
// Built once in the static constructor and hooked to the per-frame event, so OnFrame raises it
// above anything drawn while a transition is showing.
Panel = new RectangleWPF(0,0,1296,768,Colors.Black);
Panel = LAEngine.ApplyFontSettings(Panel) as RectangleWPF;
Panel.Visible = false;
WPFObjects.WPFObjects.OnDrawFrame += OnFrame;
}
public static void Show(int delay,Action p = null)
{
Show("Загрузка уровня...", delay,p);
}
/// <summary>
/// The panel appears at once, and after delay the hide runs the callback. proc is a single static
/// slot, so a later Show replaces the callback that any pending hide will run.
/// </summary>
public static void Show(string message,int delay,Action p = null)
{
Panel.Visible = true;
Panel.Text = message;
proc = p;
LAEngine.DelayAction(delay, HideTransition);
}
public static void Hide()
{
// The callback runs while the panel is still visible, before it is hidden.
if (proc != null) proc();
Panel.Visible = false;
}
public static void ToFront()
{
if (Panel != null) Panel.ToFront();
}
public static void OnFrame(double a)
{
ToFront();
}
public static void HideTransition()
{
Hide();
}
}
public partial class DialogHandler
{
internal static string[] messages;
internal static int messageNum;
internal static int messageCount;
internal static Timers.Timer messageTimer;
internal static WPFObjects.PictureWPF dialogRect;
internal static bool isDialogue;
static DialogHandler()
{
// The dialog picture is created through Redraw rather than directly. The timer calls TypeNextChar
// at interval 16 while it is enabled.
WPFObjects.WPFObjects.Redraw(CreateDialogRect);
messageTimer = new Timers.Timer(16,TypeNextChar);
}
public static void StartDialog(string[] msgs)
{
dialogRect.ToFront();
// messageNum starts at -1 so the first NextMessage increment lands on message 0.
messageNum = -1; messageCount = 1; messages = msgs; isDialogue = true;
dialogRect.Visible = true;
NextMessage();
}
/// <summary>
/// Advances in two phases: a call made while text is still typing only completes the current
/// message, and the next call moves on. For two messages, the calls go: type 0, finish 0, type 1,
/// finish 1, then messageNum 2 equals Length and the dialog ends. Returns true only while a dialog
/// is active, so the caller knows the input was used.
/// </summary>
public static bool NextMessage()
{
bool handled = false;
if (isDialogue)
{
handled = true;
if (messageTimer.Enabled)
{
messageTimer.Stop();
dialogRect.Text = messages[messageNum];
}
else
{
messageNum++;
if (messageNum == messages.Length)
EndDialogue();
else
{
messageCount = 1;
dialogRect.Text = "";
messageTimer.Start();
}
}
}
return handled;
}
public static bool isInDialogue
{
  get
{
return isDialogue;
}
}
public static void CreateDialogRect()
{
dialogRect = new PictureWPF(0,640,"img\\ui\\rect_game_big.png");
dialogRect = LAEngine.ApplyFontSettings(dialogRect) as PictureWPF;
dialogRect.FontSize = 24;
dialogRect.Visible = false;
}
public static void TypeNextChar()
{
// messageCount is the 1-based position of the next character. For "Hi": the first tick appends 'H'
// and count becomes 2; the second tick appends 'i', count equals the length so the timer stops,
// and count becomes 3.
dialogRect.Text = dialogRect.Text+messages[messageNum][messageCount - 1];
if (messageCount == messages[messageNum].Length) messageTimer.Stop();
messageCount++;
}
internal static void EndDialogue()
{
dialogRect.Visible = false;
messageTimer.Stop();
isDialogue = false;
}
}
public partial class BattleEntity
{
internal int hp;
internal int attackDmg;
internal int agility;
internal int actionPoint;
internal int delay;
internal bool isDeath;
public virtual void Destroy()
{
}
public virtual void Damage(int Dmg)
{
}
public virtual void Attack(BattleEntity E)
{
}
public int GetDelay
{
  get
{
return delay;
}
}
public int GetHP
{
  get
{
return hp;
}
}
/// <summary>
/// Each call adds agility, and reaching 10 spends 10 for one action. With agility 3 the points go
/// 3, 6, 9, 12, so the fourth call grants an action and leaves 2. A call grants at most one action,
/// and dead entities never gain points.
/// </summary>
public bool AddAction()
{
bool granted = false;
if (!isDeath)
{
actionPoint += agility;
if (actionPoint >= 10)
{
actionPoint -= 10;
granted = true;
}
}
return granted;
}
static BattleEntity()
{
}
}
public partial class ShadowPainter
{
public Enemy Owner;
public int yOffset;
public ShadowPainter(int _yOffset)
{
yOffset = _yOffset;
}
public void DrawShadows()
{
var pos = Owner.Sprite.Pos;
// The shadow sits 65 left of the sprite position and Height/2 minus yOffset below it. The circle
// uses a fixed 45 instead and stays hidden until Select.
Owner.ShadowPic = new WPFObjects.PictureWPF(pos.X - 65,pos.Y + Owner.Sprite.Height / 2.0 - yOffset,@"img\enemy\shadow.png");
Owner.CirclePic = new WPFObjects.PictureWPF(pos.X - 65,pos.Y + Owner.Sprite.Height / 2.0 - 45,@"img\enemy\circle.png");
Owner.CirclePic.Visible = false;
}
static ShadowPainter()
{
}
}
public partial class Enemy : BattleEntity
{
internal string name;
internal LSprite Sprite;
internal bool LockThis;
internal WPFObjects.PictureWPF CirclePic;
internal WPFObjects.PictureWPF ShadowPic;
public static Enemy SelectedEnemy;
public void EnsureName()
{
if (string.IsNullOrEmpty(name)) name = "";
}
public Enemy(int x,int y)
{
EnsureName();
// Every constructed Enemy subscribes to global mouse-down; Death and Destroy remove the handler.
WPFObjects.WPFObjects.OnMouseDown += klik;
}
internal void klik(double x,double y,int mb)
{
// Only a left click (mb 1) inside the sprite selects. Selection sets LockThis, so clicking the
// already selected enemy again does nothing.
if (Sprite != null && mb == 1 && Sprite.PtInside(x,y) && ! LockThis)
{
Select();
}
}
public void CreateCircleShadowPics(int yOffset)
{
ShadowPainter painter = new ShadowPainter(yOffset);
// DrawShadows reads Sprite.Pos and Sprite.Height, so subclasses call this only after assigning
// Sprite.
painter.Owner = this;WPFObjects.WPFObjects.Redraw(painter.DrawShadows);
}
public string GetName
{
  get
{
return name;
}
}
public PictureWPF GetCirclePic
{
  get
{
return GetCircle();
}
}
public bool GetDeath
{
  get
{
return isDeath;
}
}
/// <summary>
/// Deselecting the previous enemy first keeps at most one enemy selected with its circle shown.
/// </summary>
public void Select()
{
if (SelectedEnemy != null) SelectedEnemy.Deselect();
CirclePic.Visible=true;
LockThis=true;
SelectedEnemy = this;
}
internal void Death()
{
// Unsubscribing here means a dead enemy can no longer be clicked into selection.
isDeath = true;
WPFObjects.WPFObjects.OnMouseDown -= klik;
Sprite.PlayAnim("Death");
}
public void Deselect()
{
// Works on the static SelectedEnemy, not on this instance, and needs one to be set.
SelectedEnemy.GetCirclePic.Visible = false;
SelectedEnemy.SetLockThis = false;
SelectedEnemy = null;
}
public bool SetLockThis
{
  set
{
LockThis = value;
}
}
public override void Attack(BattleEntity E)
{
// Does nothing if this enemy is dead or the target is at 0 HP or below. Damage is applied before
// the attack animation starts.
if (isDeath || E.GetHP <= 0) return;E.Damage(attackDmg);
Sprite.PlayAnim("Attack");
}
public override void Damage(int Dmg)
{
hp -= Dmg;
if (hp <= 0) Death(); else Sprite.PlayAnim("Hit");
}
public override void Destroy()
{
WPFObjects.WPFObjects.OnMouseDown -= klik;
if (Sprite != null) Sprite.Destroy();
Sprite = null;
if (ShadowPic != null) ShadowPic.Destroy();
ShadowPic = null;
if (CirclePic != null) CirclePic.Destroy();
CirclePic = null;
}
internal PictureWPF GetCircle()
{
return CirclePic;
}
/// <summary>
/// Unlike the (x, y) constructor, this one does not subscribe to mouse-down.
/// </summary>
protected internal Enemy()
{
EnsureName();
}
static Enemy()
{
}
}
public partial class SkeletonEnemy : Enemy
{
internal SkeletonEnemy(int x,int y) : base (x,y)
{
name = "СКЕЛЕТОН";
hp = 9;
attackDmg = 5;
agility = 3;
delay = 2000;
// Hit and Attack return to Idle through their finish callbacks. Death has no callback. Agility 3
// earns an action on every fourth AddAction.
Sprite = new LSprite(x,y,"Idle",LAEngine.LoadSprites(@"enemy\Skeleton\idle", 6));
Sprite.AddAnim("Hit",LAEngine.LoadSprites(@"enemy\Skeleton\hit", 4),160,false,OnHitFinished);
Sprite.AddAnim("Attack",LAEngine.LoadSprites(@"enemy\Skeleton\attack", 10),160,false,OnAttackFinished);
Sprite.AddAnim("Death",LAEngine.LoadSprites(@"enemy\Skeleton\death", 5),160,false,null);
Sprite.PlayAnim("Idle");
CreateCircleShadowPics(40);
}
protected internal void OnHitFinished()
{
Sprite.PlayAnim("Idle");
}
protected internal void OnAttackFinished()
{
Sprite.PlayAnim("Idle");
}
static SkeletonEnemy()
{
}
}
public partial class TreeEnemy : Enemy
{
internal TreeEnemy(int x,int y) : base (x,y)
{
name = "ДРЕВО";
hp = 15;
attackDmg = 4;
agility = 2;
delay = 2000;
Sprite = new LSprite(x,y,"Idle",LAEngine.LoadSprites(@"enemy\Sprout\idle", 4));
Sprite.AddAnim("Hit",LAEngine.LoadSprites(@"enemy\Sprout\hit", 5),160,false,OnHitFinished);
Sprite.AddAnim("Attack",LAEngine.LoadSprites(@"enemy\Sprout\attack", 6),160,false,OnAttackFinished);
Sprite.AddAnim("Death",LAEngine.LoadSprites(@"enemy\Sprout\death", 8),160,false,null);
Sprite.PlayAnim("Idle");
CreateCircleShadowPics(45);
}
protected internal void OnHitFinished()
{
Sprite.PlayAnim("Idle");
}
protected internal void OnAttackFinished()
{
Sprite.PlayAnim("Idle");
}
static TreeEnemy()
{
}
}
public partial class GolemEnemy : Enemy
{
internal GolemEnemy(int x,int y) : base (x,y)
{
name = "ГОЛЕМ <БОСС>";
hp = 30;
attackDmg = 10;
agility = 8;
delay = 2000;
// The Golem uses 120 per frame and passes extra arguments for Idle that the other enemies leave
// out. Agility 8 earns an action on most calls: 8, 16→6 granted, 14→4 granted, and so on.
Sprite = new LSprite(x,y,"Idle",LAEngine.LoadSprites(@"enemy\Golem\idle", 6),120,true);
Sprite.AddAnim("Hit",LAEngine.LoadSprites(@"enemy\Golem\hit", 4),120,false,OnHitFinished);
Sprite.AddAnim("Attack",LAEngine.LoadSprites(@"enemy\Golem\attack", 8),120,false,OnAttackFinished);
Sprite.AddAnim("Death",LAEngine.LoadSprites(@"enemy\Golem\death", 10),120,false,null);
Sprite.PlayAnim("Idle");
CreateCircleShadowPics(45);
}
protected internal void OnHitFinished()
{
Sprite.PlayAnim("Idle");
}
protected internal void OnAttackFinished()
{
Sprite.PlayAnim("Idle");
}
static GolemEnemy()
{
}
}
public partial class BattlePlayer : BattleEntity
{
internal int max_hp;
internal int armor;
public BattlePlayer()
{
// max_hp, hp and armor are read from the save file on every construction. Attack and agility are
// fixed.
var save = new LALoader(@"data/userdata.json");
max_hp = save.GetValue<int>("max_hp");
hp = save.GetValue<int>("hp");
armor = save.GetValue<int>("armor");
attackDmg = 8;
agility = 5;
delay = 250;
}
public override void Attack(BattleEntity E)
{
if (E == null) return;E.Damage(attackDmg);
}
public void AddHP(int val)
{
hp += val;
if (hp > max_hp) hp = max_hp;
}
public override void Damage(int Dmg)
{
// Armor reduces each hit to a minimum of 1: a hit of 5 against armor 3 deals 2, and against armor
// 6 deals 1. HP is clamped at 0, which BattleTurnProcessor tests with == 0.
Dmg = Dmg - armor;
if (Dmg <= 0) Dmg = 1;
hp -= Dmg;
if (hp <= 0) hp = 0;
}
public int GetMaxHP
{
  get
{
return max_hp;
}
}
public int GetDamage
{
  get
{
return attackDmg;
}
}
public int SetGetArmor
{
  get
{
return armor;
}
set
{
armor = value;
}
}
static BattlePlayer()
{
}
}
public partial class UseObject
{
public virtual void Use()
{
}
public virtual void Destroy()
{
}
static UseObject()
{
}
}
public partial struct levelGridRecord
{
public bool CantGet;
public UseObject GridObject;
public static bool operator ==(levelGridRecord a,levelGridRecord b)
{
if (!(a.CantGet == b.CantGet))
return false;
if (!(a.GridObject == b.GridObject))
return false;
return true;
}
public static bool operator !=(levelGridRecord a,levelGridRecord b)
{
if (!(a.CantGet == b.CantGet))
return true;
if (!(a.GridObject == b.GridObject))
return true;
return false;
}
}
public sealed partial class levelGrid
{
public GridCell[] NullBasedArray;
public const int LowerIndex = 0;
public const int UpperIndex = 15;
public levelGrid ()
{
var cnt = 0;
// Every one of the 16 slots is filled, so the indexer never hands back null.
NullBasedArray = new GridCell[16];
while (true)
{
if (cnt >= 16)
break;
NullBasedArray[cnt] = new GridCell();
cnt++;
}
}
/// <summary>
/// Each cell is cloned. Records are copied by value, but their GridObject references stay shared
/// with the source.
/// </summary>
public levelGrid Clone()
{
var Result = new levelGrid();
var n = 0;
while (true)
{
if (n >= 16)
break;
Result.NullBasedArray[n] = this.NullBasedArray[n].Clone();
n++;
}
return Result;
}
/// <summary>
/// Get returns the live cell. Set stores a clone, so later changes to the passed cell do not reach
/// the grid. Since LowerIndex is 0, param is the array index.
/// </summary>
[IndexerName("index")]
internal GridCell this[int param] {
get {
return NullBasedArray[param - LowerIndex];
}
set {
NullBasedArray[param - LowerIndex] = value.Clone();
}
}
public static bool operator ==(levelGrid a,levelGrid b)
{
int i = default;
while (true)
{
if (!(i < 16))
break;
// Comparing clones gives the same result as comparing the cells, because GridCell == compares
// records element by element.
if (a.NullBasedArray[i].Clone() != b.NullBasedArray[i].Clone()) return false;
i++;
}
return true;
}
public static bool operator !=(levelGrid a,levelGrid b)
{
int i = default;
while (true)
{
if (!(i < 16))
break;
if (a.NullBasedArray[i].Clone() != b.NullBasedArray[i].Clone()) return true;
i++;
}
return false;
}
}
public sealed partial class GridCell
{
public const int LowerIndex = 0;
public const int UpperIndex = 26;
/// <summary>
/// Holds 27 records, indices 0 through 26.
/// </summary>
public levelGridRecord[] NullBasedArray = new levelGridRecord[UpperIndex - LowerIndex + 1];
public GridCell Clone()
{
var Result = new GridCell();
// Array.Clone makes a shallow copy: the struct records are copied, and the GridObject references
// point to the same objects.
Result.NullBasedArray = (levelGridRecord[])this.NullBasedArray.Clone();
return Result;
}
public static bool operator ==(GridCell a,GridCell b)
{
int i = default;
while (true)
{
// Loops over a's length and assumes b has at least as many records.
if (!(i < a.NullBasedArray.Length))
break;
if (a.NullBasedArray[i] != b.NullBasedArray[i]) return false;
i++;
}
return true;
}
public static bool operator !=(GridCell a,GridCell b)
{
return !(a == b);
}
}
public partial class ActionQueue
{
public System.Collections.Generic.List<BattleEntity> ActionList;
public ActionQueue(System.Collections.Generic.List<BattleEntity> _ActionList)
{
ActionList = _ActionList;
}
static ActionQueue()
{
}
}
public partial class BattleTurnProcessor
{
public ActionQueue Queue;
public int Index;
/// <summary>
/// Runs once per timer tick and returns early while the player holds the turn. When Index reaches
/// the end of the list, the timer stops and StopTimer is cleared. Otherwise the next interval is
/// set from the current entity's delay (250 for the player, 2000 for enemies). A player entry sets
/// isPlayerTurn, which blocks later ticks until it is cleared. An enemy entry attacks BPlayer,
/// refreshes the HP text, and ends the battle as "Lose" at 0 HP.
/// </summary>
public void ProcessTurn()
{
if (BattleHandler.isPlayerTurn)
return;
if (Index == Queue.ActionList.Count)
{
BattleHandler.ProcessTimer.Stop();
BattleHandler.StopTimer = false;
}
else
{
BattleHandler.ProcessTimer.Interval = Queue.ActionList[Index].GetDelay;
if (Queue.ActionList[Index] is BattlePlayer)
{
BattleHandler.isPlayerTurn = true;
BattleHandler.TurnRect.Text = "ВАШ ХОД";
Index++;
}
else
{
BattleHandler.TurnRect.Text = "ХОД ПРОТИВНИКА";
Queue.ActionList[Index].Attack(LAEngine.BPlayer);
BattleHandler.HpPanel.Text = LAEngine.BPlayer.GetHP + "/" + LAEngine.BPlayer.GetMaxHP;
if (LAEngine.BPlayer.GetHP == 0)
BattleHandler.EndBattle("Lose");
Index++;
}
}
}
static BattleTurnProcessor()
{
}
}
public partial class BattleResultHandler
{
public string Res;
public void EnsureRes()
{
if (string.IsNullOrEmpty(Res)) Res = "";
}
public BattleResultHandler(string _Res)
{
EnsureRes();
Res = _Res;
}
/// <summary>
/// Runs as the "Lose" transition callback, after the delay, once the panel is ready to hide.
/// </summary>
public void ReturnToMenu()
{
LAEngine.CloseLevel();
LAEngine.BPlayer = null;
LAEngine.BgPic.Visible = true;
LAEngine.DrawMainMenu();
}
public void ProcessResult()
{
// "Win" and "Run" notify OnExitBattle and show a transition without a callback. Only "Lose"
// returns to the menu.
if (Res == "Win")
{
if (LAEngine.OnExitBattle != null) LAEngine.OnExitBattle();
Transition.Show("ПОБЕДА",1000);
}
else
if (Res == "Lose")
Transition.Show("ПОРАЖЕНИЕ",1000,ReturnToMenu);
else
if (Res == "Run")
{
if (LAEngine.OnExitBattle != null) LAEngine.OnExitBattle();
Transition.Show("ВЫ СБЕЖАЛИ",1000);
}
// Teardown runs for every Res value, including unrecognised ones. Destroying each enemy removes
// its mouse-down handler before the list and the selection are cleared.
BattleHandler.b_attack.Destroy();
BattleHandler.b_run.Destroy();
BattleHandler.EnemyPanel.Destroy();
BattleHandler.DamagePanel.Destroy();
BattleHandler.ArmorPanel.Destroy();
BattleHandler.HpPanel.Destroy();
BattleHandler.TurnRect.Destroy();
foreach (var enemy in BattleHandler.EnemyList)
{
enemy.Destroy();
}
BattleHandler.EnemyList.Clear();
Enemy.SelectedEnemy = null;
BattleHandler.enemyCount = 0;
LAEngine.CombatPic.Destroy();
}
protected internal BattleResultHandler()
{
EnsureRes();
}
static BattleResultHandler()
{
}
}
}
