using System;
using System.Collections.Generic;
using System.Windows;
using WPFObjects;
using Timers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LAEngine
{
    public delegate void ClickHandler();
    public delegate void AnimCallback();
    public delegate void AnimationCallback();
    public delegate void DialogAction();

    public class CallbackHolder
    {
        public Action Callback;

        public CallbackHolder(Action callback)
        {
            this.Callback = callback;
        }
    }

    public class TimedCallback
    {
        public CallbackHolder callbackHolder;
        public Timer Timer;

        public void OnTimerTick()
        {
            callbackHolder.Callback();         //Invoke выполняет указанный делегат 
            // The timer is stopped after the callback, so each start gives one call.
            Timer.Stop();                      //Останавливает таймер
        }
    }
    
    public class LALoader
    {
        internal string path;
        internal JObject jObj;
        
        // Конструктор с одним аргументом- string
        public LALoader(string path) 
        {
            this.path = path;
            string content = PABCSystem.PABCSystem.ReadAllText(path, System.Text.Encoding.UTF8);
            jObj = JObject.Parse(content);
        }

        public T GetValue<T>(string key)
        {
            // Keys become JSONPath from the root, so "player.hp" is looked up as $.player.hp.
            key = "$." + key;
            T k = default(T);
            JToken token = jObj.SelectToken(key);
            if (token == null) PABCSystem.PABCSystem.Writeln("Такого ключа не существует!");
            else k = token.ToObject<T>();
            return k;
        }

        public void SetValue<T>(string key, T val)
        {
            key = "$." + key;
            JToken j = JToken.FromObject(val);
            JToken token = jObj.SelectToken(key);
            if (token == null) PABCSystem.PABCSystem.Writeln("Такого ключа ",key," не существует!");
            else token.Replace(j);
        }

        public void SaveFile()
        {
            // The whole file is rewritten from the parsed object, so formatting and comments in
            // the original are not kept.
            PABCSystem.PABCSystem.WriteAllText(path, jObj.ToString(), System.Text.Encoding.UTF8);
        }
    }

    // Класс Button предоставляет собой функционал кнопки
    public class Button
    {
        internal PictureWPF pic;
        
        internal bool isClicked;
        internal bool isActive;
        internal string idlePic = "";
        internal string clickPic = "";
        internal string buttonText = "";

        internal void Clicked(double x, double y, int mousebutton)
        {
            // A press of a button other than 1 is ignored only while isClicked is already set.
            if (pic == null || !isActive) return; //Проверяет, видим ли вообще объект и активирован ли он
            if (mousebutton != 1 && isClicked) 
                return; //Если сработала функция изменения не для того состояния кнопки или кнопка расположена выше(относительно экрана) - ничего не делать
            if (LAEngine.PtInside(x,y,pic)) //Если координаты нажатия внутри спрайта кнопки
            {
                isClicked = true;
                // ChangePicture takes pic by ref and may replace it, so the text is applied again
                // afterwards.
                LAEngine.ChangePicture(ref pic, clickPic); //то меняем спрайт кнопки на нажатый
                ApplyText(); //то ставим текст на кнопку
            }
        }

        internal void Process(double x, double y, int mousebutton) // Действие, проиходящее, когда отпускается кнопка
        {
            if (pic == null || !isActive) return; //Проверяет, видим ли вообще объект и активирован ли он
            // Any release while active restores the idle picture, even outside the button.
            LAEngine.ChangePicture(ref pic, idlePic); //Меняет спрайт на идущий по умолчанию
            ApplyText(); //то ставим текст на кнопку
            if (mousebutton != 0) return; //Если отпустили не левую кнопку - нужды нет проверять еще и координаты, ибо код выполняется
            // OnClick fires only for a button-0 release inside the picture after a registered
            // press.
            if (OnClick != null && LAEngine.PtInside(x, y, pic) && isClicked) //если есть обработчик кнопки, Когда кликают и предыдущее состояние кнопки - нажатое, то вызвать обработчик
                OnClick();
            // isClicked is cleared only by a button-0 release.
            isClicked = false;
        }

        internal void ApplyText() //Накладывает текст на кнопку
        {
            // Empty text returns early, so setting Text to "" leaves the previous text on the
            // picture.
            if (buttonText == "" || pic == null) return;
            pic.Text = buttonText;
            pic = LAEngine.ApplyFontSettings(pic) as PictureWPF;
        }

        internal void SetActive(bool t) //Установка состояния активности
        {
            isActive = t;
            string a = clickPic;
            // An inactive button shows the pressed picture, an active one the idle picture.
            if (t) a = idlePic;
            LAEngine.ChangePicture(ref pic, a);
            ApplyText();
        }

        internal void SetText(string t) //Установка текста
        {
            buttonText = t;
            ApplyText();
        }

        public event ClickHandler OnClick; //Обработчик события

        public Button(int x, int y, string idlePic, string clickPic) //Конструктор с 4 аргументами
        {
            isActive = true;
            this.idlePic = "img\\ui\\" + idlePic;
            this.clickPic = "img\\ui\\" + clickPic;
            pic = new PictureWPF(x, y, this.idlePic);
            // The static events keep this button reachable and its handlers running until Destroy
            // unsubscribes.
            WPFObjects.WPFObjects.OnMouseDown += Clicked; //Подписка на событие кнопки мыши(нажатие)
            WPFObjects.WPFObjects.OnMouseUp += Process; //Подписка на событие кнопки мыши(отпускание)
        }

        //Конструктор с 5
        public Button(int x, int y, string text, string idlePic, string clickPic) : this(x,y,idlePic,clickPic)
        {
            Text = text;
        }

        public void Destroy() //Уничтожить кнопку
        {
            // Unsubscribing happens before the null check, so calling Destroy twice is harmless.
            WPFObjects.WPFObjects.OnMouseDown -= Clicked;
            WPFObjects.WPFObjects.OnMouseUp -= Process;
            if (pic == null) return;
            pic.Destroy();
            pic = null;
        }
        
        public string Text {
            get { return buttonText; }
            set { SetText(value);}
        }

        public bool Active {
            get { return isActive; } 
            set {SetActive(value); } //станавливается состояние активности
        }
    }
    
    //Информация об анимациях, чтобы не определять их каждый раз(оптимизация)
    public struct spriteInfo //Хранит информацию об анимации
    {
        public PictureWPF[] frames; //Спрайт с кадрами
        public int speed; //Скорость смены фреймов
        public bool isLoop; //Анимация зациклена
        public AnimCallback AnimProcedure; //Действие, выполняемое после анимации

        public static bool operator ==(spriteInfo a, spriteInfo b)
        {
            // Frames are compared as array references, not frame by frame.
            if (a.frames != b.frames) return false;
            if (a.speed != b.speed) return false;
            if (a.isLoop != b.isLoop) return false;
            if (!ReferenceEquals(a.AnimProcedure, b.AnimProcedure)) return false;
            return true;
        }
        
        public static bool operator !=(spriteInfo a, spriteInfo b)
        {
            if (a.frames != b.frames) return true;
            if (a.speed != b.speed) return true;
            if (a.isLoop != b.isLoop) return true;
            if (!ReferenceEquals(a.AnimProcedure, b.AnimProcedure)) return true;
            return false;
        }
    }

    public class LevelInfo
    {
        public int count;
        public string sname = "";

        public LevelInfo(int _count, string _sname)
        {
            count = _count;
            sname = _sname;
        }
    }

    // Класс спрайта, предоставлящий функционал анимированного спрайта
    public class LSprite
    {
        internal Dictionary<string, spriteInfo> anims; //Список анимации - строки для имен и спрайты для анимации
        internal spriteInfo curAnim; //Текущая анимация

        internal PictureWPF sprite; //Итоговый спрайт
        internal Point position; //Позиция, с которой был создан спрайт
        internal Timer updater; //Обработчик смены фреймов

        internal int frameNum; //Текущий фрейм
        internal int enabledFrame = -1;
        internal bool isVisible = true;
        
        public LSprite(int x, int y, string aname, PictureWPF[] frames) : this(x,y,aname,frames,160,true){} //Конструктор по умолчанию
        //Конструктор: x,y - позиция, aname-название первой(единственной) анимации, frames - спрайт с анимацией, speed - скорость смены фреймов, looped - зациклена ли анимация
        public LSprite(int x, int y, string aname, PictureWPF[] frames, int speed, bool looped)
        {
            // Grid coordinates are multiplied by 48, so x = 3 gives 144.
            position.X = (x*48);
            position.Y = (y*48);
            anims = new Dictionary<string, spriteInfo>();
            AddAnim(aname, frames,speed,looped);
            // The timer is not started and no frame is shown until PlayAnim, so sprite stays null
            // and Width and Height give 0.
            updater = new Timer(100, UpdateFrame);
            SetPos(position);
        }

        // Функции, отвечающие за анимацию

        internal void ChangeSprite() //Функция, меняющая спрайт в окне вывода
        {
            WPFObjects.WPFObjects.Redraw(()=>
            {
                // The previous frame is hidden before the new one is shown, so only one frame is
                // visible at a time.
                if (sprite != null) //Если спрайт есть - то проверяем, видим ли он
                    sprite.Visible = false; //Если спрайт есть - то сделать его невиидимым - иначе все заднии фоны объекта будут остаться
                sprite = curAnim.frames[frameNum]; //Изменить информацию о спрайте
                sprite.Visible = isVisible; //Делаем спрайт видимым, если это разрешено
                Point pos = position; //Получаем ту же позицию объекта
                pos.X += 24; //Сдвигаем спрайт по Х - если этого не сделать, то будет неккоректная отрисовка
                sprite.Center = pos; //Применяем позицию к спрайту
            });
        }
        
        //Обновляет текущий кадр
        internal void UpdateFrame()
        {
            // With 4 frames, indexes 0 to 3 are shown; after 3 a looped animation returns to 0,
            // otherwise the timer stops and AnimProcedure runs once. An empty frames array fails
            // here.
            if (frameNum < curAnim.frames.Length-1) //Проверяем выход за границы(если так - останавливаем таймер)
            {
                frameNum++; //Обновляем кадр
                ChangeSprite();
            }
            else if (curAnim.isLoop)
            {
                frameNum = 0;
                ChangeSprite();
            }
            else
            {
                updater.Stop();
                if (curAnim.AnimProcedure != null)
                    curAnim.AnimProcedure();
            }
        } 

        internal Point GetPos() 
        {
            // Once a frame is shown this returns the centre with the 24 shift included; before
            // that it returns the stored position.
            if (sprite != null) return sprite.Center;
            else return position;
        }

        internal void SetPos(Point pos)
        {
            position = pos;
            // A frame's centre is placed 24 to the right of the stored position, e.g. (144, 96)
            // becomes (168, 96).
            pos.X += 24;
            if (sprite != null) sprite.Center = pos;
        }

        internal int GetWidth()
        {
            int a=0;
            if (sprite != null) a = (int)sprite.Width;
            else PABCSystem.PABCSystem.Writeln("Ширина спрайта не может быть получена!");
            return a;
        }

        internal int GetHeight()
        {
            int a=0;
            if (sprite != null) a = (int)sprite.Height;
            else PABCSystem.PABCSystem.Writeln("Высота спрайта не может быть получена!");
            return a;
        }

        public bool PtInside(double x, double y)
        {
            // curAnim has no frames until PlayAnim has run, so this needs a played animation.
            return LAEngine.PtInside(x,y,curAnim.frames[frameNum]);
        }

        //Добавлет новую анимацию спрайту. Параметры - два аргумента для этого метода(по два - потому что название не зависит. Остальная часть из конструктора(speed etc.))
        public void AddAnim(string aname, PictureWPF[] frames, int speed, bool looped, AnimationCallback AnimProcedure = null)
        {
            var a = new spriteInfo();
            a.frames = frames;
            a.speed = speed;
            a.isLoop = looped;
            // Each call wraps the callback in a new AnimCallback, so two animations given the same
            // method still compare unequal under ==.
            a.AnimProcedure = AnimProcedure != null ? new AnimCallback(AnimProcedure) : null;
            // Dictionary.Add throws on a name that is already used.
            anims.Add(aname, a);
        }

        //Проигрывает выбранную анимацию. aname - имя анимации
        public void PlayAnim(string aname) 
        {
            // Stopping first lets the new interval take effect on a clean start, and frame 0 is
            // shown at once instead of one tick later.
            updater.Stop();
            // An unknown name throws KeyNotFoundException.
            curAnim = anims[aname];
            frameNum = 0;
            updater.Interval = curAnim.speed;
            updater.Start();
            ChangeSprite();
        }
        
        public void Destroy()
        {
            updater.Stop(); //Останавливаем смену фреймов, чтобы уничтоженный спрайт не вызывал AnimProcedure
            foreach (var i in anims.Values)
            {
                foreach (var j in i.frames)
                    j.Destroy();
            }

            anims.Clear();
            // After this, AddAnim and PlayAnim fail because anims is null.
            anims = null;
            
            sprite = null;
        }

        //Позиция
        public Point Pos {
            get { return GetPos(); }
            set { SetPos(value); }
        }

        //Видимость спрайта
        public bool Visible {
            set { 
                // The flag is stored and applied to the shown frame at once, so a finished
                // animation's last frame hides too.
                isVisible = value;
                WPFObjects.WPFObjects.Redraw(() => { if (sprite != null) sprite.Visible = isVisible; });
            }
            get { return isVisible; }
        }

        public int Width { get { return GetWidth(); } }
        public int Height { get { return GetHeight(); } }
    }
}
