// Stand-in for the game's own classes, which are not rebuilt here: only the members that the
// plug-in, the example and the tests call.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class Sign : MonoBehaviour
{
    public Text m_textWidget;
    public int m_characterLimit = 50;
    private string m_text = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetText(string text)
    {
        m_text = text;
        UpdateText();
    }

    public string GetText() => m_text;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateText()
    {
        m_textWidget.text = m_text;
    }
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update() { }
}

public class Container : MonoBehaviour
{
    private readonly Inventory m_inventory = new Inventory();

    public Inventory GetInventory() => m_inventory;
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
}

public class ItemDrop : MonoBehaviour
{
    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack;

        public class SharedData
        {
            public string m_name;
        }
    }
}

// Translations are not rebuilt: a text is shown as written.
public class Localization
{
    public static Localization instance { get; } = new Localization();

    public string Localize(string text) => text;
}

public class ZNetScene
{
    public static ZNetScene instance { get; } = new ZNetScene();
    public List<GameObject> m_prefabs = new List<GameObject>();

    public GameObject GetPrefab(string name) => m_prefabs.Find(prefab => prefab.name == name);
}

// There is no network here: every view is valid.
public class ZNetView : MonoBehaviour
{
    public bool IsValid() => true;
}
