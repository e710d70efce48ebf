// The start: does the host's part (loader, engine frame, game world) and prints what the sign shows.
// Arguments in order: "D:Name=N,Name=N" places a chest at distance D holding those stacks ("D:" an
// empty one); any other argument is written on the sign.
using System;
using System.Globalization;
using Sign_Items;
using UnityEngine;
using UnityEngine.UI;

ZNetScene.instance.m_prefabs.Add(MakeSign("sign").gameObject);
new GameObject("BepInEx").AddComponent<NewSignMod>();
Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
Sign sign = MakeSign("piece_sign");
Player.m_localPlayer.Update();

foreach (string arg in args)
{
    string[] chest = arg.Split(':', 2);
    if (chest.Length == 2 && float.TryParse(chest[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float distance))
    {
        PlaceChest(distance, chest[1]);
        continue;
    }
    sign.SetText(arg);
    sign.UpdateText();
    Console.WriteLine(sign.m_textWidget.text);
    Console.WriteLine($"text {Name(sign.m_textWidget.color)}, board {Name(sign.GetComponentInChildren<MeshRenderer>().material.color)}, " +
        $"font {sign.m_textWidget.font.name}, scale {sign.transform.localScale}");
}

static Sign MakeSign(string name)
{
    GameObject signObject = new GameObject(name);
    Sign sign = signObject.AddComponent<Sign>();
    sign.m_textWidget = signObject.AddComponent<Text>();
    sign.m_textWidget.font = new Font { name = "Default" };
    sign.m_textWidget.material = new Material(new Shader());
    GameObject board = new GameObject("board");
    board.transform.parent = signObject.transform;
    board.AddComponent<MeshRenderer>().material = new Material(new Shader()) { mainTexture = new Texture(), color = Color.white };
    return sign;
}

// The chest's collider sits two levels below it, on layer "piece".
static void PlaceChest(float distance, string stacks)
{
    GameObject chest = new GameObject("piece_chest_wood");
    chest.transform.position = new Vector3(distance, 0f, 0f);
    Container container = chest.AddComponent<Container>();
    chest.AddComponent<ZNetView>();
    GameObject model = new GameObject("model");
    model.transform.parent = chest.transform;
    GameObject hit = new GameObject("collider") { layer = LayerMask.NameToLayer("piece") };
    hit.transform.parent = model.transform;
    hit.transform.position = chest.transform.position;
    hit.AddComponent<Collider>();
    foreach (string stack in stacks.Split(',', StringSplitOptions.RemoveEmptyEntries))
    {
        string[] item = stack.Split('=');
        container.GetInventory().GetAllItems().Add(new ItemDrop.ItemData { m_shared = { m_name = item[0] }, m_stack = int.Parse(item[1]) });
    }
}

static string Name(Color color) => color == Color.black ? "black" : color == Color.white ? "white" : color.ToString();
