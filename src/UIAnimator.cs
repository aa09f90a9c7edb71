using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Аниматор UI-деревьев
/// </summary>
public class UIAnimator : UINode
{
    // Ассоциация нода и анимационных относящихся к нему кривых
    public struct NodeAnimationBinding
    {
        /// <summary>
        /// Resolved lazily from the transform on first Node read.
        /// </summary>
        private UINode m_Node;                                                  // нод
        private Transform m_Transform;                                          // ссылка на трансформер нода
        private List<AnimationCurveInfo> m_Curves;                              // связанные кривые
        private List<AnimationEventInfo> m_Events;                              // связанные события

        /// <summary>
        /// Конструктор ассоциации нода, кривых и событий в анимации
        /// </summary>
        /// <param name="_Transform">Ссылка на трансформер нода</param>
        /// <param name="_Curves">Связанные нодом кривые</param>
        /// <param name="_Events">Связанные нодом события</param>
        public NodeAnimationBinding(Transform _Transform, List<AnimationCurveInfo> _Curves, List<AnimationEventInfo> _Events)
        {
            m_Transform = _Transform;
            m_Curves    = _Curves;
            m_Events = _Events;
            m_Node      = null;
        }

        /// <summary>
        /// трансформер для нода
        /// </summary>
        public Transform Transform
        {
            get { return m_Transform; }
        }

        /// <summary>
        /// Кривые
        /// </summary>
        public List<AnimationCurveInfo> Curves
        {
            get { return m_Curves; }
        }

        /// <summary>
        /// события
        /// </summary>
        public List<AnimationEventInfo> Events
        {
            get { return m_Events; }
            
        }

        /// <summary>
        /// нод
        /// </summary>
        public UINode Node
        {
            get
            {
                // The struct is copied on every read, so the cached node set here may not persist
                // in the original copy.
                if (m_Node.IsNULL()) m_Node = Transform.GetComponent<UINode>();
                return m_Node;
            }
        }

    }

    /// <summary>
    /// Класс, содержащий информацию о выполвняемой анимации
    /// </summary>
    private class UIAnimationClipExecute
    {
        private bool m_Started;                                                 // флаг - анимация запущена
        private bool m_Finished;                                                // флаг - анимация завершена
        /// <summary>
        /// Seconds added to elapsed time, so a positive value starts the clip further in.
        /// </summary>
        private float m_StartOffset;                                            // смещение начала анимации
        /// <summary>
        /// Seconds cut from the clip end; for example a length of 2 and an offset of 0.5 finishes
        /// at 1.5.
        /// </summary>
        private float m_FinishOffset;                                           //смещение конца анимации
        private float m_StartTime;                                              // время старта
        /// <summary>
        /// -1 means no previous sample, so the first sample after a start or loop restart has
        /// nothing to compare against.
        /// </summary>
        private float m_PrevTime;                                               // пред.время
        private List<NodeAnimationBinding> m_Bindings;                          // таблица привязки нода к кривой анимации
        private UINode m_Root;                                                  // рут
        private UIAnimationClip m_Clip;                                         // ссылка на анимационный клип
        private Action m_OnFinish;                                              // коллбэк по завершению
        private Action m_OnStart;                                               // коллбэк при старте
        /// <summary>
        /// Set while more clips wait in the queue, so a looping clip ends at its next wrap instead
        /// of repeating forever.
        /// </summary>
        private bool m_StopAfterLoop = false;                                   // останавливать при следующем повторе
        
        //конструктор выполнения клипа анимации
        public UIAnimationClipExecute(UIAnimationClip _Clip, UINode _Root, Action _OnStart = null, Action _OnFinish = null)
        {
            m_Clip      = _Clip;
            m_Root      = _Root;
            m_OnFinish  = _OnFinish;
            m_OnStart   = _OnStart;
        }

        //конструктор выполнения клипа анимации
        public UIAnimationClipExecute(UIAnimationClip _Clip, UINode _Root, float _StartOffset, float _FinishOffset, Action _OnStart = null, Action _OnFinish = null)
        {
            m_Clip = _Clip;
            m_Root = _Root;
            m_StartOffset = _StartOffset;
            m_FinishOffset = _FinishOffset;
            m_OnFinish = _OnFinish;
            m_OnStart = _OnStart;
        }


