/*
 * Builds the "Loading" and "Main" scenes, plus a reset scene for any other name. Each scene comes
 * from a code-defined layout plus the matching GameData scene entries. Build first creates objects
 * and components at every path, recording top-level game components and cameras in m_Placed. Then
 * it applies field values and runs FillAll, which fills each game component once and repeats until
 * no new components appear. An unset field prefers a placed component of its exact type, then one
 * on the owner or an ancestor, then a new child. m_Placed, m_Filled and m_KeepActive persist
 * across builds. GameData also uses Child, Add and Blank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The scene builder: does what Unity's scene files do for the scenes "Loading", "Main" and
    /// "ResetScene". Each scene is a layout in GameData's "scene" format (GameObject path from a root →
    /// component type → serialized fields; "GameObject" sets tag, layer and active) holding the
    /// project's real components; GameData.json's "scene" entries whose root belongs to the scene
    /// (unknown roots go to Main) are applied on top. Then one reflection filler completes every
    /// component as a scene would have it wired: an unset serialized field of a component type refers
    /// to the component of exactly that type placed by a layout path (of at most two segments) or found
    /// above it, else to a new
    /// child GameObject named after the field (popups go directly under uiRoot, fields named *prefab*
    /// become templates under the inactive "Prefabs" root); a GameObject/Transform field gets a child;
    /// lists of components get one child (or every placed one); art gets a blank placeholder named
    /// after the field; a data asset field gets the only asset of its type; strings, lists, events and
    /// [Serializable] objects are never null (serializable objects holding components get a child
    /// named after the field). Popups start inactive.
    /// </summary>
    public sealed class SceneBuilder
    {
        /// <summary>
        /// DeclaredOnly makes Serialized walk the base types itself.
        /// </summary>
        private const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Caches each type's serialized field list; the cache is shared by all instances.
        /// </summary>
        private static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Components a script expects beside it (its GetComponent calls), as the scene's objects carry them.</summary>
        private static readonly Dictionary<string, string[]> s_Companions = new Dictionary<string, string[]>
        {
            { "SidekickMenuItemView", new[] { "UnlockEffectView" } },
            { "QuickBuyMainHeroView", new[] { "UnlockEffectView" } },
            { "QuickBuySidekickView", new[] { "UnlockEffectView" } },
            { "HeroMenuView", new[] { "UnlockEffectView" } },
            { "SidekickView", new[] { "HeroAttackEffect" } },
            { "ConsumableView", new[] { "Button" } },
            { "SkillView", new[] { "Button" } },
            { "ButtonColorizer", new[] { "Button" } },
            { "CoinEffect", new[] { "Image" } },
            { "AchievementScreenItemView", new[] { "Image" } },
            { "CustomizationItemView", new[] { "Image" } },
            { "UnlockEffect", new[] { "Image" } },
            { "PulseEffect", new[] { "Image" } },
            { "UITintFlashComponent", new[] { "Image" } },
            { "IdleGoldPopupView", new[] { "Animator" } },
            { "ConfirmPrestigePopupView", new[] { "Animator" } },
            { "IdleAbilityView", new[] { "Animator" } },
            { "BuffPopupView", new[] { "Animator" } },
            { "PrestigeMomentView", new[] { "Animator" } },
            { "CrowdMemberView", new[] { "Animator" } },
            { "SidekickProjectile", new[] { "SpriteRenderer" } },
            { "SpriteTintFlashComponent", new[] { "SpriteRenderer", "TintFlash" } },
            { "ConsumableCollectable", new[] { "Rigidbody2D", "TouchTrigger" } },
            { "CurrencyCollectable", new[] { "Rigidbody2D", "TouchTrigger" } },
            { "TouchTrigger", new[] { "Collider2D" } },
            { "CountUpView", new[] { "LocalizedText" } },
            { "StringParticleManager", new[] { "StringParticleAnimator" } },
            { "UiTextLocalizer", new[] { "Text" } },
            { "BkgAutoSizing", new[] { "Camera" } },
            { "ForceParticlesToLayer", new[] { "ParticleSystem" } },
        };

        /// <summary>
        /// The loaded data supplies scene entries, assets, the prefab root and component creation.
        /// </summary>
        private readonly GameData m_Data;
        /// <summary>
        /// Holds components placed at layout or data paths of one or two segments, restricted to
        /// game scripts and cameras. It is the filler's first choice for a field of the same exact
        /// type.
        /// </summary>
        private readonly List<Component> m_Placed = new List<Component>();
        /// <summary>
        /// HashSet.Add returns false for a component already present, which is how FillAll fills
        /// each component only once across every build.
        /// </summary>
        private readonly HashSet<Component> m_Filled = new HashSet<Component>();
        /// <summary>
        /// Objects whose entry sets "active" explicitly; FillAll never deactivates popups on these.
        /// </summary>
        private readonly HashSet<GameObject> m_KeepActive = new HashSet<GameObject>();
        /// <summary>
        /// Looked up on each Build. It is null in scenes without a "uiRoot" object, and then popups
        /// stay under their owner.
        /// </summary>
        private GameObject m_UiRoot;

        public SceneBuilder(GameData data)
        {
            m_Data = data;
        }

        // ---- the scenes ----

        private static JObject LoadingLayout()
        {
            // Each key is a path from a root object, and each value maps component type names to
            // field objects.
            JObject l = new JObject();
            Put(l, "EventSystem", "EventSystem");
            Put(l, "OnlineServiceFacade", "OnlineServiceFacade");
            // True only when GAME_ONLINE is exactly "rest".
            l["OnlineServiceFacade"]["OnlineServiceFacade"]["m_UseRestAPI"] = Environment.GetEnvironmentVariable("GAME_ONLINE") == "rest";
            Put(l, "LocalizationLoader", "LocalizationLoader");
            l["LocalizationLoader"]["LocalizationLoader"]["m_IsMaster"] = true;
            // Giving the canvas a RectTransform makes every child created under it through Child a
            // UI object too.
            Put(l, "LoadingCanvas", "RectTransform");
            Put(l, "LoadingCanvas/LoadingScreen", "LoadingScreen");
            Put(l, "LoadingCanvas/PrivacyPolicyPopupView", "PrivacyPolicyPopupView");
            Put(l, "LoadingCanvas/NewVersionPopupView", "NewVersionPopupView");
            // Because this entry sets "active" explicitly, the popup joins m_KeepActive and
            // FillAll leaves it alone.
            l["LoadingCanvas/NewVersionPopupView"]["GameObject"] = JObject.Parse("{'active': false}");
            Put(l, "LoadingCanvas/AndroidPermissionGranter", "AndroidPermissionGranter");
            return l;
        }

        /// <summary>
        /// Each name becomes a child of uiRoot that carries a component of the same name. A name
        /// that FindType cannot resolve is logged and skipped.
        /// </summary>
        private static readonly string[] s_UiViews =
        {
            "GameplayView", "QuickBuyMainHeroView", "QuickBuySidekickView", "InventoryView", "BuffPopupView",
            "IdleGoldPopupView", "ActiveAbilityMasterView", "NotificationView", "HeroMenuView", "SidekickMenuView",
            "PrestigeMenuView", "ShopMenuView", "SidekickInfoView", "HeroInfoView", "InterstitialAdView",
            "AudioView", "AdDialogueView", "OptionsMenuView", "StatsScreenView", "AchievementScreenView",
            "AchievementNotificationView", "TournamentView", "MenuButtonsView", "OnboardingView", "EraTransistionView",
            "RewardedAdview", "DailyDungeonView", "CollectableManagerView", "CreditsView",
        };

        private static JObject MainLayout()
        {
            JObject l = new JObject();
            Put(l, "EventSystem", "EventSystem");
            Put(l, "MainCamera", "Camera");
            l["MainCamera"]["GameObject"] = JObject.Parse("{'tag': 'MainCamera'}");
            Put(l, "AppLayer", "AppLayer");
            // These "/path" strings are resolved through Engine.Find when ApplyComponents runs.
            // That happens only after every entry's objects exist, so entry order does not matter.
            l["AppLayer"]["AppLayer"] = JObject.Parse(@"{
                'dataContainer': '/AppLayer/DataContainer', 'viewUpdateEvents': '/AppLayer/ViewUpdateEvents',
                'uiRoot': '/uiRoot', 'genericPopupView': '/uiRoot/GenericPopupView',
                'fullSceneGameplayObjects': '/fullSceneGameplayObjects', 'sidekickSpawnPoints': '/sidekickSpawnPoints',
                'bossSceneGameplayObjects': '/bossSceneGameplayObjects', 'fullSceneHeroSpawn': '/fullSceneHeroSpawn',
                'sidekickSpawn': '/sidekickSpawn', 'collectableManagerViews': '/uiRoot/CollectableManagerView',
                'mainCamera': '/MainCamera' }");
            // The attribution service is not kept across scene loads, so it lives in the long-lived Main scene.
            Put(l, "MATExtService", "MATExtService", "MATRespDelegate");
            Put(l, "AppLayer/DataContainer", "DataContainer");
            Put(l, "AppLayer/ViewUpdateEvents", "ViewUpdateEvents");
            // With a RectTransform on uiRoot, every view child created under it gets one as well.
            Put(l, "uiRoot", "RectTransform", "PopupNavigationController");
            foreach (string view in s_UiViews)
            {
                Put(l, "uiRoot/" + view, view);
            }
            // The integer goes through Convert, either as a primitive or through the field type's
            // implicit conversion from int.
            l["uiRoot/GameplayView"]["GameplayView"]["touchTriggerLayers"] = -1;
            // The field name contains "prefab", so Convert builds this template under the prefab
            // root. Add also attaches the item's companion component.
            l["uiRoot/SidekickMenuView"]["SidekickMenuView"]["sidekickItemPrefab"] = JObject.Parse("{'SidekickMenuItemView': {}}");
            Put(l, "uiRoot/GenericPopupView", "PopupBaseView");
            // This path has three segments, so its components are not added to m_Placed.
            Put(l, "uiRoot/PrestigeMenuView/purchasePerksButton", "Button", "ButtonColorizer");
            // With i = 0 this creates SkillView0, ConsumableView0 and ConsummableSlot1, the last
            // tagged "ConsummableSlot1".
            for (int i = 0; i < 3; i++)
            {
                Put(l, "uiRoot/SkillView" + i, "SkillView");
                Put(l, "uiRoot/ConsumableView" + i, "ConsumableView");
                Put(l, "uiRoot/ConsummableSlot" + (i + 1));
                l["uiRoot/ConsummableSlot" + (i + 1)]["GameObject"] = new JObject { { "tag", "ConsummableSlot" + (i + 1) } };
            }
            // Each object is tagged with its own name.
            foreach (string tag in new[] { "SCCollectionPoint", "HCurrencyCP" })
            {
                Put(l, "uiRoot/" + tag);
                l["uiRoot/" + tag]["GameObject"] = new JObject { { "tag", tag } };
            }
            Put(l, "fullSceneGameplayObjects");
            Put(l, "fullSceneGameplayObjects/StageView", "StageView");
            // The "00" format names the parts 01Part through 12Part.
            for (int i = 1; i <= 12; i++)
            {
                Put(l, "fullSceneGameplayObjects/StageView/" + i.ToString("00") + "Part", "SpriteRenderer", "TintFlash");
            }
            Put(l, "fullSceneGameplayObjects/CrowdView", "CrowdView");
            for (int i = 0; i < 3; i++)
            {
                // These paths have two segments, so all three CannonViews are placed, and an empty
                // CannonView list field receives all of them.
                Put(l, "fullSceneGameplayObjects/CannonView" + i, "CannonView");
            }
            Put(l, "fullSceneGameplayObjects/RiftView", "RiftView");
            Put(l, "sidekickSpawnPoints");
            Put(l, "sidekickSpawn");
            for (int i = 0; i < 12; i++)
            {
                // Bandmates stand in a row below the playfield tap point, so a plain tap touches none of them.
                Put(l, "sidekickSpawnPoints/SidekickView" + i, "SidekickView", "Transform");
                // These views set "active" explicitly, so they start inactive and are kept out of
                // FillAll's popup handling.
                l["sidekickSpawnPoints/SidekickView" + i]["GameObject"] = JObject.Parse("{'active': false}");
                // x runs from -3 at i = 0 to 3.05 at i = 11. Only x and y are given, so z keeps
                // its current value through the in-place fill in Convert.
                l["sidekickSpawnPoints/SidekickView" + i]["Transform"]["localPosition"] = new JObject { { "x", -3f + i * 0.55f }, { "y", -3f } };
                // Creates CharacterFlashView0 through CharacterFlashView11 under sidekickSpawn,
                // matching the sidekick slots.
                Put(l, "sidekickSpawn/CharacterFlashView" + i, "CharacterFlashView");
            }
            Put(l, "fullSceneHeroSpawn");
            Put(l, "fullSceneHeroSpawn/HeroView", "HeroView", "CharacterFlashView");
            Put(l, "bossSceneGameplayObjects");
            return l;
        }

        private static JObject ResetLayout()
        {
            JObject l = new JObject();
            Put(l, "ResetToLoadingScene", "ResetToLoadingScene");
            return l;
        }

        /// <summary>
        /// Replaces any earlier entry at the same path. With no component names, the path becomes a
        /// plain GameObject.
        /// </summary>
        private static void Put(JObject layout, string path, params string[] components)
        {
            JObject entry = new JObject();
            foreach (string c in components)
            {
                entry[c] = new JObject();
            }
            layout[path] = entry;
        }

        /// <summary>Builds the named scene (the engine calls this inside its scene load).</summary>
        public void Build(string scene)
        {
            // Any scene name other than "Loading" or "Main" gets the reset layout.
            JObject layout = scene == "Loading" ? LoadingLayout() : scene == "Main" ? MainLayout() : ResetLayout();
            // Collects the root names of all three layouts. Main uses this set to take data
            // entries whose root belongs to no layout.
            HashSet<string> allRoots = new HashSet<string>(new[] { LoadingLayout(), MainLayout(), ResetLayout() }
                .SelectMany(o => o.Properties()).Select(p => Root(p.Name)));
            HashSet<string> roots = new HashSet<string>(layout.Properties().Select(p => Root(p.Name)));
            List<JProperty> entries = layout.Properties().ToList();
            // For example, "uiRoot/X" is applied only with Main, "EventSystem/X" with both Loading
            // and Main, and "Extra/X" only with Main. Data entries come after layout entries, so
            // their values override the layout's.
            entries.AddRange(m_Data.scene.Properties().Where(p => roots.Contains(Root(p.Name)) || (scene == "Main" && !allRoots.Contains(Root(p.Name)))));
            // Components destroyed by a scene change compare equal to null and are pruned here.
            m_Placed.RemoveAll(c => c == null);
            foreach (JProperty e in entries)
            {
                // Missing objects along the path, including its parents, are created.
                GameObject go = Path(e.Name);
                foreach (JProperty c in ((JObject)e.Value).Properties())
                {
                    if (c.Name == "GameObject")
                    {
                        continue;
                    }
                    Component comp = m_Data.AddComponent(go, c.Name);
                    // For example, "uiRoot/GameplayView" is placed.
                    // "uiRoot/PrestigeMenuView/purchasePerksButton" is not, because it has three
                    // segments, and the engine's Button is not placed either.
                    if (comp != null && e.Name.Split('/').Length <= 2 && (comp.GetType().Assembly == typeof(DataContainer).Assembly || comp is Camera) && !m_Placed.Contains(comp))
                    {
                        m_Placed.Add(comp);
                    }
                }
            }
            // Looked up only after every entry's objects exist.
            m_UiRoot = Engine.Find("uiRoot");
            foreach (JProperty e in entries)
            {
                // Field values are applied in a second pass, so "/path" references can resolve to
                // objects created by any entry.
                m_Data.ApplyComponents(Path(e.Name), (JObject)e.Value);
                if (e.Value["GameObject"] != null && e.Value["GameObject"]["active"] != null)
                {
                    m_KeepActive.Add(Path(e.Name));
                }
            }
            FillAll();
        }

        private static string Root(string path)
        {
            return path.Split('/')[0];
        }

        /// <summary>The GameObject at path, created (with its parents) when missing.</summary>
        private GameObject Path(string path)
        {
            // An existing object is reused. Otherwise the parent path is resolved recursively: for
            // "a/b/c" with nothing present, root "a" is created, then "b", then "c".
            GameObject go = Engine.Find(path);
            if (go != null)
            {
                return go;
            }
            int slash = path.LastIndexOf('/');
            return slash < 0 ? new GameObject(path) : Child(Path(path.Substring(0, slash)), path.Substring(slash + 1));
        }

        /// <summary>Fills every component of the live scene and the prefab templates until nothing new is created; new popups start inactive.</summary>
        private void FillAll()
        {
            // Filling can add new components through new children, which are picked up in the next
            // round. The loop stops when a round finds no new game component. Inactive objects and
            // the prefab root are included.
            while (true)
            {
                List<Component> todo = new List<Component>();
                foreach (GameObject root in Engine.RootObjects())
                {
                    foreach (Component c in root.GetComponentsInChildren<Component>(true))
                    {
                        // Only game scripts are filled; engine components such as Image or Button
                        // are left as added.
                        if (c.GetType().Assembly == typeof(DataContainer).Assembly && m_Filled.Add(c))
                        {
                            todo.Add(c);
                        }
                    }
                }
                if (todo.Count == 0)
                {
                    break;
                }
                foreach (Component c in todo)
                {
                    GameObject go = c.gameObject;
                    FillFields(c, () => go);
                    // Newly filled popups are deactivated unless their entry set "active" or they
                    // are root objects.
                    if (c is UI.Views.PopupBaseView && !m_KeepActive.Contains(go) && go.transform.parent != null)
                    {
                        go.SetActive(false);
                    }
                }
            }
        }

        // ---- the filler ----

        /// <summary>Unity's serialized fields of a script or [Serializable] type: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        private static FieldInfo[] Serialized(Type type)
        {
            FieldInfo[] fields;
            if (s_Serialized.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            // The walk stops at the first type outside the game's assembly, so fields of engine
            // base classes are never filled.
            for (Type t = type; t != null && t.Assembly == typeof(DataContainer).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(k_Fields))
                {
                    // Readonly, constant, [NonSerialized] and delegate-typed fields are excluded.
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    // SerializeField is matched by attribute name, not by type.
                    if (f.IsPublic || f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SerializeField"))
                    {
                        list.Add(f);
                    }
                }
            }
            s_Serialized[type] = fields = list.ToArray();
            return fields;
        }

        /// <summary>Completes target's unset serialized fields; owner gives the GameObject new children go under (null: none are made).</summary>
        public void FillFields(object target, Func<GameObject> owner)
        {
            foreach (FieldInfo f in Serialized(target.GetType()))
            {
                object v = f.GetValue(target);
                object n = FillValue(v, f.FieldType, f.Name, owner);
                // Reference fields are written only when the filler returned a different object.
                // Value-type fields are always written back, because the filled value is a boxed
                // copy.
                if (!ReferenceEquals(v, n) || f.FieldType.IsValueType)
                {
                    f.SetValue(target, n);
                }
            }
        }

        private object FillValue(object v, Type t, string name, Func<GameObject> owner)
        {
            if (t == typeof(string))
            {
                // Strings are never left null.
                return v ?? "";
            }
            if (IsUnityEvent(t))
            {
                return v ?? Activator.CreateInstance(t);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                // The cast makes the check use the engine's equality, so a destroyed object counts
                // as unset and gets replaced.
                return (Object)v != null ? v : ObjectFor(t, name, owner);
            }
            Type e = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (e != null)
            {
                // Existing items are kept, and a null collection starts empty.
                List<object> items = v == null ? new List<object>() : ((IEnumerable)v).Cast<object>().ToList();
                bool scene = typeof(Component).IsAssignableFrom(e) || e == typeof(GameObject);
                if (items.Count == 0 && IsArt(e))
                {
                    // An empty art list gets a single placeholder named field0.
                    items.Add(Blank(e, name + "0"));
                }
                else if (items.Count == 0 && scene && owner != null)
                {
                    // An empty scene-object list takes every placed component of that exact type.
                    // If none are placed, it gets one new object named field0. Without an owner,
                    // the list stays empty.
                    List<Component> placed = m_Placed.Where(c => c != null && c.GetType() == e).ToList();
                    if (placed.Count > 0)
                    {
                        items.AddRange(placed);
                    }
                    else
                    {
                        object one = ObjectFor(e, name + "0", owner);
                        if (one != null)
                        {
                            items.Add(one);
                        }
                    }
                }
                else
                {
                    // In a list that already has items, null scene elements are replaced and
                    // non-engine elements are filled recursively. Art and data-asset elements are
                    // left as they are.
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (typeof(Object).IsAssignableFrom(e) && scene)
                        {
                            items[i] = (Object)items[i] != null ? items[i] : ObjectFor(e, name + i, owner);
                        }
                        else if (!typeof(Object).IsAssignableFrom(e))
                        {
                            items[i] = FillValue(items[i], e, name + i, owner);
                        }
                    }
                }
                // The collection is always rebuilt with the chosen items.
                IList list = t.IsArray ? (IList)Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                }
                return list;
            }
            // Handles concrete game classes marked [Serializable] and game structs, filling them
            // recursively.
            if (t.Assembly == typeof(DataContainer).Assembly && (t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType) && !t.IsEnum && !t.IsInterface && !t.IsAbstract)
            {
                object obj = v ?? GameData.NewInstance(t);
                GameObject made = null;
                // The child named after the field is created lazily and at most once, only if a
                // nested field actually needs a GameObject.
                Func<GameObject> sub = owner == null ? (Func<GameObject>)null : () => made ?? (made = Child(owner(), name));
                FillFields(obj, sub);
                return obj;
            }
            // Any other type, such as primitives and enums, is returned unchanged.
            return v;
        }

        private object ObjectFor(Type t, string name, Func<GameObject> owner)
        {
            // A name containing "prefab", in any case, makes the new object a template under the
            // prefab root. Such names also skip the placed and ancestor search.
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                t = Concrete(t);
                // Without an owner no scene objects are made, as happens for data assets filled by
                // GameData.
                if (owner == null)
                {
                    return null;
                }
                if (!prefab && t != typeof(GameObject) && t != typeof(Transform) && t != typeof(RectTransform))
                {
                    // A placed component of the exact type comes first, then the same exact type
                    // on the owner or any ancestor. Transform, RectTransform and GameObject fields
                    // always get a new child.
                    Component placed = m_Placed.FirstOrDefault(c => c != null && c.GetType() == t);
                    if (placed != null)
                    {
                        return placed;
                    }
                    for (Transform a = owner().transform; a != null; a = a.parent)
                    {
                        Component above = a.GetComponent(t);
                        if (above != null && above.GetType() == t)
                        {
                            return above;
                        }
                    }
                }
                GameObject parent = prefab ? m_Data.prefabRoot : owner();
                // A popup that would be created anywhere under uiRoot is put directly under uiRoot
                // instead.
                if (typeof(UI.Views.PopupBaseView).IsAssignableFrom(t) && m_UiRoot != null && Under(parent.transform, m_UiRoot.transform))
                {
                    parent = m_UiRoot;
                }
                // Templates are named after the component type, so two prefab fields of one type
                // share a single template, because Child reuses names.
                GameObject go = Child(parent, prefab && t != typeof(GameObject) ? t.Name : name);
                if (t == typeof(GameObject))
                {
                    return go;
                }
                if (t == typeof(Transform) || t == typeof(RectTransform))
                {
                    return t == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.transform;
                }
                // Add also attaches the companion components that the script expects.
                return Add(go, t);
            }
            // Non-scene types: art gets a blank named after the field, a data asset gets the only
            // asset of its exact type, and anything else stays null.
            return IsArt(t) ? Blank(t, name) : typeof(ScriptableObject).IsAssignableFrom(t) ? m_Data.OnlyAssetOf(t) : null;
        }

        /// <summary>Art: engine assets (sprites, clips, materials…) and the SVG assets; not scene objects, text or data assets.</summary>
        private static bool IsArt(Type t)
        {
            // SVGImporter ScriptableObjects count as art, while other ScriptableObjects are
            // treated as data assets.
            return typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && t != typeof(TextAsset)
                && (!typeof(ScriptableObject).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("SVGImporter"));
        }

        /// <summary>The type itself, or for an abstract Graphic the scene's usual concrete kind, an Image.</summary>
        private static Type Concrete(Type t)
        {
            // Applies to any abstract type that Image derives from; other abstract types are
            // returned unchanged.
            return t.IsAbstract && t.IsAssignableFrom(typeof(UnityEngine.UI.Image)) ? typeof(UnityEngine.UI.Image) : t;
        }

        private static bool Under(Transform t, Transform ancestor)
        {
            // Starts at t itself, so an object counts as being under itself.
            for (; t != null; t = t.parent)
            {
                if (t == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsUnityEvent(Type t)
        {
            // Matches any type with UnityEventBase among its base types, compared by name.
            for (; t != null; t = t.BaseType)
            {
                if (t.Name == "UnityEventBase")
                {
                    return true;
                }
            }
            return false;
        }

        // ---- helpers ----

        /// <summary>The child of parent named name, created when missing; a child of a UI object is a UI object (RectTransform).</summary>
        public static GameObject Child(GameObject parent, string name)
        {
            // A null parent gives a new root object.
            if (parent == null)
            {
                return new GameObject(name);
            }
            Transform found = parent.transform.Find(name);
            if (found != null)
            {
                return found.gameObject;
            }
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            // A child of a UI object gets a RectTransform, so whole UI subtrees stay UI.
            if (parent.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
            }
            return go;
        }

        /// <summary>The object's component of type t, else a new one added with the ones it expects beside it.</summary>
        public static Component Add(GameObject go, Type t)
        {
            // An existing component of that type is returned, and then no companions are added.
            Component c = go.GetComponent(t);
            if (c != null)
            {
                return c;
            }
            c = go.AddComponent(t);
            string[] companions;
            // Companions are looked up by simple type name and added recursively. For example,
            // ConsumableCollectable adds Rigidbody2D and TouchTrigger, and TouchTrigger in turn
            // adds Collider2D.
            if (s_Companions.TryGetValue(t.Name, out companions))
            {
                foreach (string name in companions)
                {
                    Add(go, GameData.FindType(name));
                }
            }
            return c;
        }

        /// <summary>A blank art placeholder (sprite, clip, material, SVG asset…) named name.</summary>
        public static Object Blank(Type t, string name)
        {
            Object o;
            // ScriptableObjects come from CreateInstance. Other types use a parameterless
            // constructor, then a public constructor that takes the type itself, called with null.
            // If neither exists, the result is null and the field stays unset.
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                o = ScriptableObject.CreateInstance(t);
            }
            else if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                o = (Object)Activator.CreateInstance(t, true);
            }
            else
            {
                ConstructorInfo copy = t.GetConstructor(new[] { t });
                if (copy == null)
                {
                    return null;
                }
                o = (Object)copy.Invoke(new object[] { null });
            }
            o.name = name;
            return o;
        }
    }
}
