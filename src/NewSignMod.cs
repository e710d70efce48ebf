/*
 * Turns in-game signs whose text begins with "/items" into live displays of chest contents, and
 * restores them when their text is set to "/stop". Awake reads three config values and, only if
 * the mod is enabled, applies every Harmony patch in the assembly. The Player.Update postfix
 * copies the stock sign prefab's text material, font and mesh texture the first time a local
 * player exists. The Sign.UpdateText postfix registers matching signs in a shared static list,
 * styles them for day or night, and rewrites their text with summed item counts. The Sign.SetText
 * postfix uses those copied values to undo the styling.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using System.Reflection;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace Sign_Items
{
    [BepInPlugin("Sign_Config", "ItemSigns", "2.0.0")]
    public class NewSignMod : BaseUnityPlugin
    {
        /// <summary>
        /// Shared by the UpdateText and SetText patches: membership here, not the sign's current
        /// text, decides whether a sign is redrawn as an item list, and a sign stays until "/stop"
        /// removes it or it is destroyed.
        /// </summary>
        private static List<Sign> SignList = new List<Sign>();
        /// <summary>
        /// These three are filled by PlayerPatch from the sign prefab and stay null until a local
        /// player has run Update once.
        /// </summary>
        private static Material Oldtext;
        private static Font Oldfont;
        private static Texture OldMeshTexture;
        private static ConfigEntry<bool> Mod_Enabled;
        private static ConfigEntry<float> DetectChestRange;
		private static ConfigEntry<float> DetectPlayerRange;

		void Awake()
        {
            Mod_Enabled = Config.Bind("General", "Mod_Enable", true, "Enable/Disable mod");
			DetectChestRange = Config.Bind("General", "Chest_Detection_Range", 5f, "Detect Chest Range");
			DetectPlayerRange = Config.Bind("General", "Player_Detection_Range", 16f, "Detect Player Range");

			// Mod_Enable is read only here, so changing it has no effect until Awake runs again;
			// when false no patch is applied and signs behave as in the base game.
			if (Mod_Enabled.Value)
            {
                new Harmony("Sign_Config").PatchAll(Assembly.GetExecutingAssembly());
            }
        }

        [HarmonyPatch(typeof(Sign), nameof(Sign.UpdateText))]
        public static class Textupdate
        {
            private static void Postfix(Sign __instance)
            {
                Player localPlayer = Player.m_localPlayer;

                // Any text starting with "/items" passes, including "/items night", so a night
                // sign is first styled here and then overridden by the next block.
                if ((__instance.GetText().StartsWith("/items") || __instance.GetText().StartsWith("/items day")) && localPlayer != null)
                {
                    // Signs destroyed since (unloaded with their area) are dropped first.
                    SignList.RemoveAll(sign => !sign);
                    if (!SignList.Contains(__instance))
                    {
                        SignList.Add(__instance);
                    }
                    __instance.m_textWidget.material = Oldtext;
                    __instance.m_textWidget.font.material.mainTexture.filterMode = FilterMode.Trilinear;
                    __instance.m_textWidget.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
                    __instance.m_textWidget.color = Color.black;
                    // The character limit doubles as a mode flag: 1000 lists the nearest chest
                    // only, 999 lists every chest in range; for example "/items all" ends at 999.
                    __instance.m_characterLimit = 1000;
                    __instance.m_textWidget.text = "...";
                    // The day look puts the default UI texture, tinted white, behind black text.
                    MeshRenderer meshRenderer = __instance.GetComponentInChildren<MeshRenderer>();
                    meshRenderer.material.mainTexture = Image.defaultGraphicMaterial.mainTexture;
                    meshRenderer.material.color = Color.white;
                    if (__instance.GetText().Contains(" all"))
                    {
                        __instance.m_characterLimit = 999;
                    }
                }
				// The night look reverses the colours: white text on the stock mesh texture tinted
				// black.
				if (__instance.GetText().StartsWith("/items") && __instance.GetText().Contains("night") && localPlayer != null)
				{
					if (!SignList.Contains(__instance))
					{
						SignList.Add(__instance);
					}
					__instance.m_textWidget.material = Image.defaultGraphicMaterial;
					__instance.m_textWidget.font.material.mainTexture.filterMode = FilterMode.Trilinear;
					__instance.m_textWidget.color = Color.white;
					__instance.m_textWidget.material.color = Color.white;
					__instance.m_textWidget.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
					__instance.m_characterLimit = 1000;
					__instance.m_textWidget.text = "...";
					MeshRenderer meshRenderer = __instance.GetComponentInChildren<MeshRenderer>();
					meshRenderer.material.mainTexture = OldMeshTexture;
					meshRenderer.material.color = Color.black;
					if (__instance.GetText().Contains(" all"))
					{
						__instance.m_characterLimit = 999;
					}
				}
				// Runs on every UpdateText for registered signs, so the list is rebuilt each time
				// the game refreshes the sign.
				if (SignList.Contains(__instance) && localPlayer != null)
                {
                    Container closestContainer = null;
                    __instance.transform.localScale = new Vector3(1f, 1f, 1f);
                        __instance.m_textWidget.resizeTextMaxSize = 20;
                        __instance.m_textWidget.verticalOverflow = VerticalWrapMode.Truncate;
                        __instance.m_textWidget.alignment = TextAnchor.MiddleCenter;
                        __instance.m_textWidget.fontStyle = FontStyle.Bold;

                    // Chests are searched around the sign, not the player, within
                    // Chest_Detection_Range (default 5).
                    var areanear = GetNearbyContainers(__instance.transform.position);
                    __instance.m_textWidget.text = areanear.Count == 0 ? "No chest near" : "Items :\n";

                    // Items are listed only while the local player is within
                    // Player_Detection_Range (default 16) of the sign; a player 20 units away sees
                    // just the "Items :" header.
                    if (areanear.Count > 0 && Vector3.Distance(localPlayer.transform.position, __instance.transform.position) <= DetectPlayerRange.Value)
                    {
                        __instance.m_textWidget.alignByGeometry = true;
                        __instance.m_textWidget.resizeTextMaxSize = 5;
                        __instance.m_textWidget.fontStyle = FontStyle.Bold;
                        __instance.m_textWidget.alignment = TextAnchor.MiddleCenter;
                        __instance.m_textWidget.verticalOverflow = VerticalWrapMode.Overflow;
                        __instance.m_textWidget.horizontalOverflow = HorizontalWrapMode.Overflow;
                        __instance.transform.localScale = new Vector3(2.6f, 5f, 1f);
                        // areanear is non-empty here, so GetClosestChest returns a chest rather
                        // than null.
                        closestContainer = GetClosestChest(__instance.transform.position, areanear.ToArray());

                        List<ItemDrop.ItemData> AllItems = closestContainer.GetInventory().GetAllItems();

                        List<string> ItemList = new List<string>();
                        List<int> StackList = new List<int>();

                        {
                            if (__instance.m_characterLimit == 1000)
                            {
                                foreach (var item in AllItems)
                                {
                                    // Names are compared after localization, so stacks whose
                                    // display names match are summed into one entry.
                                    string name = Localization.instance.Localize(item.m_shared.m_name);
                                    // New names stop once 14 distinct names exist, which is the most
                                    // the two-column layout below can show (7 rows of 2); stacks of
                                    // names already listed are still added.
                                    if (ItemList.Count == 14 && !ItemList.Contains(name)) { continue; }
                                    if (!ItemList.Contains(name))
                                    {
                                        ItemList.Add(name);
                                        StackList.Add(item.m_stack);
                                    }
                                    else
                                    {
                                        StackList[ItemList.IndexOf(name)] += item.m_stack;
                                    }
                                }
                            }
                            else
                            {
                                foreach (var containers in areanear)
                                {
                                    foreach (ItemDrop.ItemData item in containers.GetInventory().GetAllItems())
                                    {
                                        string name = Localization.instance.Localize(item.m_shared.m_name);
                                        // The same 14-name rule, across every chest in range.
                                        if (ItemList.Count == 14 && !ItemList.Contains(name)) { continue; }
                                        if (!ItemList.Contains(name))
                                        {
                                            ItemList.Add(name);
                                            StackList.Add(item.m_stack);
                                        }
                                        else
                                        {
                                            StackList[ItemList.IndexOf(name)] += item.m_stack;
                                        }
                                    }
                                }
                            }
                        }
                        string text_formated = null;
                        for (int k = 0; k < ItemList.Count; k++)
						{
                            string righttxt = null;
                            // StackList always has one entry per ItemList name; up to 7 names
                            // print one per line as "Name: count".
                            if (StackList.Count <= 7)
						    {
								   text_formated = text_formated + $"{ItemList[k]}: {StackList[k]}\n" ;
							}
						else
						{
                            // Two-column layout: row k shows item k on the left and item k+7 on
                            // the right, names cut to 13 characters; with 9 names, rows 0 and 1
                            // get right-hand entries (items 7 and 8) and rows 2 to 6 do not.
                            if (ItemList[k].Length > 13) { ItemList[k] = ItemList[k].Substring(0, 13); }
                            if (k + 7 < StackList.Count){
                            if (ItemList[k + 7].Length > 13) { ItemList[k + 7] = ItemList[k + 7].Substring(0, 13); }
                            righttxt = $"{ItemList[k+7]} {StackList[k+7]}";
                           }
							// Iterations with k of 7 or more only truncate names already printed
							// on the right, adding no row.
							if (k < 7) {
									// Padding is 14 minus the name's length, so a 13-character
									// name gets one space before the right column.
									text_formated = text_formated + $"{ItemList[k]} {StackList[k]}{new string(' ', 14 - ItemList[k].Length)}{righttxt}\n";
							}
						}												      
						}
                        // text_formated stays null only when the chosen chests hold no items,
                        // which switches the sign back to the compact truncated layout.
                        if (text_formated == null) { text_formated = "No Items"; __instance.m_textWidget.verticalOverflow = VerticalWrapMode.Truncate;
                            __instance.m_textWidget.alignment = TextAnchor.MiddleCenter; } else { __instance.m_textWidget.resizeTextMaxSize = 1; }
						__instance.m_textWidget.text = $"Items :\n" + text_formated;
                    }
				}

			}
        }

        [HarmonyPatch(typeof(Sign), nameof(Sign.SetText))]
        public static class InitSign
        {
            /// <summary>
            /// Only the exact text "/stop" triggers the reset; any other text leaves the sign's
            /// registration and styling unchanged.
            /// </summary>
            private static void Postfix(Sign __instance, string text)
            {
                if (text == "/stop")
                {
                    if (SignList.Contains(__instance))
                    {
                        SignList.Remove(__instance);
                    }
                    __instance.transform.localScale = new Vector3(1f, 1f, 1f);
                    __instance.m_characterLimit = 50;
                    MeshRenderer meshRenderer = __instance.GetComponentInChildren<MeshRenderer>();
                    meshRenderer.material.mainTexture = OldMeshTexture;
                    meshRenderer.material.color = Color.white;
                    __instance.m_textWidget.material = Oldtext;
                    __instance.m_textWidget.font = Oldfont;
                    __instance.m_textWidget.resizeTextMaxSize = 20;
                    __instance.m_textWidget.verticalOverflow = VerticalWrapMode.Truncate;
                    __instance.m_textWidget.horizontalOverflow = HorizontalWrapMode.Wrap;
                    __instance.m_textWidget.alignment = TextAnchor.MiddleCenter;
                    __instance.m_textWidget.fontStyle = FontStyle.Normal;
                    // This nested SetText runs this postfix again with "...", which does not match
                    // "/stop", so it does not recurse further.
                    __instance.SetText("...");
                }
            }
        }

        [HarmonyPatch(typeof(Player), "Update")]
        public static class PlayerPatch
        {
            /// <summary>
            /// Runs on every player's Update, but the Unity null check on Oldfont limits the
            /// capture to the first call made while a local player exists.
            /// </summary>
            private static void Postfix(Player __instance)
            {
                if (!Oldfont && Player.m_localPlayer)
                {
                    GameObject signObject = ZNetScene.instance.GetPrefab("sign");
                    Sign signComponent = signObject.GetComponentInChildren<Sign>(true);
                    // A new material is built and its properties copied, so later edits to Oldtext
                    // do not change the prefab's own material.
                    Oldtext = new Material(signComponent.m_textWidget.material.shader);
                    Oldtext.CopyPropertiesFromMaterial(signComponent.m_textWidget.material);
                    Oldfont = signComponent.m_textWidget.font;
                    MeshRenderer meshrenderer = signComponent.GetComponentInChildren<MeshRenderer>(true);
                    OldMeshTexture = meshrenderer.material.mainTexture;
                }
            }
        }

        /// <summary>
        /// Finds chests whose colliders on the "piece" layer overlap a sphere around center, with
        /// negative range settings clamped to a zero radius.
        /// </summary>
        public static List<Container> GetNearbyContainers(Vector3 center)
        {
            try
            {
                List<Container> list = new List<Container>();
                Collider[] array = Physics.OverlapSphere(center, Mathf.Max(DetectChestRange.Value, 0f), LayerMask.GetMask("piece"));

                foreach (Collider collider in array)
                {
                    // The chest component is looked for two levels above each collider; colliders
                    // without that hierarchy yield null and are skipped.
                    Container chest = collider.transform.parent?.parent?.gameObject?.GetComponent<Container>();
                    // Chests whose network view is missing or invalid are skipped.
                    if (chest == null || chest.GetComponent<ZNetView>()?.IsValid() != true)
                    {
                        continue;
                    }
                    if (chest?.transform?.position != null
                        && (chest.name.StartsWith("piece_chest") || chest.name.StartsWith("Container"))
                        && chest.GetInventory() != null)
                    {
                        list.Add(chest);
                    }
                }
                return list;
            }
            catch
            {
                // Any exception yields an empty list, which the sign shows as "No chest near".
                return new List<Container>();
            }
        }
        /// <summary>
        /// Linear scan for the smallest distance; the strict comparison keeps the earlier chest on
        /// ties, and an empty array returns null.
        /// </summary>
        private static Container GetClosestChest(Vector3 currentpos, Container[] chests)
        {
            Container closestChest = null;
            float shortestDistance = Mathf.Infinity;

            foreach (var chest in chests)
            {
                float distance = Vector3.Distance(chest.transform.position, currentpos);

                if (distance < shortestDistance)
                {
                    closestChest = chest;
                    shortestDistance = distance;
                }
            }
            return closestChest;
        }
    }
}