        /// <summary>
        /// Ассоциация нода и кривой анимации
        /// </summary>
        public List<NodeAnimationBinding> Bindings
        {
            get
            {
                if (m_Bindings == null)
                {
                    m_Bindings = new List<NodeAnimationBinding>();
                    // Bindings are built once, on first use, from the hierarchy as it is then;
                    // children added later are not bound.
                    if (m_Root.IsNotNULL()) BuildBindings(m_Root.transform, string.Empty);    //строим ассоциации
                }
                return m_Bindings;
            }
        }

        /// <summary>
        /// Остановить анимацию по завершении текущего повтора
        /// </summary>
        public bool StopAfterLoop
        {
            get { return m_StopAfterLoop; }
            set { m_StopAfterLoop = value; }
        }

        /// <summary>
        /// Поиск дельты из старта
        /// </summary>
        public float DeltaTime
        {
            get
            {
                return Time.time - m_StartTime;
            }
        }

        /// <summary>
        /// Завершена ли анимация
        /// </summary>
        public bool Finished
        {
            get { return m_Finished; }
        }

        /// <summary>
        /// Начать исполнение анимации
        /// </summary>
        public void Start()
        {
            // Repeated calls do nothing, so the start time and OnStart fire only once.
            if (m_Started) return;
            
            m_StartTime = Time.time;
            m_PrevTime = -1.0f;
            m_Started = true;

            if (m_OnStart != null) m_OnStart();
        }

        /// <summary>
        /// Завершение анимации
        /// </summary>
        public void Finish()
        {
            // Guard keeps OnFinish to one call, even when StopAll and the natural end both reach
            // it.
            if (m_Finished) return;
            m_Finished = true;
            if (m_OnFinish != null) m_OnFinish();
        }

        public void SampleAt(float _Time, float? _PrevTime = null)
        {
            for (int i = 0; i < Bindings.Count; i++)
            {
                NodeAnimationBinding _Binding = Bindings[i];
                // Skips bindings whose transform was destroyed after the bindings were built.
                if (_Binding.Transform == null) continue;
                
                AnimatorUtillity.Sample(_Binding, _Time, _PrevTime);
            }
        }

        /// <summary>
        /// Осуществление выборки анимации
        /// </summary>
        public void Sample()
        {
            bool finished = false;

            // если анимация не начата, то стартуем
            if (!m_Started)
            {
                Start();
            }

            // подсчет дельтатайма
            float DeltaTime = Mathf.Max(0.0f, this.DeltaTime + m_StartOffset);
            // End of the played range; an offset larger than the length clamps it to 0.
            float SampleTime = Mathf.Max(0.0f, m_Clip.Lenght - m_FinishOffset);

            // если время вышло за старт/финиш, то корректируем
            if (DeltaTime > SampleTime)
            {   // если не ставить - то анимация зациклится
                if (m_Clip.Looping && !m_StopAfterLoop)
                {
                    // Loop restart resets the clock, so the overshoot past the end is dropped
                    // rather than carried into the next cycle.
                    SampleAt(SampleTime, m_PrevTime);
                    m_StartTime = Time.time;
                    m_PrevTime = -1.0f;
                    DeltaTime = this.DeltaTime;
                }
                else
                {
                    // A non-looping clip is sampled exactly at its end, so the last frame is
                    // applied before Finish runs.
                    DeltaTime = SampleTime;
                    finished = true;
                }
            }

            SampleAt(DeltaTime, m_PrevTime);

            m_PrevTime = DeltaTime;

            // Finish runs after the final sample so the OnFinish callback sees the end pose.
            if (finished) Finish();
        }
        
