/*
 * Picks one TableSetup from the screen aspect or the HD flag, then lays out the table from it:
 * trays, five chairs and their pay places, the loaded table mesh, offsets and scales of the board
 * objects, a roulettist offset and a render queue. Init should run once; afterwards ActiveConfig
 * is set and is read by the later setup steps and by TableAnimationManager. Serialize dumps this
 * object's transform hierarchy as JSON.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TableConfig : MonoBehaviour
{

    /// <summary>
    /// Needs at least five entries, since InitActiveSetup indexes 0 to 4.
    /// </summary>
    [SerializeField]
    private TableSetup[] m_SetupList;

    [SerializeField]
    private Transform[] m_BankStaticPlaces = null;

    public TableSetup ActiveConfig
    {
        get;
        private set;
    }

    public Transform[] StaticChipsPlaces
    {
        get
        {
            return m_BankStaticPlaces;
        }
    }

    private Roulette m_Roulette;

    /// <summary>
    /// Added to the measured aspect before the threshold tests, so ratios up to 0.05 under a
    /// threshold still select the wider setup.
    /// </summary>
    private const float ASPECT_DETECT_DELTA = 0.05f; //round aspect up 

    public void Init(Roulette _Roulette)
    {
        m_Roulette = _Roulette;
        // InitActiveSetup must run first, since every later step reads ActiveConfig.
        InitActiveSetup();

        SetupTrays(m_Roulette);
        SetupChairs(m_Roulette);
        SetUpTableMesh();
        SetUpTransform(); // We don't have any prefabs with different transforms - so we just move whole table

        SetupAmericanRoulettist();
        SetupMaterialQueues();
    }

    public string Serialize()
    {
        return ToJSON(transform);
    }

    private void SetupMaterialQueues()
    {
        GameObject leaves = GameObject.Find("Palm_01_Leafs");

        if (leaves != null)
        {
            // Changes the render queue on the shared material, so every renderer using that
            // material is affected.
            leaves.GetComponent<Renderer>().sharedMaterials[0].renderQueue = 3006;
        }   
        else
        {
            Print.LogError("Can't find Palm_01_Leafs!");
        }
    }

    private void SetupTrays(Roulette _Roulette)
    {
        foreach (var tray in ActiveConfig.OpponentsTrays)
        {
            tray.Init(_Roulette);
            tray.gameObject.SetActive(true);
        }
            

        ActiveConfig.OwnChipTray.Init(_Roulette);
        ActiveConfig.OwnChipTray.gameObject.SetActive(true);
    }

    private void SetupChairs(Roulette _Roulette)
    {
        List<GUIChair> l_Chairs = new List<GUIChair>();
        // Chairs are looked up under Chairs/<ConfigName> as children named 0 to 4; a missing one
        // makes Find return null and the GetComponent call throw.
        var parent = transform.Find("Chairs").Find(ActiveConfig.ConfigName);

        for (int i = 0; i < 5; i++)
        {
            l_Chairs.Add(parent.Find("" + i).GetComponent<GUIChair>());
        }
       
        ActiveConfig.Chairs = l_Chairs.ToArray();;
        List<Transform> l_PayPlaces = new List<Transform>();
        foreach (var chair in ActiveConfig.Chairs)
        {
            chair.Init(_Roulette);
            chair.gameObject.SetActive(true);
            l_PayPlaces.Add(chair.PayPlace);
        }

        // PayPlaces[i] is the pay place of Chairs[i].
        ActiveConfig.PayPlaces = l_PayPlaces.ToArray();
    }

    /// <summary>
    /// Offsets are added to current positions, so each call shifts the objects again, while scales
    /// are assigned. The History object and its buttons move with the TabloNum offset.
    /// </summary>
    private void SetUpTransform()
    {
        m_Roulette.Tablo.transform.parent.localScale = ActiveConfig.TabloConfig.Scale;
        m_Roulette.GetConfig().Cells.transform.parent.localScale = ActiveConfig.TabloConfig.Scale;
       
        m_Roulette.Tablo.transform.parent.position += ActiveConfig.TabloConfig.Offset;
        m_Roulette.GetConfig().Cells.transform.parent.position += ActiveConfig.TabloConfig.Offset;

        m_Roulette.GetConfig().TapViewVoice.transform.parent.transform.position += ActiveConfig.VoiceConfig.Offset;
        m_Roulette.TabloVoice.transform.position += ActiveConfig.VoiceConfig.Offset;
        m_Roulette.TabloVoice.transform.localScale = ActiveConfig.VoiceConfig.Scale;
        m_Roulette.TabloNum.transform.localScale = ActiveConfig.NumConfig.Scale;
        m_Roulette.TabloNum.transform.position += ActiveConfig.NumConfig.Offset;

        m_Roulette.History.transform.position += ActiveConfig.NumConfig.Offset;
        foreach(GameObject bt in m_Roulette.History.GetHistoryButtons())
        {
            bt.transform.position += ActiveConfig.NumConfig.Offset;
        }
    }

    private void SetupAmericanRoulettist()
    {
        var roulettist = transform.parent.Search("AmericanRoulettist");
        roulettist.transform.position += ActiveConfig.AmericanRoulettist.Offset;
    }

    private void SetUpTableMesh()
    {
        // Loads Prefabs/<TableModelResource>, instantiates it and parents the copy under the
        // Roulette's ModelsRoot.
        string resource = string.Format("Prefabs/{0}", ActiveConfig.TableModelResource);
        Print.Log("Loading table mesh prefab from: " + resource);
        var objTable = ResourceManager.Load(resource);

        if (objTable != null)
            ActiveConfig.TableModel = (Instantiate(objTable) as GameObject).transform;
        else
            Print.LogError("Couldn't load table mesh prefab!");

        ActiveConfig.TableModel.gameObject.SetLayer(m_Roulette.ObjectsLayer, true);
        ActiveConfig.TableModel.parent = m_Roulette.ModelsRoot;
    }

    /// <summary>
    /// Example: 1920×1080 gives 1.778 + 0.05 = 1.828, above 1.775, so setup 1; 1024×768 gives
    /// 1.383, setup 3; 3:2 gives 1.55, setup 0. The HD flag wins over any aspect and picks setup 4.
    /// </summary>
    private void InitActiveSetup()
    {
        float aspect =  UICamera.ScreenRect.width / UICamera.ScreenRect.height;

        Print.Log(string.Format("Aspect: {0}", aspect));
        aspect += ASPECT_DETECT_DELTA;

        if (AppConfig.IS_HD)
        {
            Print.Log("Use HD table config");
            ActiveConfig = m_SetupList[4];
        }
        else if (aspect > 2.1653333f)
        {
            Print.Log("Use iPhone X table config");
            ActiveConfig = m_SetupList[2];
        }
        else if (aspect > 1.775f)
        {
            Print.Log("Use wide aspect");
            ActiveConfig = m_SetupList[1];
        }
        else if (aspect > 1.5f)
        {
            Print.Log("Use 3:2 aspect");
            ActiveConfig = m_SetupList[0];
        }
        else
        {
            Print.Log("Use 4:3 aspect");
            ActiveConfig = m_SetupList[3];
        }
    }

    //JSON serialization routines

    private string ToJSON(Transform _T)
    {
        return MiniJSON.Serialize(TransformData(_T));
    }

    /// <summary>
    /// Recursive: each node holds its name, local x, y and z as strings in the "#.00" format (1.234
    /// gives "1.23", 0.5 gives ".50"), and its children under "childs" in child order.
    /// </summary>
    private Hashtable TransformData(Transform _T)
    {
        Hashtable map = new Hashtable();
        map["name"] = _T.name;
        map["x"] = _T.localPosition.x.ToString("#.00");
        map["y"] = _T.localPosition.y.ToString("#.00");
        map["z"] = _T.localPosition.z.ToString("#.00");

        ArrayList childs = new ArrayList();
        foreach (Transform t in _T)
        {
            childs.Add(TransformData(t));
        }

        map["childs"] = childs;
        return map;
    }

    //Nested class to store config
    [System.Serializable]
    public class TransformTweak
    {
        public Vector3 Offset = Vector3.zero;
        public Vector3 Scale = Vector3.one;

    }

    /// <summary>
    /// Static and AnimationPhase are read by TableAnimationManager to pin an actor at
    /// AnimationPhase × clip length; Offset and Scale are applied by SetUpTransform.
    /// </summary>
    [System.Serializable]
    public class MeshConfig
    {
        public bool Static;
        public float AnimationPhase;
        public Vector3 Offset =     Vector3.zero;
        public Vector3 Scale =      Vector3.one;
    }

    [System.Serializable]
    public class TableSetup
    {
        public string ConfigName;
        public Transform TableModel;
        public string TableModelResource;
        public string WheelModelResource;
        public string CameraAnimationPrefix;
        public Transform NotWinChipsPlace;
        public Transform PlayerWinChipsCollectPlace;
        public Transform OwnWinPlace;
        public GUIChipTray OwnChipTray = null;
        public GUIChipTray[] OpponentsTrays = null;
        public int MaxChipNumInTray;

        /// <summary>
        /// Filled at runtime by SetupChairs, so it is kept out of serialization.
        /// </summary>
        [System.NonSerialized]
        public Transform[] PayPlaces;

        public ChipAnimator.BankPlaceDesc[] LoseStacks;
        public Transform  BetsInfoButtonPlaceFrench;
        public Transform BetsInfoButtonPlaceOther;
        public Vector2 BetsInfoOffset;
        public Vector2 BetsInfoScale = Vector2.one;
        public MeshConfig TabloConfig;
        public MeshConfig NumConfig;
        public MeshConfig VoiceConfig;
        public MeshConfig AmericanRoulettist;
        public GUIChair[] Chairs = null;
        public TransformTweak PlayAreaTweak= null;
        public Vector2 ChairButtonsOffset;

    }

}