        /// <summary>
        /// построить привязку нода к данным анимации
        /// </summary>
        /// <param name="_Transform">Ссылка на трансформер нода</param>
        /// <param name="_Path">Путь</param>
        private void BuildBindings(Transform _Transform, string _Path)
        {
            if (_Transform == null) return;

            List<AnimationCurveInfo> curves;
            // curves stays null when no curve uses this path.
            m_Clip.Curves.TryGetValue(_Path, out curves);

            List<AnimationEventInfo> events = null;   
            if (m_Clip.Events != null && m_Clip.Events.TryGetValue(_Path, out events))
            {   // Sort by time
                // Events are sorted by time in place in the clip's shared cache list.
                events.Sort((AnimationEventInfo x, AnimationEventInfo y) => { return x.Time.CompareTo(y.Time); });

                // A node with events but no curves still gets a binding, with an empty curve list.
                if (curves == null) curves = new List<AnimationCurveInfo>();
            }

            // Nodes with neither curves nor events get no binding, but their children are still
            // walked.
            if (curves != null)
                m_Bindings.Add(new NodeAnimationBinding(_Transform, curves, events));

            for (int i = 0; i < _Transform.childCount; i++)
            {
                Transform child = _Transform.GetChild(i);
                // The root's children use their bare names; deeper nodes join names with "/",
                // matching the path format of curves and events.
                BuildBindings(child, string.IsNullOrEmpty(_Path) ? child.name : _Path + "/" + child.name);
            }
        }
    }

    
    private Queue<UIAnimationClipExecute> m_ClipQueue = new Queue<UIAnimationClipExecute>(); // очередь клипов
    private UIAnimationClipExecute m_Execute;                                                // проигрывающийся клип
    private float m_StartTime;                                                               // время старта
   

    /// <summary>
    /// Конструктор аниммации UI
    /// </summary>
    public UIAnimator() { }

    /// <summary>
    /// фабричный метод создания
    /// </summary>
    /// <param name="_Group">Родитель</param>
    /// <param name="_ID">Опционально - ID</param>
    /// <param name="_Rect">Прямоугольник</param>
    public static UIAnimator Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIAnimator node = UITools.CreateObject<UIAnimator>(_Group, _ID);
        node.Create(_Rect);
        return node;
    }

    /// <summary>
    /// Создание по Json-овскому представлению
    /// </summary>
    /// <param name="_Parent">Родитель</param>
    [FactoryMethod]
    public static UINode Deserialize(UITreeLoader _Loader, UINode _Parent, Dictionary<string, object> _Json)
    {
        // Name and Rect read from the JSON give the node ID and rectangle.
        UIAnimator _Node = Create(_Parent, _Json.GetJson<string>("Name"), _Json.GetJsonRect("Rect"));
        // извлекаем информацию о заданных в Json-ке анимациях
        Dictionary<string, object> animations = _Json.GetJson<Dictionary<string, object>>("Animations");
        if (animations != null)
        {   // Если список анимаций есть
            Dictionary<string, UIAnimationClip> clips = new Dictionary<string, UIAnimationClip>();
            // Регистрируем в ресурсах
            _Loader.AddAnimations(_Node, clips);
            //для каждой из анимаций пытаемся извлечь информацию о ней и запомнить ее в словаре кэша анимаций
            foreach (KeyValuePair<string, object> keyValue in animations)
                clips.Add(keyValue.Key, _Node.GetAnimationClipFromJson(keyValue.Key, keyValue.Value, _Loader));
        }

        return _Node;
    }


    // текущий клип
    UIAnimationClipExecute Current
    {
        get
        {
            // Moves to the next queued clip when nothing plays or the current one finished; once
            // the queue is empty a finished clip is dropped and null returned.
            if (m_ClipQueue.Count > 0 && m_Execute == null || 
                m_ClipQueue.Count > 0 && m_Execute.Finished || 
                m_Execute != null && m_Execute.Finished)
            {   // Если стоят клипы в очереди и (клипа нету || для клипа есть исполнение || наш клип закончился)
                if (m_ClipQueue.Count > 0) m_Execute = m_ClipQueue.Dequeue(); // Берем из очереди следующий клип
                else m_Execute = null;                                        // удаляем клип
            }

            return m_Execute;
        }
    }
    
    /// <summary>
    /// проиграть клип анимации
    /// </summary>
    /// <param name="_Clip">клип</param>
    /// <param name="_OnStart">коллбэк Старт</param>
    /// <param name="_OnFinish">коллбэк Финиш</param>
    public void PlayQueued(UIAnimationClip _Clip, Action _OnStart = null, Action _OnFinish = null) 
    { 
        PlayQueued(_Clip, 0.0f, 0.0f, _OnStart, _OnFinish); 
    }

    /// <summary>
    /// проиграть клип анимации
    /// </summary>
    /// <param name="_Clip">клип</param>
    /// <param name="_OnStart">коллбэк Старт</param>
    /// <param name="_OnFinish">коллбэк Финиш</param>
    public void PlayQueued(UIAnimationClip _Clip, float _StartOffset, float _FinishOffset, Action _OnStart = null, Action _OnFinish = null)
    {
        // если клипа нет - уходим
        if (_Clip == null)
        {
            Print.LogError("Animation clip is null.");
            return;
        }
       
        // если у тек.отыгрывающегося клипа пустая очередь - выбираем его
        bool first = Current == null;

        // ставим клип в очередь
        m_ClipQueue.Enqueue(new UIAnimationClipExecute(_Clip, this, _StartOffset, _FinishOffset, _OnStart, _OnFinish));
        // если текущего клипа нет - начинаем
        if (first) Update();
    }

    /// <summary>
    /// проиграть клип анимации
    /// </summary>
    /// <param name="_Clip">клип</param>
    /// <param name="_OnStart">коллбэк Старт</param>
    /// <param name="_OnFinish">коллбэк Финиш</param>
    public void Play(UIAnimationClip _Clip, Action _OnStart = null, Action _OnFinish = null) 
    { Play(_Clip, 0.0f, 0.0f, _OnStart, _OnFinish); }

    /// <summary>
    /// проиграть клип анимации
    /// </summary>
    /// <param name="_Clip">клип</param>
    /// <param name="_StartOffset">Старт</param>
    /// <param name="_FinishOffset">Финиш</param>
    /// <param name="_OnStart">коллбэк Старт</param>
    /// <param name="_OnFinish">коллбэк Финиш</param>
    public void Play(UIAnimationClip _Clip, float _StartOffset, float _FinishOffset, Action _OnStart = null, Action _OnFinish = null)
    {
        // если клипа нет - уходим
        if (_Clip == null)
        {
            Print.LogError("Animation clip is null.");
            return;
        }

        // очищаем анимации
        StopAll();
        
        // Play replaces everything: the queue is cleared and the running clip finished (firing its
        // OnFinish) before this clip is queued.
        m_ClipQueue.Enqueue(new UIAnimationClipExecute(_Clip, this, _StartOffset, _FinishOffset, _OnStart, _OnFinish));
        
        // начинаем
        Update();
    }
   
    
    public void Sample(UIAnimationClip _Clip, float _Time)
    {
        // если клипа нет - уходим
        if (_Clip == null)
        {
            Print.LogError("Animation clip is null.");
            return;
        }

        // Time is clamped into 0 to the clip length, so out-of-range values show the first or last
        // frame.
        _Time = Mathf.Clamp(_Time, 0.0f, _Clip.Lenght);

        // очищаем анимации
        StopAll();

        // A one-off execution that is never queued and never started, so no start or finish
        // callbacks run and only the pose is applied.
        UIAnimationClipExecute _Execute = new UIAnimationClipExecute(_Clip, this,null,null);
      
        _Execute.SampleAt(_Time, null);
    }

    /// <summary>
    /// очистка очереди анимаций
    /// </summary>
    public void ClearQueue()
    {
        m_ClipQueue.Clear();
    }

    // остановка всех анимаций
    public void StopAll() 
    { 
        ClearQueue();
        // Finish fires OnFinish of the running clip; the next read of Current then drops it
        // because the queue is empty.
        if (m_Execute != null) 
            m_Execute.Finish(); 
    }

    // проигрывание анимации
    private void Update()
    {
        // если у нас есть текущий клип и данных по нему - сэмплируем
        if (Current != null)
        {
            // With a clip waiting, a looping current clip is told to end at its next wrap so the
            // queue can advance.
            if (m_ClipQueue.Count > 0) Current.StopAfterLoop = true;
            Current.Sample();
        }
    }

    /// <summary>
    /// получить клип анимации по Json-овскому объекту
    /// </summary>
    /// <param name="_Name">Имя</param>
    /// <param name="_Json">Json-объект с информацией о анимации</param>
    /// <param name="_Loader">Лоадер</param>
    UIAnimationClip GetAnimationClipFromJson(string _Name, object _Json, UITreeLoader _Loader)
    {   //JSON object
        Dictionary<string, object> json = _Json as Dictionary<string, object>;
        if (json == null)
        {
            // A non-object animation entry yields a null clip.
            return null;
        }

        // получаем время/зацикленность
        float length = json.GetJson<float>("Length", 0.0f);
        bool looping = json.GetJson<bool>("Looping", false);

        //Кривые
        List<AnimationCurveInfo> curves = new List<AnimationCurveInfo>();
        List<object> jsonCurves = json.GetJson<List<object>>("Curves", null);
        if (jsonCurves != null)
        {   // обходим кривые
            foreach (Dictionary<string, object> jsonCurve in jsonCurves)
            {
                // ключи - остальное пох
                string type = jsonCurve.GetJson<string>("Type");
                string property = jsonCurve.GetJson<string>("PropertyName");
                string path = jsonCurve.GetJson<string>("Path");
                List<object> jsonKeys = jsonCurve.GetJson<List<object>>("Curve");
                // A curve missing a type, property name, path or key list is skipped without an
                // error.
                if (type == null || property == null || jsonKeys == null || path == null)
                    continue;

                AnimationCurve curve = new AnimationCurve();                            // Кривая
                foreach (Dictionary<string, object> jsonKey in jsonKeys)                // Обходим ключи
                {
                    // Missing tangents default to 0; an explicit JSON null becomes an infinite
                    // tangent.
                    object i = jsonKey.GetJson<object>("In", (object)0);
                    object o = jsonKey.GetJson<object>("Out", (object)0);
                    curve.AddKey(new Keyframe(
                        jsonKey.GetJson<float>("Key"),
                        jsonKey.GetJson<float>("Value"),
                        i != null ? (float)Convert.ChangeType(i, typeof(float)) : float.PositiveInfinity,
                        o != null ? (float)Convert.ChangeType(o, typeof(float)) : float.PositiveInfinity
                        ));
                }

                curves.Add(new AnimationCurveInfo(path, type, property, curve));        // Добавляем кривую
            }
        }

        //События
        List<AnimationEventInfo> events = new List<AnimationEventInfo>();
        List<object> jsonEvents = json.GetJson<List<object>>("Events", null);
        if (jsonEvents != null)
        {   // обходим события
            foreach (Dictionary<string, object> jsonEvent in jsonEvents)
            {
                //проверяем корректность - наличие пути к объекту анимации, времени, метода и параметра
                float time = jsonEvent.GetJson<float>("Time", 0.0f);
                string method = jsonEvent.GetJson<string>("Method");
                string path = jsonEvent.GetJson<string>("Path");
                object parameter = jsonEvent.GetJson<object>("Parameter", null);
                // Events without a method or path are skipped; a missing time defaults to 0.
                if (method == null || path == null)
                    continue;
                
                // если метод - смена изображения - то прелоадим спрайт
                if (method == "ChangeSprite")
                {
                    // ChangeSprite wait string without {}
                    if (parameter is string) parameter = Utility.StringFormat((parameter as string), _Loader.BaseUrl);
                    _Loader.PreloadSprite(parameter as string);  // Prefetch sprites
                }

                events.Add(new AnimationEventInfo(time, path, method, parameter));
            }
        }

        return new UIAnimationClip(curves.ToArray(), length, events.ToArray(), looping) { Name = _Name };
    }
}
